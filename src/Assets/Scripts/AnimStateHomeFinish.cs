/*
 * Reports the end of a home interaction to the PlayerInteractive above the animator, looked up
 * once and then cached. On exit it passes its configured type, and for Sleep it also signals
 * SleepFinish near the end of playback.
 */
using UnityEngine;

public class AnimStateHomeFinish : StateMachineBehaviour
{
    private PlayerInteractive player;
    public PlayerInteractive.HomeInteractives type;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(player == null)
        {
            player = animator.GetComponentInParent<PlayerInteractive>();
        }

        player.HomeInteractiveFinish(type);
    }

     override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(type != PlayerInteractive.HomeInteractives.Sleep)
        {
            return;
        }
        
        if(player == null)
        {
            player = animator.GetComponentInParent<PlayerInteractive>();
        }

        // SleepFinish is called on each update once past 99% of the clip, until the state is left.
        if(stateInfo.normalizedTime > 0.99f)
        {
            player.SleepFinish();
        }
    }
}
