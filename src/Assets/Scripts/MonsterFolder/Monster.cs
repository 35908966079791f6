/*
 * Monster tuning asset for damage, health, senses and movement.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public class MonsterSettingSO : ScriptableObject {
    public float damage;

    [Space(10)]
    public float maxHp;

    [Space(10)]
    public float viewDst;

    public float hearDst;

    [Space(10)]
    public float moveSpeed;

    [Range(.1f, .5f)]
    public float accTime;
    
    /// <summary>
    /// Acceleration that reaches moveSpeed in accTime seconds; for example, speed 5 over 0.25 s
    /// gives 20.
    /// </summary>
    public float GetAcc() {
        return moveSpeed / accTime;
    }
}
