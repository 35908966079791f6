/*
 * Animator state behaviour that, on leaving its state, finds the PlayerInteractive above the
 * Animator once, caches it and reports the reload as finished.
 */
using UnityEngine;

public class AnimStateReload : StateMachineBehaviour
{
    private PlayerInteractive playerInteractive;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if(playerInteractive == null)
        {
            playerInteractive = animator.GetComponentInParent<PlayerInteractive>();
        }

        playerInteractive.ReloadFinish();
    }
}
