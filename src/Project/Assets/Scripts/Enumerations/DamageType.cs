/// <summary>
/// Two damage causes; a default value is BeAttacked (zero).
/// </summary>
public enum DamageType
{
    BeAttacked,
    Fall
}
