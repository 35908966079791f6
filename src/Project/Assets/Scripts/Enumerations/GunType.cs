/// <summary>
/// Five weapon kinds, ordered to match BulletType's members one-to-one.
/// </summary>
public enum GunType
{
    Pistol,
    RRifle,
    SSRifle,
    Mg,
    Mp
}
