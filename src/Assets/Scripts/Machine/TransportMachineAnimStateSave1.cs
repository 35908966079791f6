/*
 * When its animator state exits, finds and caches the parent TransportMachine on first use and
 * calls DoTransport, so transport starts only after that state is left.
 */
using UnityEngine;

public class TransportMachineAnimStateSave1 : StateMachineBehaviour
{
    TransportMachine transportMachine;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!transportMachine) { transportMachine = animator.GetComponentInParent<TransportMachine>(); }
        transportMachine.DoTransport();
    }
}
