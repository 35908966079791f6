/*
 * Gun item asset holding firing, reloading, damage and ammunition settings, including which bullet
 * asset it uses.
 */
using UnityEngine;

[CreateAssetMenu]
public class GunSO : ItemSO {
    [Space(20)]
    public WeaponLevel weaponLevel;
    public GunType gunType;
    public BulletSO bulletSO;

    public bool canReload;
    public bool canRepeat;

    public float shootCD;

    public float damage;
    [Range(0, 1)]
    public float slowDownProbability;

    public float reloadTime;
}
