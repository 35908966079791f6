/*
 * Plays the jumpDown sound through the parent WorldAudio when this animator state is left, caching
 * the lookup after first use.
 */
using UnityEngine;

public class AnimStateJumpDownImmdiately : StateMachineBehaviour
{
    private WorldAudio audio;


    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (audio == null)
        {
            audio = animator.GetComponentInParent<WorldAudio>();
        }

        audio.Play("jumpDown");
    }
}
