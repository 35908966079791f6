/// <summary>
/// Declares M3 as a SimpleMonster subtype that adds nothing of its own.
/// </summary>
public class M3 : SimpleMonster
{
}
