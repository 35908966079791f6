/*
 * A serializable record of the Spine animation to play when moving from one animation to another.
 */
using System;
using Spine.Unity;

[Serializable]
public class SpineAnimationTransition
{
    public AnimationReferenceAsset from;
    public AnimationReferenceAsset to;
    public AnimationReferenceAsset transition;
}
