/** An interface that should be implemented by game objects that can take damage in the game.
 * With this interface, the object will have a method to take damage.*/
public interface IDamageable
{
    void TakeDamage(DamageType type, float damage, AttackType attackType, GunSO gun = null);
}
