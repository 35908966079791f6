/*
 * When its animator state exits, caches the parent SaveMachine on first use and plays a sound
 * through the shared GameAudio instance.
 */
using UnityEngine;

public class MachineAnimStateSave0 : StateMachineBehaviour
{
    private SaveMachine saveMachine;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (saveMachine == null) { saveMachine = animator.GetComponentInParent<SaveMachine>(); }
        GameAudio.Instance.Play("saveMachine1");
    }
}
