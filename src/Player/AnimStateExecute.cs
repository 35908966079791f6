/*
 * On each update after its animator state passes one full playthrough (normalizedTime above 1),
 * asks GameUI to show the kill display.
 */
using UnityEngine;

public class AnimStateExecute : StateMachineBehaviour
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > 1)
        {
            GameUI.Instance.DoKillDisplay();
        }
    }
}
