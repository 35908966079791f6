/// <summary>
/// Idle is -1, so an unset field defaults to KilledByBodyShot (0).
/// </summary>
public enum CharacterState
{
    KilledByBodyShot = 0, 
    KilledByHeadShot = 1,
    Idle = -1,
    NpcDead = 2
}
