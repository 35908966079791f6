/// <summary>
/// Serializable pairing of an ItemSO reference with a quantity.
/// </summary>
[System.Serializable]
public struct ItemInfo
{
    public ItemSO itemSO;
    public int count;
}
