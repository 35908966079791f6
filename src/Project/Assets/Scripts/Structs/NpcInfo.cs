/// <summary>
/// Serializable wrapper holding one CharacterState, defaulting to KilledByBodyShot.
/// </summary>
[System.Serializable]
public struct NpcInfo 
{
    public CharacterState state;
}
