/// <summary>
/// Three levels in declared order; default is Seconary (zero).
/// </summary>
public enum WeaponLevel
{
    Seconary,
    Main,
    Special
}
