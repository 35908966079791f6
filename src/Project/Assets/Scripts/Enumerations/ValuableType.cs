/// <summary>
/// Four categories; an unset value defaults to ID_Card (zero).
/// </summary>
public enum ValuableType
{
    ID_Card,
    Files,
    Recording,
    Special
}
