/*
 * One hit zone of a monster: damage landing here is scaled by the zone's damagePercent and passed
 * to the owning monster along with this area.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class DamageArea : MonoBehaviour, IDamageable
{
    [SerializeField] private BoxCollider2D boxCollider;
    public MonsterBase monster;
    public BodyAreaDamageInfo damageInfo;

    public void Setup(MonsterBase monster)
    {
        this.monster = monster;
    }

    public void TakeDamage(DamageType type, float damage, AttackType attackType, GunSO gun = null)
    {
        // Example: 40 damage with damagePercent 1.5 reaches the monster as 60. The monster must be
        // set by Setup or in the inspector.
        this.monster.TakeDamage(this, damage * damageInfo.damagePercent, attackType, gun);
    }
}
