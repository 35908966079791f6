/*
 * When its animator state exits, finds the parent Machine on first use, caches it, and calls
 * DownFinish.
 */
using UnityEngine;

public class MachineAnimStateDown : StateMachineBehaviour
{
    private Machine machine;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!machine) { machine = animator.GetComponentInParent<Machine>(); }
        machine.DownFinish();
    }
}
