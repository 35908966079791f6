/// <summary>
/// Four attack kinds; None is the zero and therefore default value.
/// </summary>
public enum AttackType
{
    None,
    Gun,
    Knife,
    Monster
}
