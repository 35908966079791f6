/// <summary>
/// An interface that contains the kill card type
/// </summary>
public interface IKillCardHolder
{
    public KillCardType killCardType { get; set; }
}
