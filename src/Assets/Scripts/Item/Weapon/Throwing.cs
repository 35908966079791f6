/*
 * Throwable item asset carrying a damage value and a radius.
 */
using UnityEngine;

[CreateAssetMenu]
public class ThrowingSO : ItemSO {
    [Space(10)]
    public float damage;
    public float radius;
}
