/*
 * When the animator state exits, this clears usingTrigger on the parent Npc2.
 */
using UnityEngine;
using Spine.Unity;

public class Npc2AnimStateChange : StateMachineBehaviour
{
    Npc2 npc2;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The parent search runs only on the first exit; later exits reuse the cached reference.
        if (npc2 == null)
        {
            npc2 = animator.GetComponentInParent<Npc2>();
        }
        npc2.usingTrigger = false;
    }
}
