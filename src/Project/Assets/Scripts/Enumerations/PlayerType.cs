/// <summary>
/// Two kinds; an unset value defaults to Combat (zero).
/// </summary>
public enum PlayerType
{
    Combat,
    Home
}
