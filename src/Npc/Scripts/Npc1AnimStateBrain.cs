/*
 * An animator state behaviour that notifies the parent Npc1 that its brain state has finished each
 * time the state exits.
 */
using UnityEngine;

public class Npc1AnimStateBrain : StateMachineBehaviour
{
    Npc1 npc1;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The lookup is cached on the first exit.
        if (npc1 == null)
        {
            npc1 = animator.GetComponentInParent<Npc1>();
        }
        npc1.GetBrainFinished();
    }
}
