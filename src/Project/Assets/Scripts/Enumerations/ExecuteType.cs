/// <summary>
/// Eight members, ordered like KillCardType's M1 through T2 values 0-7.
/// </summary>
public enum ExecuteType
{
    M1,
    M2,
    M3,
    M4,
    M5,
    M6,
    T1,
    T2
}
