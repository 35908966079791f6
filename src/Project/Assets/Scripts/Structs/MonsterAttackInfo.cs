using UnityEngine;

[System.Serializable]
public struct MonsterAttackInfo
{
    public Collider2D collider; // Collider to attack player
    public float damage;
    public float attackRadius; // Radius to attack player
    public float attackCd;
    public bool stopWhenAttack;
}
