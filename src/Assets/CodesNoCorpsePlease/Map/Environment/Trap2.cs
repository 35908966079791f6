/*
 * Trap tagged T2 whose hit collider follows a named Spine bone. Each frame, after the base damage
 * check, the collider moves to that bone's world position, so hits track the animated attack.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class Trap2 : Trap
{
    [SpineBone(dataField: "skeletonAnimation")][SerializeField] private string hitBoneName;
    private Bone hitBone;

    private void Awake()
    {
        hitBone = skeletonMecanim.Skeleton.FindBone(hitBoneName);
        killCardType = KillCardType.T2;
    }

    protected override void Update()
    {
        base.Update();
        UpdateColliderPos();
    }

    private void UpdateColliderPos()
    {
        hitCollider.transform.position = GetBoneWorldPos(hitBone);
    }

    private Vector3 GetBoneWorldPos(Bone bone)
    {
        return bone.GetWorldPosition(skeletonMecanim.transform);
    }

}
