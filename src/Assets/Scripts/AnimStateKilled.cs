/*
 * Tells the player the death animation is done, both during updates once a full cycle has played
 * and again on state exit.
 */
using UnityEngine;

public class AnimStateKilled : StateMachineBehaviour
{
    private Player player;

     override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // When the whole animation has played
        if(player == null)
        {
            // Taken from the global Engine.player, not from the animator's parents.
            player = Engine.player;
        }

        // Above 1.0 the clip has played through once; KilledFinish then runs on each update while
        // isDying stays true.
        if (stateInfo.normalizedTime > 1.0f)
        {
            if(!player.isDying)
            {
                return;
            }

            player.KilledFinish();
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        Engine.player.KilledFinish();
    }
}
