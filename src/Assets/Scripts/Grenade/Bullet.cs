/*
 * Ammunition item asset: bullet type plus clip and gun capacities.
 */
using UnityEngine;

[CreateAssetMenu]
public class BulletSO : ItemSO {
    public BulletType bulletType;
    // 一个弹夹内的弹药数量
    public int maxCountInClip;
    // 一把枪内弹药的数量
    public int maxCountInGun;
}
