/*
 * Base asset holding the data shared by the specific item kinds that derive from it.
 */
using UnityEngine;

public class ItemSO : ScriptableObject {
    public bool          mutiLanguage;
    public string        itemNameKey;
    public ItemUniqueType uniqueType;
    public Sprite icon;
    public ItemType      type;
    public bool          showInInventory;
    [TextArea]
    public string description;
}
