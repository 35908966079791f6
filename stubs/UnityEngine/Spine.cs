// A stand-in for the Spine runtime and spine-unity that the Unity scripts use; not Unity and not Spine.
// A skeleton has no exported data here: FindBone gives a bone of that name at the skeleton's origin, the host
// adds the IK constraints that the rig holds, and an animation state keeps its queue per track.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skin
    {
        public string Name { get; }

        public Skin(string name) { Name = name; }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

        public float ScaleX = 1f;
        public float ScaleY = 1f;
        public Skin Skin { get; private set; }

        public Bone FindBone(string boneName)
        {
            if (boneName == null) return null;
            if (!bones.TryGetValue(boneName, out var bone)) bones[boneName] = bone = new Bone(boneName, this);
            return bone;
        }

        public void SetSkin(string skinName) => Skin = new Skin(skinName);

        public void AddIkConstraint(IkConstraint constraint) => constraint.bone.ik = constraint;
    }

    // An IK constraint as exported data holds it: its bone points from where it stands to its target bone.
    public class IkConstraint
    {
        internal readonly Bone bone, target;

        public IkConstraint(Bone bone, Bone target)
        {
            this.bone = bone;
            this.target = target;
        }
    }

    public class Bone
    {
        public string Name { get; }
        public Skeleton Skeleton { get; }
        public float X, Y;
        internal IkConstraint ik;

        public Bone(string name, Skeleton skeleton)
        {
            Name = name;
            Skeleton = skeleton;
        }

        public float WorldX => X * Skeleton.ScaleX;
        public float WorldY => Y * Skeleton.ScaleY;

        // A bone keeps its setup rotation, 0, unless an IK constraint turns it toward its target.
        public float Rotation => ik == null ? 0f : (float)System.Math.Atan2(ik.target.Y - Y, ik.target.X - X) * Mathf.Rad2Deg;

        // A flipped skeleton mirrors its bones' rotation.
        public float WorldRotationX => Skeleton.ScaleX < 0 ? 180f - Rotation : Rotation;

        public Vector3 GetWorldPosition(Transform transform) => transform.TransformPoint(new Vector3(WorldX, WorldY));

        public Quaternion GetQuaternion() => Quaternion.Euler(0, 0, WorldRotationX);

        public void SetLocalPosition(Vector2 position)
        {
            X = position.x;
            Y = position.y;
        }
    }

    public class Animation
    {
        public string Name { get; }

        public Animation(string name) { Name = name; }

        public override string ToString() => Name;
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public TrackEntry Next { get; internal set; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = new TrackEntry { Animation = animation, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animation, loop);
            while (last.Next != null) last = last.Next;
            last.Next = new TrackEntry { Animation = animation, Loop = loop };
            return last.Next;
        }
    }
}

namespace Spine.Unity
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SpineBone : PropertyAttribute
    {
        public SpineBone(string startsWith = "", bool includeNone = true, string dataField = "") { }
    }

    public class SkeletonMecanim : MonoBehaviour
    {
        [System.NonSerialized] public Skeleton skeleton = new Skeleton();
        public Skeleton Skeleton => skeleton;
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        [System.NonSerialized] public Skeleton skeleton = new Skeleton();
        public Skeleton Skeleton => skeleton;
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
    }

    public class AnimationReferenceAsset : ScriptableObject
    {
        public string animationName;
        private Animation animation;

        public Animation Animation => animation;

        public void Initialize()
        {
            if (animation == null) animation = new Animation(animationName);
        }

        public static implicit operator Animation(AnimationReferenceAsset asset) => asset.Animation;
    }
}
