/// <summary>
/// Two hit regions; an uninitialized field defaults to Body (zero).
/// </summary>
public enum BodyParts
{
    Body,
    Head
}
