/*
 * Monster that picks one of three attack indices and, for index 2, rolls a set distance over a set
 * time by setting its horizontal velocity each frame. Wakeup from a Terminal starts the down
 * animation only while asleep and not already waking. WakeupFinish then notifies that terminal,
 * switches to chasing and shows the boss health bar. Dying or killing the player hides that bar.
 */
using UnityEngine;

public class M5 : SimpleMonster
{
    [SerializeField] private float rollDst = 10;
    private float rollTime = 1.333f;
    public bool startAsIdle;
    private bool isRolling;
    private float rollPercent;
    private Terminal terminal;
    public GameObject leftCollider, rightCollider;

    protected override void Awake()
    {
        base.Awake();
        if (startAsIdle)
        {
            animator.SetTrigger("Idle");
        }
    }

    protected override void AttackBaseOnIndex()
    {
        if (attackIndex != 2) { return; }
        isRolling = true;
        // Velocity is the distance gained this frame divided by deltaTime: with rollDst 10,
        // rollTime 1.333 and deltaTime 0.1, rollPercent goes from 0 to about 0.075, giving an x
        // speed of about 7.5 times faceDir.
        float prevRollDst = rollPercent * rollDst; 
        rollPercent += Time.deltaTime / rollTime;
        rollPercent = Mathf.Clamp01(rollPercent);
        this.velocity.x = (rollPercent * rollDst - prevRollDst) / Time.deltaTime * faceDir;
        // Clamping makes the last step land exactly on 1, which ends the attack.
        if (rollPercent == 1) { AttackFinish(); }
    }

    protected override void PickAttackIndex()
    {
        // The integer overload excludes the upper bound, so this gives 0, 1 or 2.
        attackIndex = Random.Range(0, 3);
    }

    public override void AttackFinish()
    {
        if (attackIndex == 2)
        {
            rollPercent = 0;
        }
        base.AttackFinish();
    }

    public void Wakeup(Terminal terminal)
    {
        if (state != MonsterState.Sleep) { return; }
        // Guards against repeated calls restarting the trigger and sound while the wake animation
        // is still playing.
        if (isWakingUp) { return; }
        this.terminal = terminal;
        animator.SetTrigger(anpropDown);
        isWakingUp = true;
        print("M5 wake up");
        audioPlayer.Play("down");
    }

    public void WakeupFinish()
    {
        print("M5 wake up finish");
        isWakingUp = false;
        this.terminal.WakeupFinish();
        this.state = MonsterState.Chase;
        GameUI.Instance.SetActiveBossHp(true, this);
    }

    public override void SetDead(DamageArea area = null)    
    {
        base.SetDead(area);
        GameUI.Instance.UpdateBossHp();
        GameUI.Instance.SetActiveBossHp(false);
        leftCollider.SetActive(false);
        rightCollider.SetActive(false);
    }

    protected override void KillPlayer(Player player)
    {
        base.KillPlayer(player);
        GameUI.Instance.SetActiveBossHp(false);
        this.terminal.SetBound(false);
    }
}
