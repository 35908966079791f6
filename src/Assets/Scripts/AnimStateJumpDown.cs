/*
 * Plays the jumpDown sound through the parent WorldAudio when this animator state starts, caching
 * the lookup after first use.
 */
using UnityEngine;

public class AnimStateJumpDown : StateMachineBehaviour
{
    private WorldAudio audio;


    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (audio == null)
        {
            audio = animator.GetComponentInParent<WorldAudio>();
        }

        audio.Play("jumpDown");
    }
}
