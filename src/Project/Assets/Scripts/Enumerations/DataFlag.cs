/// <summary>
/// Three save categories, with None as zero and default value.
/// </summary>
public enum DataFlag
{
    None,
    PlayerSave,
    MapSave
}
