/*
 * Drives a 2D platform character each frame. It reads horizontal input and turns jump and roll
 * presses into frame-counted buffers, then builds a velocity from them and passes that frame's
 * movement to the collision component, whose below/above flags later steps read. Update runs in a
 * fixed order: input, facing toward the mouse, horizontal acceleration, jump and roll (combat mode
 * only), gravity and movement, fall damage, and animator parameters. Last, it resets values and
 * counts down counters using the new contact flags. Gravity, jump velocity and ground acceleration
 * are derived from inspector values in RecalculateAllVars, which must run again whenever those
 * values change.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private Player player;
    [SerializeField] private PlayerUI ui;
    [SerializeField] private PlayerInteractive playerInteractive;
    [SerializeField] private WorldAudio audio;
    [SerializeField] private CharacterCollision collision;
    [SerializeField] private BoxCollider2D boxCollider;
    [SerializeField] private Animator combatAnimator;
    [SerializeField] private Animator homeAnimator;
    [SerializeField] private Spine.Unity.SkeletonMecanim combatSM;
    [SerializeField] private Spine.Unity.SkeletonMecanim homeSM;

    [Header("Movement")]
    [SerializeField] private float combatRunSpeed = 3f;
    [SerializeField] private float combatBackSpeed = 2f;
    [SerializeField] private float homeRunSpeed = 1.5f;
    [SerializeField] private float homeBackSpeed = 1f;
    [SerializeField][Range(0f, 0.5f)] private float groundAccTime = 0.02f;
    [SerializeField][Range(0f, 0.5f)] private float groundDecTime = 0.02f;

    [Space(10)]
    [Header("Jump")]
    [SerializeField][Range(0.5f, 3f)] private float maxJumpHeight = 0.5f;
    [SerializeField][Range(0.1f, 1f)] private float jumpTime = 0.1f;
    [SerializeField][Range(1, 50)] private int jumpBufferFrameCount = 10;
    [SerializeField][Range(1, 50)] private int jumpCoyoteTimeFrameCount = 3;
    [SerializeField][Range(1f, 3f)] private float fallingGravityAmount = 1f;

    [Space(10)]
    [Header("Roll")]
    [SerializeField] private float rollDistance = 2f;
    [SerializeField] private float rollTime = 0.3f;
    [SerializeField][Range(1, 100)] private int rollBufferFrameCount = 10;
    [SerializeField] private Vector2 minMaxFallHeight = new Vector2(5f, 10f);

    public int faceDir;
    /// <summary>
    /// Sets the energy each roll spends through eachRollCost = 1 / maxRollTimes; for example, 4
    /// gives 0.25 per roll.
    /// </summary>
    public float maxRollTimes;
    private float eachRollCost;

    /// <summary>
    /// These four are derived only in RecalculateAllVars and are not updated from the inspector
    /// fields on their own.
    /// </summary>
    private float gravity;
    private float jumpVelocity;
    private float groundAcc;
    private float groundDec;

    /// <summary>
    /// Progress of the current roll from 0 to 1; it feeds the easing curve in HandleRoll.
    /// </summary>
    private float rollPercent;
    private int rollBufferFrameLeft;

    public Vector2 velocity;

    public PlatformController standingPlatform;

    private Vector2 input;
    private Vector2 prevPos;

    /// <summary>
    /// The buffer stays positive for a few frames after a press, so a press made shortly before
    /// landing still counts; the coyote counter keeps a jump possible for a few frames after
    /// walking off a ledge.
    /// </summary>
    private int jumpBufferFrameLeft;
    private int jumpCoyoteTimeFrameLeft;

    public bool isRolling;
    public bool isJumping;
    private float rollDir;

    private bool isBacking;

    /// <summary>
    /// Height at the point where the player last left the ground, used to measure the fall on
    /// landing.
    /// </summary>
    private float awayHeight;

    private static int anpropSpeed = Animator.StringToHash("Speed");
    private static int anpropRolling = Animator.StringToHash("Rolling");
    private static int anpropIsBacking = Animator.StringToHash("IsBacking");
    private static int anpropIsGrounded = Animator.StringToHash("IsGrounded");
    private static int anpropVelocityY = Animator.StringToHash("VelocityY");
    private void Awake()
    {
        // Computed once in Awake, so changing maxRollTimes later does not change the cost.
        eachRollCost = 1 / maxRollTimes;
    }
    private void Start()
    {
        RecalculateAllVars();
    }


    private bool wasGrounded = true;

    /// <summary>
    /// Each early return leaves input as Update last reset it (zero), so a blocked player stops and
    /// buffers no presses; the buffers are set only on the frame of the press.
    /// </summary>
    public void RecieveInput()
    {
        if(Engine.Instance.newGameFlag) { return; }
        if(GameUI.Instance.usingMenu) { return; }
        if(playerInteractive.isHiding || playerInteractive.disableInput) { return; }
        if(player.dead) { return; }
        input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        if (Input.GetButtonDown("Jump"))
        {
            jumpBufferFrameLeft = jumpBufferFrameCount;
        }

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            rollBufferFrameLeft = rollBufferFrameCount;
        }
    }
    public bool IsGrounded()
    {
        return collision.collisionInfo.below;
    }

    private void HandleFallDamage()
    {
        if (wasGrounded && !collision.collisionInfo.below)
        {
            // Uses prevPos, the position before this frame's move, so the takeoff height is the
            // last grounded position.
            awayHeight = prevPos.y;
        }
        if (!(wasGrounded) && collision.collisionInfo.below)
        {
            var fallHeight = Mathf.Abs(transform.position.y - awayHeight);
            print("Gap : " + fallHeight);
            // InverseLerp clamps to 0..1. With minMaxFallHeight (5, 10), a 7.5 fall gives 0.5 ×
            // maxHp, a fall under 5 gives 0, and anything over 10 gives full maxHp.
            var fallDamage = Mathf.InverseLerp(minMaxFallHeight.x, minMaxFallHeight.y, fallHeight) * player.maxHp;
            print("damage : " + fallDamage);
            if (fallDamage > 0)
            {
                player.TakeDamage(DamageType.Fall, fallDamage, AttackType.None);
            }
        }
    }
    private void Update()
    {
        if(Engine.Instance.isSceneSwitching)
        {
            return;
        }

        RecieveInput();
        CheckFlip();
        HandleMoveInput(input);
        if(player.playerType == PlayerType.Combat)
        {
            HandleJump();
            HandleRoll();
        }

        HandlePerFrameMove();

        HandleFallDamage();
        UpdateAnimation();


        // Clears vertical speed on floor or ceiling contact, so gravity added each frame does not
        // pile up while grounded or pressed against a ceiling.
        if (collision.collisionInfo.below || collision.collisionInfo.above)
        {
            velocity.y = 0;
        }
        if (collision.collisionInfo.below)
        {
            isJumping = false;
            jumpCoyoteTimeFrameLeft = jumpCoyoteTimeFrameCount;
        }
        else
        {
            // Off the ground, the roll buffer also counts down here, on top of the decrement
            // inside HandleRoll.
            jumpCoyoteTimeFrameLeft--;
            rollBufferFrameLeft--;
        }
        // Counts down every frame and may go negative; only values above zero count as a buffered
        // jump.
        jumpBufferFrameLeft--;

        input = Vector2.zero;
        // The next frame's HandleFallDamage compares against this to detect takeoff and landing.
        wasGrounded = collision.collisionInfo.below;
    }

    private void UpdateAnimation()
    {
        switch (player.playerType)
        {
            case PlayerType.Combat:
                combatAnimator.SetFloat(anpropSpeed, Mathf.Abs(velocity.x));
                combatAnimator.SetFloat(anpropVelocityY, velocity.y);
                combatAnimator.SetBool(anpropIsGrounded, collision.collisionInfo.below);
                combatAnimator.SetBool(anpropIsBacking, isBacking);
                break;
            case PlayerType.Home:
                homeAnimator.SetFloat(anpropSpeed, Mathf.Abs(velocity.x));
                homeAnimator.SetBool(anpropIsBacking, isBacking);
                break;
        }
        
    }

    private void HandlePerFrameMove()
    {
        // Gravity is added even when grounded; Update zeroes it after the move once collision
        // reports contact.
        velocity.y += gravity * Time.deltaTime;
        if(player.IsBeAttacked())
        {
            velocity.x = 0;
        }
        Vector2 moveAmount = velocity * Time.deltaTime;
        prevPos = transform.position;
        // Movement is velocity × deltaTime, so velocity is in units per second.
        collision.Move(moveAmount, false);
    }
    /// <summary>
    /// Sets facing directly and mirrors whichever skeleton matches the current player type.
    /// </summary>
    public void FlipTo(bool right)
    {
        faceDir = right ? 1 : -1;
        if(player.playerType == PlayerType.Combat)
        {
            combatSM.Skeleton.ScaleX = faceDir;
        }
        else
        {
            homeSM.Skeleton.ScaleX = faceDir;
        }
    }
    public void CheckFlip(bool shouldCareRolling = true)
    {
        if(GameUI.Instance.usingMenu) { return; }
        if (player.dead) { return; }
        if (isRolling && shouldCareRolling) { return; }
        if (playerInteractive.isHiding || playerInteractive.disableInput) { return; }
        // Faces the mouse. Mathf.Sign returns 1 for zero, so a cursor exactly above the player
        // counts as right. Passing shouldCareRolling false lets the roll chain re-aim mid-roll.
        if (Mathf.Sign((Helper.GetWorldMousePos() - transform.position).x) != faceDir)
        {
            faceDir *= -1;
            playerInteractive.CheckFlipHitArea(faceDir);
            if (player.playerType == PlayerType.Combat)
            {
                combatSM.Skeleton.ScaleX = faceDir;
            }
            else
            {
                homeSM.Skeleton.ScaleX = faceDir;
            }
        }
    }
    private void HandleMoveInput(Vector2 input)
    {
        if (isRolling)
        {
            return;
        }

        // Because Sign(0) is 1, a player at rest facing left (-1) counts as backing on the first
        // frame of any input and starts at back speed until velocity turns negative.
        isBacking = Mathf.Sign(velocity.x) != faceDir && input.x != 0;

        float targetVelocityX;
        if(isBacking)
        {
            targetVelocityX = (player.playerType == PlayerType.Combat ? combatBackSpeed : homeBackSpeed) * input.x;
        }
        else
        {
            targetVelocityX = (player.playerType == PlayerType.Combat ? combatRunSpeed : homeRunSpeed) * input.x;
        }

        // Rates are in units per second squared. With combatRunSpeed 3 and groundAccTime 0.02,
        // that is 150, so full combat speed is reached in 0.02 s; home speeds use the same rate.
        float acceleration = (targetVelocityX == 0 ? groundDec : groundAcc);

        velocity.x = Mathf.MoveTowards(velocity.x, targetVelocityX, acceleration * Time.deltaTime);
    }

    private void HandleJump()
    {
        // Refuses while moving upward, so a jump cannot repeat until the apex has passed.
        bool CanJump()
        {
            if (velocity.y > 0)
                return false;
            if (isRolling)
                return false;
            if (collision.collisionInfo.below || jumpCoyoteTimeFrameLeft > 0)
                return true;
            return false;
        }

        if (jumpBufferFrameLeft > 0 && CanJump())
        {
            velocity.y = jumpVelocity;
            isJumping = true;

            audio.Play("jumpUp");
            if (standingPlatform != null)
            {
                if (collision.IsStandingOn(standingPlatform))
                {
                    // Adds the platform's vertical speed so a jump off a rising platform keeps its
                    // lift. If the player is no longer on the remembered platform, the reference
                    // is dropped.
                    velocity.y += standingPlatform.velocity.y;
                }
                else
                {
                    standingPlatform = null;
                }
            }
            // Consumes the buffer so one press yields one jump.
            jumpBufferFrameLeft = 0;
        }
    }

    public void ExitRoll()
    {
        isRolling = false;
        playerInteractive.RollFinish();
        ResetColliderFromRoll();

        this.rollPercent = 0;
    }

    private void HandleRoll()
    {

        void StartRoll()
        {
            // Character-to-character collision is off at the start of each roll and turns back on
            // once the roll passes 20% (below).
            collision.enableCharacterCollision = false;
            isRolling = true;
            playerInteractive.RollStart();


            combatAnimator.SetTrigger(anpropRolling);
            rollBufferFrameLeft = 0;

            //fix flip bug in here
            //if you roll aggainst mouse pos
            if(input.x != 0 && input.x != faceDir)
            {
                rollDir = input.x;
                combatSM.Skeleton.ScaleX = input.x;
            }
            else
            {
                rollDir = faceDir;
            }
            
            HalfCollider();
            player.CostEnergy(eachRollCost);


        }
        bool CanRoll()
        {
            if (player.energy <= 0)
            {
                return false;
            }  
            if (isRolling)
            {
                return false;
            }
            if (playerInteractive.isCloseCombating)
            {
                return false;
            }
            if (!collision.collisionInfo.below)
            {
                return false;
            }
            if(player.isDying || player.dead)
            {
                return false;
            }
            return true;
        }
        // Shrinks the box to 0.9 tall with offset 0.45, keeping its bottom edge in place;
        // ResetColliderFromRoll restores Player.HEIGHT with offset 0.9.
        void HalfCollider()
        {
            Vector2 itsSize = boxCollider.size;
            Vector2 itsOffset = boxCollider.offset;
            itsSize.y = 0.9f;
            boxCollider.size = itsSize;
            itsOffset.y = 0.45f;
            boxCollider.offset = itsOffset;
        }

        if (rollBufferFrameLeft > 0 && CanRoll() && !player.IsBeAttacked())
        {
            StartRoll();
        }

        if (isRolling)
        {
            // Each frame moves by the difference between two eased positions. Velocity is that
            // step divided by deltaTime, so after Move multiplies by deltaTime the steps add up to
            // rollDistance over a free roll.
            float prevRollDst = Easing.CubicEasingOut(rollPercent) * rollDistance;
            rollPercent += Time.deltaTime / rollTime;
            // Clamping makes rollPercent reach exactly 1, which the equality check below relies on
            // to end the roll.
            rollPercent = Mathf.Clamp01(rollPercent);
            float rollStepDst = (Easing.CubicEasingOut(rollPercent) * rollDistance) - prevRollDst;
            velocity.x = rollStepDst / Time.deltaTime * rollDir;

            if (!collision.enableCharacterCollision && rollPercent > 0.2f)
            {
                collision.enableCharacterCollision = true;
            }
            if (rollPercent == 1)
            {
                rollPercent = 0;
                if(rollDir != faceDir)
                {
                    combatSM.Skeleton.ScaleX = faceDir;
                }
                // A roll press buffered during the roll chains straight into another roll,
                // re-aimed at the mouse, and spends energy again.
                if(rollBufferFrameLeft > 0 && player.energy > 0)
                {
                    CheckFlip(false);
                    StartRoll();
                }
                else
                {
                    isRolling = false;
                    playerInteractive.RollFinish();
                    ResetColliderFromRoll();
                }
            }
        }
        if (rollBufferFrameLeft > 0)
        {
            rollBufferFrameLeft--;
        }
    }

    private void ResetColliderFromRoll()
    {
        Vector2 itsSize = boxCollider.size;
        Vector2 itsOffset = boxCollider.offset;
        itsSize.y = Player.HEIGHT;
        boxCollider.size = itsSize;
        itsOffset.y = 0.9f;
        boxCollider.offset = itsOffset;
    }

    public void RecalculateAllVars()
    {
        // Standard kinematics for reaching maxJumpHeight in jumpTime: with 0.5 and 0.1, gravity is
        // -100 and jumpVelocity is 10.
        gravity = -(2 * maxJumpHeight) / (jumpTime * jumpTime);
        jumpVelocity = Mathf.Abs(gravity) * jumpTime;

        // Both rates come from combatRunSpeed, so home movement shares the combat ramp.
        groundAcc = combatRunSpeed / groundAccTime;
        groundDec = combatRunSpeed / groundDecTime;
    }
    /// <summary>
    /// Adds an impulse; HandleMoveInput then pulls the horizontal part back toward the input target
    /// at the ground rates.
    /// </summary>
    public void ApplyVelocity(Vector2 v)
    {
        velocity += v;
    }
}
