/*
 * Plays Spine skeleton animations chosen by Animator state hashes, and inserts an in-between clip
 * when the list holds one for the current pair. FireAnimation remembers the looping target it set.
 * FireOneShotAnimation later plays a clip once and then falls back to that target, passing through
 * a transition if one is listed. Both look up transitions in animationTransitionsList through
 * FindTransitionAnimation.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;
using Spine.Unity;
using AnimationState = UnityEngine.AnimationState;

[RequireComponent(typeof(Animator))]
public class SkeletonAnimationHandler : MonoBehaviour
{
    [SerializeField] protected SkeletonAnimation skeletonAnimation;
    [SerializeField] protected SkeletonMecanim mecanim;
    protected Animator animator;
    
    public List<SpineAnimationAsset> animationAssetsList = new List<SpineAnimationAsset>();
    public List<SpineAnimationTransition> animationTransitionsList = new List<SpineAnimationTransition>();

    /// <summary>
    /// The last looping clip set by FireAnimation; FireOneShotAnimation returns to it.
    /// </summary>
    public Spine.Animation targetAnimation { get; private set; }
    
    protected void Awake()
    {
        animator = GetComponent<Animator>();

        // Assets are initialized in Awake, so their Animation references are ready before any Fire
        // call reads them.
        InitAllAssets();
    }

    public void InitAllAssets()
    {
        foreach (var asset in animationAssetsList)
        {
            // Entries without an asset are skipped; transition entries get no such check.
            if (asset.animationAsset != null)
            {
                asset.animationAsset.Initialize();
            }
        }

        foreach (var transition in animationTransitionsList)
        {
            transition.from.Initialize();
            transition.to.Initialize();
            transition.transition.Initialize();
        }
    }

    public void SetFilp(float dir)
    {
        // dir is written straight to ScaleX, so 1 faces the authored way and -1 mirrors it.
        skeletonAnimation.Skeleton.ScaleX = dir;
    }

    public void FireAnimation(int nameHash, int layerIndex)
    {
        // Matches by hashing each stateName the way Animator does, so the nameHash of an Animator
        // state picks the entry, and the first match in list order wins. This local shadows the
        // property until the assignment below.
        Spine.Animation targetAnimation = animationAssetsList.Find(asset => Animator.StringToHash(asset.stateName) == nameHash)?.animationAsset?.Animation;
        if (targetAnimation == null)
        {
            Debug.LogError("Can't find match animation with given name");
            return;
        }

        // The clip currently playing on this track decides which transition, if any, is used.
        TrackEntry lastAnimationTrackEntry =  skeletonAnimation.AnimationState.GetCurrent(layerIndex);
        Spine.Animation lastAnimation = null;
        if (lastAnimationTrackEntry != null)
        {
            lastAnimation = lastAnimationTrackEntry.Animation;
        }

        Spine.Animation desireTransitionAnimation = null;
        if (lastAnimation != null)
        {
            desireTransitionAnimation = FindTransitionAnimation(lastAnimation, targetAnimation);
        }

        // With a transition, the transition plays once and the target loops after it; otherwise
        // the target replaces the current clip at once.
        if (desireTransitionAnimation != null)
        {
            //has transition animation
            skeletonAnimation.AnimationState.SetAnimation(layerIndex, desireTransitionAnimation, false);
            skeletonAnimation.AnimationState.AddAnimation(layerIndex, targetAnimation, true, 0);
            
        }
        else
        {
            skeletonAnimation.AnimationState.SetAnimation(layerIndex, targetAnimation, true);
        }
        
        this.targetAnimation = targetAnimation;

        print("Fire Animation");
        print(this.targetAnimation);
    }

    public void FireOneShotAnimation(Spine.Animation oneShotAnimation, int layerIndex)
    {
        skeletonAnimation.AnimationState.SetAnimation(layerIndex, oneShotAnimation, false);
        // Looks up the pair from the one-shot to the target, the reverse direction of
        // FireAnimation's lookup, so the way back can use a different clip than the way in.
        Spine.Animation desiredTransitionAnimation = FindTransitionAnimation(oneShotAnimation, this.targetAnimation);
        if(desiredTransitionAnimation != null)skeletonAnimation.AnimationState.AddAnimation(layerIndex, desiredTransitionAnimation, false, 0);
        skeletonAnimation.AnimationState.AddAnimation(layerIndex, this.targetAnimation, true, 0);
    }

    protected Spine.Animation FindTransitionAnimation(Spine.Animation from, Spine.Animation to)
    {
        foreach (var transition in animationTransitionsList)
        {
            // Compares by reference and returns the first matching entry, so a duplicate pair
            // later in the list is never used.
            if (transition.from.Animation == from && transition.to.Animation == to)
            {
                return transition.transition.Animation;
            }
        }
        return null;
    }
}
