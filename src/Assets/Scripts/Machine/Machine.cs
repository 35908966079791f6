/*
 * Raises a machine through animator triggers when the player comes near, and lowers it when the
 * player leaves. Each frame the distance is checked, but only from the resting states Closed or
 * Opened, which start the Up or Down transition and set usingTrigger. UpFinish and DownFinish
 * complete those transitions. GetLockPos reports the world position of a named skeleton bone.
 */
using UnityEngine;
using Spine.Unity; 
using Spine;

public class Machine : WorldTrigger
{
    public static int anpropUping = Animator.StringToHash("Up");
    public static int anpropDowning = Animator.StringToHash("Down");
    public static int anpropUse = Animator.StringToHash("Use");
    [SerializeField] protected bool disable;
    [SerializeField] protected SkeletonMecanim skeletonMecanim;
    [SerializeField] protected Animator animator;
    [SpineBone(dataField: "skeletonAnimation")]
    [SerializeField] protected string playerBoneName;
    protected Bone playerBone;
    protected PlayerInteractive playerInteractive;
    protected MachineState state;
    /// <summary>
    /// Set only by UpFinish and cleared when lowering starts, so it is true only while the machine
    /// is fully open.
    /// </summary>
    protected bool ready;
    private void Awake()
    {
        // The bone is resolved once by name; a name that is not in the skeleton leaves playerBone
        // null for GetLockPos.
        this.playerBone = skeletonMecanim.Skeleton.FindBone(this.playerBoneName);
    }

    protected override void Update()
    {
        base.Update();
        UpdateStateBaseOnDst();
    }

    protected void UpdateStateBaseOnDst()
    {
        if (disable) { return; }
        if (Engine.player == null) { return; }
        Vector3 pos = Engine.player.transform.position;
        // Both distances are absolute, so a player 7 units to the left and 4 units below is in
        // range, while one 9 units away horizontally is not.
        const float levelHeight = 5, triggerDst = 8;
        float horizontalDst = Mathf.Abs(pos.x - this.transform.position.x);
        float veritcalDst = Mathf.Abs(pos.y - this.transform.position.y);

        bool CanTrigger()
        {
            return horizontalDst <= triggerDst && veritcalDst <= levelHeight;
        }

        // States other than Closed and Opened are ignored, so the animator gets one trigger per
        // transition until the matching finish call arrives.
        switch (state)
        {
            case MachineState.Closed:
                if (CanTrigger())
                {
                    this.animator.SetTrigger(anpropUping);
                    this.state = MachineState.Uping;
                    this.usingTrigger = true;
                }
                break;
            case MachineState.Opened:
                if (!CanTrigger())
                {
                    this.animator.SetTrigger(anpropDowning);
                    this.state = MachineState.Downing;
                    this.usingTrigger = true;
                    this.ready = false;
                }
                break;
        }
    }

    /// <summary>
    /// Completes the rising transition: the machine becomes Opened and ready.
    /// </summary>
    public void UpFinish()
    {
        this.state = MachineState.Opened;
        this.usingTrigger = false;
        this.ready = true;
    }

    /// <summary>
    /// Called by MachineAnimStateDown when the Down animator state exits; ready already went false
    /// when lowering began.
    /// </summary>
    public void DownFinish()
    {
        this.state = MachineState.Closed;
        this.usingTrigger = false;
    }

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
    }
    protected Vector3 GetBoneWorldPos(Bone bone)
    {
        // Turns the bone's skeleton-space position into world space through the SkeletonMecanim's
        // transform.
        return bone.GetWorldPosition(skeletonMecanim.transform);
    }

    public Vector3 GetLockPos()
    {
        return GetBoneWorldPos(playerBone);
    }
}
