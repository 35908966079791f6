/// <summary>
/// Unserialized tuple of ItemType, ItemUniqueType and a count.
/// </summary>
public struct InventoryItemInfo {
    public ItemType itemType;
    public ItemUniqueType uniqueType;
    public int count;
}
