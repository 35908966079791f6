/// <summary>
/// Four languages numbered from English at 0 in declared order.
/// </summary>
public enum Language 
{
    English = 0,
    SimplifiedChinese,
    Japanese,
    TraditionalChinese
}
