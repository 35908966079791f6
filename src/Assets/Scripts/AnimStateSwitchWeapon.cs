/*
 * Animator state behaviour that, on leaving its state, looks up and caches the parent
 * PlayerInteractive and reports the weapon switch as finished.
 */
using UnityEngine;

public class AnimStateSwitchWeapon : StateMachineBehaviour
{
    private PlayerInteractive playerInteractive;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(playerInteractive == null)
        {
            playerInteractive = animator.GetComponentInParent<PlayerInteractive>();
        }

        playerInteractive.SwitchWeaponFinish();
    }
}
