/*
 * Tells the Player above the animator, cached after the first lookup, that the injury is over as
 * soon as this state is entered.
 */
using UnityEngine;

public class AnimStateInjured : StateMachineBehaviour
{
       private Player player;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (player == null)
        {
            player = animator.GetComponentInParent<Player>();
        }

        player.InjuredFinish();
    }
}
