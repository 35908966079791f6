/*
 * Monster whose only attack, index 0, is a swoop that moves swoopDst along faceDir over swoopTime,
 * driven through velocity. Each frame the first attack collider is placed on a Spine bone.
 * swoopPercent is -1 at rest, is set to 0 when CheckBehaviour runs outside a swoop, and is reset
 * to -1, with isSwooping cleared, in AttackFinish.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class M6 : SimpleMonster
{
    float swoopTime = 0.7f;
    [SerializeField] float swoopDst = 3;
    [SpineBone(dataField: "skeletonAnimation")]
    [SerializeField] private string bodyBoneName;
    private Bone bodyBone;
    [SpineBone(dataField: "skeletonAnimation")]
    [SerializeField] private string attackBoneName;
    private Bone attackBone;
    [SerializeField] bool isSwooping;
    float swoopPercent = -1; 

    protected override void Awake()
    {
        base.Awake();
        // Bones are resolved once by their inspector names.
        bodyBone = skeletonMecanim.Skeleton.FindBone(bodyBoneName);
        attackBone = skeletonMecanim.Skeleton.FindBone(attackBoneName);
    }

    protected override void AttackBaseOnIndex()
    {
        if (attackIndex != 0) 
        {
            Debug.LogError("M6 without attackIndex 0");
            return; 
        }
        arrived = false;
        isSwooping = true;
        // With swoopDst 3, swoopTime 0.7 and deltaTime 0.07, swoopPercent steps by 0.1, giving an
        // x speed of 0.3 / 0.07, about 4.29 times faceDir.
        float prevSwoopDst = swoopPercent * swoopDst; 
        swoopPercent += Time.deltaTime / swoopTime;
        swoopPercent = Mathf.Clamp01(swoopPercent);
        this.velocity.x = (swoopPercent * swoopDst - prevSwoopDst) / Time.deltaTime * faceDir;
        attackInfos[0].collider.transform.position = GetBoneWorldPos(attackBone);
    }

    protected override void CheckBehaviour()
    {
        // While a swoop runs, the base behaviour check is skipped until AttackFinish clears
        // isSwooping.
        if (isSwooping) { return; }
        base.CheckBehaviour();
        this.swoopPercent = 0;
    }

    public override void AttackFinish()
    {
        base.AttackFinish();
        this.swoopPercent = -1;
        this.isSwooping = false;
        this.arrived = false;
    }

    private Vector3 GetBoneWorldPos(Bone bone)
    {
        return bone.GetWorldPosition(skeletonMecanim.transform);
    }

    private void OnDrawGizmos()
    {
        // The bones are looked up only in Awake, so drawing is skipped outside play mode.
        if (Application.isPlaying == false) { return; }
        Debug.DrawLine(transform.position, GetBoneWorldPos(bodyBone));
    }
}
