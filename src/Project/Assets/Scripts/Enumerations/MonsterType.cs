/// <summary>
/// Six members M1-M6, sharing names and order with ExecuteType's first six.
/// </summary>
public enum MonsterType
{
    M1,
    M2,
    M3,
    M4,
    M5,
    M6
}
