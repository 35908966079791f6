using UnityEngine;

public class AnimStateSwitchWeapon : StateMachineBehaviour
{
    private PlayerInteractive playerItem;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(playerItem == null)
        {
            playerItem = animator.GetComponentInParent<PlayerInteractive>();
        }

        playerItem.SwitchWeaponFinish();
    }
}
