/*
 * When its animator state exits, finds the parent M5 on first use, caches it, and calls
 * WakeupFinish.
 */
using UnityEngine;

public class M5AnimStateDown : StateMachineBehaviour
{
    private M5 m5;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!m5) { m5 = animator.GetComponentInParent<M5>(); }
        m5.WakeupFinish();
    }
}
