/// <summary>
/// None is -1; M1 to T2 run 0-7 matching ExecuteType.
/// </summary>
public enum KillCardType
{
    None = -1,
    M1 = 0,
    M2,
    M3,
    M4,
    M5,
    M6,
    T1,
    T2
}
