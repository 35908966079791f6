/*
 * A monster that executes the player on contact. When the player enters its trigger, it fires the
 * execute animation and sound and passes its kill card sprite to the player. Damage lowers hp and
 * plays the injured animation, until zero hp marks it dead by body shot.
 */
using UnityEngine;

public class M4 : MonsterBase
{
    [SerializeField] private BoxCollider2D checkCollider;

    protected override void Awake()
    {
        base.Awake();
        hp = monsterSetting.maxHp;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") == false) { return; }
        animator.SetTrigger(anpropExecute);
        audioPlayer.Play("execute");
        Engine.player.EnterExecute(killCardSprite);
    }

    public override void TakeDamage(DamageArea area, float damage, AttackType attackType, GunSO gun = null)
    {
        if (isDead || freeze) { return; }
        // Clamping at 0 lets the equality check catch overkill: 30 hp taking 45 becomes 0 and
        // dies.
        hp = Mathf.Max(hp - damage, 0);
        if (hp == 0)
        {
            SetDead(area); return;
        }
        animator.SetTrigger(anpropInjured);
    }

    public override void SetDead(DamageArea area = null)
    {
        isDead = true;
        characterState = CharacterState.KilledByBodyShot;
        // Disabling the check collider stops later trigger entries from executing the player.
        this.checkCollider.enabled = false;
        animator.SetTrigger("Dead0");
        this.audioPlayer.Play("dead0");
    }
}
