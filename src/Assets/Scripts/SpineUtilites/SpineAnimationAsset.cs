/*
 * A serializable pairing of a state name with a Spine animation reference, edited in the
 * inspector.
 */
using System;
using Spine.Unity;

[Serializable]
public class SpineAnimationAsset
{
    public string stateName;
    public AnimationReferenceAsset animationAsset;
}
