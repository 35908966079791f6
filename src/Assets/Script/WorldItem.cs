/*
 * Acts as a world pickup that gives its item info to the interacting player, then disables its
 * collider and hides its renderer. It records whether it was collected in the map's save under its
 * GUID, so a map load can hide items already taken. It is registered with the save system only
 * while enabled.
 */
using UnityEngine;

public class WorldItem : WorldTrigger,IDataSaver
{
    public Renderer visualRnder;
    
    [SerializeField]
    private BoxCollider2D boxCollider;

    [SerializeField]
    private GUID guid;

    private bool used;
    public ItemInfo itemInfo;
    
    private void OnEnable()
    {
        Saves.AddSaver(this);
    }

    private void OnDisable()
    {
        Saves.RemoveSaver(this);
    }

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        player.Pickup(itemInfo);

        used = true;
        Hide();
        // The save is requested right after Hide, so the collected flag and the inventory change
        // are saved together.
        Saves.Instance.Save(Saves.SaveFlag.INVENTORY|Saves.SaveFlag.SINGLE_MAP_OBJ, this);
    }

    void Show()
    {
        boxCollider.enabled = true;
        if (visualRnder != null)
        {
            visualRnder.gameObject.SetActive(true);
        }
    }

    void Hide()
    {
        boxCollider.enabled = false;
        if (visualRnder != null)
        {
            visualRnder.gameObject.SetActive(false);    
        }
    }

    public void Save(ref GameSave gameData, MapSave mapData = null)
    {
        mapData.itemCollectDictionary[guid.id] = used;
    }

    public void Load(GameSave gameData, MapSave mapData = null)
    {
        // An item with no recorded entry keeps its current, visible state.
        if (!mapData.itemCollectDictionary.ContainsKey(guid.id))
        {
            return;
        }
        used = mapData.itemCollectDictionary[guid.id];
        
        // A false entry does not call Show, so the item is left as it already is.
        if (used)
        {
            Hide();
        }
    }
}
