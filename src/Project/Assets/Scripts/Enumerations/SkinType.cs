/// <summary>
/// Two skin variants; the default value is Normal (zero).
/// </summary>
public enum SkinType
{
    Normal, R18
}
