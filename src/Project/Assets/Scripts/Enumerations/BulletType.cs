/// <summary>
/// Five ammunition kinds, listed in the same order as GunType.
/// </summary>
public enum BulletType
{
    ForPistol,
    ForRRifle,
    ForSSRifle,
    ForMg,
    ForMp
}
