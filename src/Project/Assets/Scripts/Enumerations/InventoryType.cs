/// <summary>
/// Declares ItemType, five categories; the default value is Gun (zero).
/// </summary>
public enum ItemType
{
    Gun,
    Bullet,
    Medicine,
    Valuables,
    MapUse
}
