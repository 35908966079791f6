/// <summary>
/// Declares M2 as a SimpleMonster subtype that adds nothing of its own.
/// </summary>
public class M2 : SimpleMonster
{
}
