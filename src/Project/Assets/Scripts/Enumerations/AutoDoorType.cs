/// <summary>
/// Five door kinds, with None as zero and default value.
/// </summary>
public enum AutoDoorType
{
    None,
    A,
    B,
    AB,
    O
}
