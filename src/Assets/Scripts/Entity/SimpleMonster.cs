/*
 * Drives a ground monster that sleeps, waits, chases and attacks the player, and carries out an
 * execution when its hit kills them. Outside Sleep, every frame runs three steps in a fixed order.
 * HandleVelocity eases velocity.x toward targetPos unless arrived is set. HandleState runs the
 * Idle, Chase or Execute logic. HandlePerFrameMove adds gravity and moves through collision. The
 * steps share targetPos, arrived, isMovingFarther and doAttacking: an attack starts in
 * CheckBehaviour, deals damage through HandleAttack while doAttacking is true, and ends when
 * AttackFinish is called. TakeDamage lowers hp, can make the monster injured and pulls it into
 * Chase.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SimpleMonster : MonsterBase
{
    public MonsterState state;

    public bool autoMoveFarther;
    /// <summary>
    /// Horizontal destination. Only its x is used for steering and arrival checks; its y is used
    /// only by the gizmo.
    /// </summary>
    protected Vector2 targetPos;
    protected Vector2 velocity;
    /// <summary>
    /// Horizontal acceleration in units per second squared, read from monsterSetting in Awake.
    /// HandleVelocity doubles it while a slow-down window is running.
    /// </summary>
    protected float acc;
    /// <summary>
    /// Horizontal distance to the player at or below which CheckBehaviour either backs away
    /// (autoMoveFarther) or halts for half a second.
    /// </summary>
    public float minDst = 1f;

    public bool canInjured;
    public bool isWakingUp;
    /// <summary>
    /// When true, HandleVelocity aims for zero speed, so the monster brakes and stands.
    /// SetNewTargetPos clears it by default.
    /// </summary>
    protected bool arrived = true;
    /// <summary>
    /// Set when an attack animation is triggered and cleared in AttackFinish. While it is set,
    /// HandleChase only runs HandleAttack.
    /// </summary>
    protected bool doAttacking;
    protected bool isExecuting;

    public static int anpropDown = Animator.StringToHash("Down");


    protected bool isMovingFarther;
    protected bool injured;

    protected float chasingTime;
    protected float nextStopChasingTime;
    /// <summary>
    /// InjuredFinish sets nextSlowDownStopTime to now plus slowDownTime, and until then
    /// HandleVelocity uses twice the acceleration. The starting value of -1 keeps the first frames
    /// out of slow-down.
    /// </summary>
    protected float slowDownTime = 1f;
    protected float nextSlowDownStopTime = -1;
    /// <summary>
    /// Earliest time the next attack may start. The starting value of -1 lets the first attack go
    /// immediately.
    /// </summary>
    protected float nextAttackTime = -1;
    /// <summary>
    /// HandleVelocity targets zero speed until Time.time reaches this. CheckBehaviour pushes it
    /// half a second ahead while the monster stands next to the player.
    /// </summary>
    protected float nextMoveTime;

    protected bool killedPlayer;
    /// <summary>
    /// Stays -1 until Start picks a value. It indexes attackInfos and selects the numbered attack
    /// sound and animator trigger.
    /// </summary>
    protected int attackIndex = -1;


    protected override void Awake()
    {
        base.Awake();
        // Without a monsterSetting, acc and hp keep their default values.
        if (monsterSetting != null)
        {
            acc = monsterSetting.GetAcc();
            hp = monsterSetting.maxHp;
        }
    }

    private void Start()
    {
        // The skeleton scale and attack collider offsets are treated as matching faceDir 1, so
        // only a starting faceDir other than 1 needs them mirrored.
        void CheckFlipAtBegin()
        {
            if (faceDir != 1)
            {
                skeletonMecanim.Skeleton.ScaleX = faceDir;
                FlipAttackArea();
            }
        }
        
        CheckFlipAtBegin();
        
        // An index must be picked before the first CheckBehaviour reads attackInfos[attackIndex].
        PickAttackIndex();
    }

    private void Update()
    {
        // A sleeping monster runs no velocity, state or gravity step at all, and TakeDamage also
        // ignores it.
        if (state == MonsterState.Sleep)
        {
            return;
        }
        HandleVelocity();
        HandleState();
        HandlePerFrameMove();
    }

    /// <summary>
    /// tick after HandleVelocity
    /// AttackFinish will plus acc, for example, cause this effect
    /// </summary>
    private void HandleState()
    {
        // Dead, frozen or waking monsters skip decisions, but Update still runs HandleVelocity and
        // HandlePerFrameMove for them.
        if (isDead || freeze || isWakingUp)
        {
            return;
        }
        switch (state)
        {
            case MonsterState.Idle:
                HandleIdle();
                break;
            case MonsterState.Chase:
                HandleChase();
                break;
            case MonsterState.Execute:
                HandleExecute();
                break;
        }
    }


    private void ResetStopChasingTimer()
    {
        nextStopChasingTime = Time.time + chasingTime;
    }

    private void HandleIdle()
    {
        // Once the player is seen, the monster switches to Chase and heads for the player's
        // position at that moment; HandleChase then keeps updating the target.
        if (TryFoundPlayer())
        {
            state = MonsterState.Chase;
            ResetStopChasingTimer();
            SetNewTargetPos(Engine.player.transform.position);
        }
    }

    protected virtual bool TryFoundPlayer()
    {
        if (Engine.player == null)
        {
            return false;
        }

        // Two rays start 1.7 units above the pivot and point along the facing direction, one per
        // layer. The player counts as seen only when hit closer than any terrain. Example: a
        // player hit at distance 4 behind a wall hit at 3 is blocked, while with no wall hit the
        // player is seen. A player behind the monster is not found.
        Vector2 eyePos = transform.position + 1.7f * Vector3.up;

        RaycastHit2D hitPlayer = Physics2D.Raycast(eyePos, Vector2.right * faceDir,
                                                   monsterSetting.viewDst, playerLayer);
        RaycastHit2D hitTerrain = Physics2D.Raycast(eyePos, Vector2.right * faceDir,
                                                    monsterSetting.viewDst, terrainLayer);
        if (hitPlayer)
        {
            if (!hitTerrain || hitPlayer.distance < hitTerrain.distance)
            {
                return true;
            }
        }
        return false;
    }

    protected void FlipBaseOnPlayerPos()
    {
        Vector2 toPlayer = Engine.player.transform.position - transform.position;
        // Mathf.Sign returns 1 for 0, so the toPlayer.x != 0 check keeps the monster from turning
        // when it is exactly level with the player.
        if (Mathf.Sign(toPlayer.x) != faceDir && toPlayer.x != 0)
        {
            faceDir = -faceDir;
            skeletonMecanim.Skeleton.ScaleX = faceDir;
            FlipAttackArea();
        }
    }

    private void HandleChase()
    {
        Player player = Engine.player;

        // During an attack the target is not updated and CheckBehaviour does not run, so the
        // monster keeps its course and only checks for hits.
        if (doAttacking)
        {
            HandleAttack();
            return;
        }

        if (!isMovingFarther)
        {
            // Passing false keeps the arrived value that CheckBehaviour set last frame, so a
            // monster standing next to the player is not restarted every frame. While it backs
            // away, the target stays on the retreat point.
            SetNewTargetPos(player.transform.position, false); // chase
        }
        CheckBehaviour();
        FlipBaseOnPlayerPos();
    }

    protected virtual void CheckBehaviour()
    {
        Vector2 playerPos = Engine.player.transform.position;
        // Distances are horizontal only, so the player's height does not matter.
        float absDstToPlayer = Mathf.Abs(playerPos.x - transform.position.x);
        float dstToTarget = Mathf.Abs(targetPos.x - transform.position.x);
        // Gives which side of the target the monster is on, so the retreat point can be placed on
        // that same side.
        float dirFromTarget = Mathf.Sign(transform.position.x - targetPos.x);


        float attackRadius = attackInfos[attackIndex].attackRadius;

        bool CanDoAttack()
        {
            if (isMovingFarther)
            {
                return false;
            }
            if (dstToTarget > attackRadius)
            {
                return false;
            }
            if (nextAttackTime > Time.time)
            {
                return false;
            }
            if (attackIndex == -1)
            {
                return false;
            }
            return true;
        }

        if (absDstToPlayer <= minDst)
        {
            if (autoMoveFarther)
            {
                if (!isMovingFarther)
                {
                    isMovingFarther = true;
                    print("pick up farther position");
                    // The retreat point lies minDst past the player on the monster's current side.
                    // Example: minDst 1, player at x 5 and monster at 5.5 with target 5 give
                    // dirFromTarget 1 and a retreat point at x 6.
                    Vector2 farther = playerPos + Vector2.right * minDst * dirFromTarget;
                    SetNewTargetPos(farther, true, true);

                    // setMovingFarther 必需為 true
                    // 不然可能進入這個狀態正好就到了targetPos附近
                    // 讓這個狀態跳掉
                    return;
                }
            }
            else
            {
                // to fore prevent not arriving attack circumstance
                arrived = true;
                nextMoveTime = Time.time + 0.5f;
            }
        }
        else
        {
            // Farther than minDst, the monster keeps walking toward its target.
            arrived = false;
        }

        /// 這個if必需在CheckDoAttack(下一句)前面
        if (isMovingFarther && dstToTarget <= 0.1f)
        {
            isMovingFarther = false;
        }


        /*
            EnterAttack 和 movingFarther的關係
            1. attack : enterAttack, not movingFarther (approach primary point)
            2. attack dodage : enterAttack, trigger movingFarther (approach alt point), ok do attack
            3. attack run to alt point to attack / wait for attack -> enterAttack ok, not movingFarther
            */
        if (!CanDoAttack())
        {
            return;
        }



        MonsterAttackInfo info = attackInfos[attackIndex];
        // stopWhenAttack decides whether the monster halts or keeps moving toward its target
        // during the attack animation.
        arrived = info.stopWhenAttack;

        Player player = Engine.player;
        if (player.isDying || player.dead)
        {
            /// return but can leave into attack circumstance
            /// or will into isDead circumstance
            arrived = true;
            return;
        }

        print("attack at radius : " + attackRadius);
        // The sound and trigger names carry the index; for example, index 1 plays attack1 and sets
        // Attack1.
        audioPlayer.Play(string.Format("attack{0}", attackIndex));
        animator.SetTrigger(string.Format("Attack{0}", attackIndex));
        doAttacking = true;
        // Clearing the retreat flag lets HandleChase retarget the player once the attack is over.
        isMovingFarther = false;
    }


    public virtual void AttackFinish()
    {
        void ResetAttackTimeFlag()
        {
            // The cooldown comes from the attack that just ended, so it must be computed before
            // PickAttackIndex replaces the index.
            nextAttackTime = Time.time + attackInfos[attackIndex].attackCd;
        }

        // Clearing arrived lets the monster move again after an attack that stopped it.
        arrived = false;

        doAttacking = false;
        // Re-arms the single hit per attack that CheckDamage allows.
        hasAttackedPlayer = false;
        ResetAttackTimeFlag();

        PickAttackIndex();
    }

    public void InjuredFinish()
    {
        // Ending the injury releases velocity.x and opens the doubled-deceleration window.
        injured = false;
        ResetSlowDownTimer();
    }

    protected virtual void PickAttackIndex()
    {
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 through
        // attackInfos.Length - 1.
        attackIndex = Random.Range(0, attackInfos.Length);

    }

    public virtual void HandleAttack()
    {
        // AttackBaseOnIndex is an empty hook for subclasses and runs before the hit check on each
        // attacking frame.
        AttackBaseOnIndex();
        CheckDamage();
    }

    private void CheckDamage()
    {
        // doAttackCheck comes from the base class and limits damage to the window it marks.
        if (!doAttackCheck)
        {
            return;
        }

        Player player = Engine.player;
        Collider2D attackCollider = attackInfos[attackIndex].collider;
        // At most one hit lands per attack, because hasAttackedPlayer stays set until
        // AttackFinish. An undamageable player does not use up the hit, so contact later in the
        // same attack can still land.
        if (player.CanBeHitBy(attackCollider)
            && !hasAttackedPlayer)
        {
            if (!player.IsUndamageable())
            {
                player.TakeDamage(DamageType.BeAttacked,
                    monsterSetting.damage,
                    AttackType.Monster);
                hasAttackedPlayer = true;
                if (player.dead)
                {
                    // A killing blow makes this monster the one that performs the execution.
                    KillPlayer(player);
                }
            }
        }
    }

    protected virtual void KillPlayer(Player player)
    {
        killedPlayer = true;
        player.SetDead();

        // Clearing arrived makes the monster walk to the dead player's position, and HandleExecute
        // waits for that before starting.
        SetNewTargetPos(Engine.player.transform.position);
        state = MonsterState.Execute;
    }

    protected virtual void AttackBaseOnIndex() { }

    private void HandleExecute()
    {
        Player player = Engine.player;


        if (player == null)
        {
            Debug.LogError("Player is null");
            return;
        }

        if (!arrived)
        {
            // Being within 0.1 units in x counts as arrival, and setting arrived also makes
            // HandleVelocity stop the monster.
            if (Mathf.Abs(targetPos.x - transform.position.x) < 0.1f)
            {
                arrived = true;
            }
            return;
        }
        // isExecuting makes the execution start only once.
        if (isExecuting)
        {
            return;
        }
        // Equal faceDir means both face the same way, so turning leaves the monster facing
        // opposite the player.
        if (player.faceDir == faceDir)
        {
            Flip();
        }

        // While the player is still dying, this check repeats every frame before the execution
        // starts.
        if (player.isDying)
        {
            return;
        }


        isExecuting = true;
        // Snaps onto the player's x and y but keeps its own z.
        transform.position = new Vector3(
            player.transform.position.x,
            player.transform.position.y,
            transform.position.z);
        player.EnterExecute(killCardSprite);

        Engine.gameCamera.LockOn(transform.position, 1.8f);

        audioPlayer.Play("execute");
        animator.SetTrigger(anpropExecute);
    }

    private void HandleVelocity()
    {
        bool slowingDown = nextSlowDownStopTime > Time.time;

        float xTarget = 0.0f;
        // Target speed is zero when the monster has arrived, is dead or is still waiting for
        // nextMoveTime, so it brakes using acc.
        if (arrived == false && isDead == false && nextMoveTime <= Time.time)
        {
            float faceDirToTarget = Mathf.Sign(targetPos.x - transform.position.x);
            xTarget = faceDirToTarget * monsterSetting.moveSpeed;

            float dstToTarget = Mathf.Abs(transform.position.x - targetPos.x);
            // in case move pair to over dst to target to get oscillation
            if (dstToTarget < Mathf.Abs(xTarget) * Time.deltaTime)
            {
                // When less than one frame of travel remains, the target speed becomes the
                // remaining distance. Example: moveSpeed 4 and deltaTime 0.02 give a 0.08 step, so
                // with 0.05 left, xTarget is 0.05 in the target's direction.
                xTarget = faceDirToTarget * dstToTarget;
            }
        }

        float currentAcc = acc;
        if (slowingDown)
        {
            currentAcc *= 2;
        }
        // MoveTowards changes velocity.x by at most currentAcc * deltaTime per frame, so starting
        // and stopping are gradual.
        velocity.x = Mathf.MoveTowards(velocity.x, xTarget, currentAcc * Time.deltaTime);
        if (injured)
        {
            // An injured monster stands still at once, bypassing acceleration.
            velocity.x = 0;
        }

        animator.SetFloat(anpropSpeed, Mathf.Abs(velocity.x));
    }

    private void HandlePerFrameMove()
    {
        // Gravity builds up in velocity.y each frame, and the build-up is cleared on contact with
        // a floor or ceiling.
        velocity.y += gravity * Time.deltaTime;
        Vector2 moveAmount = velocity * Time.deltaTime;

        collision.Move(moveAmount);

        // 碰到地板反彈會讓slow down失效
        if (collision.collisionInfo.below || collision.collisionInfo.above)
        {
            velocity.y = 0;
        }
    }

    public override void TakeDamage(
        DamageArea area,
        float damage,
        AttackType attackType,
        GunSO gun = null)
    {
        // Damage is ignored while the monster is dead, frozen, waking or sleeping.
        if (isDead || freeze || isWakingUp || state == MonsterState.Sleep)
        {
            return;
        }
        // hp is clamped at 0. A hit that reaches 0 kills the monster and skips the hit reactions
        // below.
        hp = Mathf.Max(hp - damage, 0.0f);
        if (hp == 0.0f)
        {
            SetDead(area);
            return;
        }

        void SetInjured()
        {
            if (!canInjured)
            {
                return;
            }
            injured = true;
            animator.SetTrigger(anpropInjured);
        }

        // Gun hits roll the gun's slowDownProbability, while knife hits injure without a roll.
        // Both need canInjured and no injury already in progress.
        if (gun != null && !injured)
        {
            if (Helper.Probability(gun.slowDownProbability))
            {
                SetInjured();
            }
        }
        if (attackType == AttackType.Knife && !injured)
        {
            SetInjured();
        }

        BodyAreaDamageInfo info = area.damageInfo;

        if (info.part == BodyParts.Body)
        {
            animator.SetTrigger(anpropBodyAttack);
        }
        else if (info.part == BodyParts.Head)
        {
            animator.SetTrigger(anpropHeadAttack);
        }

        // A hit taken outside Chase, for example while Idle, turns the monster toward the player
        // and starts a chase.
        if (state != MonsterState.Chase)
        {
            SetNewTargetPos(Engine.player.transform.position);
            FlipBaseOnPlayerPos();
            state = MonsterState.Chase;
            nextStopChasingTime = Time.time + chasingTime;
        }
    }

    private void ResetSlowDownTimer()
    {
        nextSlowDownStopTime = Time.time + slowDownTime;
    }

    public override void SetDead(DamageArea area = null)
    {
        print("Set dead");
        isDead = true;
        // Disabling the collider, the damage areas and the attack colliders stops the corpse from
        // being hit or hitting.
        boxCollider.enabled = false;

        // part stays 0 when no area is given. Otherwise it is the BodyParts value as an int, and
        // it selects the numbered dead animation trigger and sound.
        int part = 0;
        if (area != null)
        {
            BodyAreaDamageInfo info = area.damageInfo;
            if (info.part == BodyParts.Body)
            {
                characterState = CharacterState.KilledByBodyShot;
            }
            else if (info.part == BodyParts.Head)
            {
                characterState = CharacterState.KilledByHeadShot;
            }
            part = (int)info.part;
        }

        foreach (DamageArea damageArea in damageAreas)
        {
            damageArea.gameObject.SetActive(false);
        }

        foreach (var attackInfo in attackInfos)
        {
            attackInfo.collider.gameObject.SetActive(false);
        }


        animator.SetTrigger(string.Format("Dead{0}", part));
        audioPlayer.Play(string.Format("dead{0}", part));
    }

    private void SetNewTargetPos(Vector3 newPos, 
        bool clearArrivedFlag = true,
        bool setMovingFarther = false)
    {
        // isMovingFarther is overwritten on every call, so any plain retarget ends a retreat.
        isMovingFarther = setMovingFarther;
        if (clearArrivedFlag)
        {
            arrived = false;
        }
        targetPos = newPos;
    }

    public void Flip()
    {
        faceDir = -faceDir;
        skeletonMecanim.Skeleton.ScaleX = faceDir;
        FlipAttackArea();
    }

    private void FlipAttackArea()
    {   
        foreach (var info in attackInfos)
        {
            // Mirrors each attack collider's local x, so doing it twice restores the original. The
            // two-argument Vector3 sets local z to 0.
            info.collider.transform.localPosition =
                new Vector3(-info.collider.transform.localPosition.x,
                info.collider.transform.localPosition.y);
        }
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        float markSize = 0.3f;
        // Draws a red cross 0.6 units wide, 0.9 units above targetPos, marking where the monster
        // is heading.
        Vector2 markPos = targetPos + Vector2.up * 0.9f;
        Gizmos.DrawLine(markPos + Vector2.left * markSize, markPos + Vector2.right * markSize);
        Gizmos.DrawLine(markPos + Vector2.up * markSize, markPos + Vector2.down * markSize);
        Gizmos.color = Color.white;
    }
}
