/*
 * When its animator state exits, looks up the parent SaveMachine once, keeps it, and calls its
 * SaveFinish.
 */
using UnityEngine;

public class SaveMachine_AnimStateSave : StateMachineBehaviour
{
    SaveMachine saveMachine;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!saveMachine) { saveMachine = animator.GetComponentInParent<SaveMachine>(); }
        saveMachine.SaveFinish();
    }
}
