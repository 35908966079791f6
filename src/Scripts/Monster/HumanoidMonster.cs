/// <summary>
/// Declares a MonsterBase subtype that adds no members of its own.
/// </summary>
public class HumanoidMonster : MonsterBase
{
}
