/*
 * Forwards every animator state entry to a SkeletonAnimationHandler on the animator's own object,
 * passing the state's short name hash and layer index.
 */
using UnityEngine;
using Spine;

public class MecanimToAnimationHandler : StateMachineBehaviour
{
    protected bool init;
    protected SkeletonAnimationHandler animationHandler;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The init flag limits the lookup to the first entry, whatever it returns.
        if (!init) { animationHandler = animator.GetComponent<SkeletonAnimationHandler>(); init = true; }
        animationHandler.FireAnimation(stateInfo.shortNameHash, layerIndex);
    }
}
