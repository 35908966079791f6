/*
 * Handles a one-time collectible. Interacting hands valuableSO to the player, marks it used, shows
 * the item page and saves at once. The used flag is kept per guid in the map save's
 * itemCollectDictionary.
 */
using UnityEngine;

public class ValuableWorldItem : WorldTrigger, IDataSaver
{
    [SerializeField] BoxCollider2D boxCollider;
    [SerializeField] GUID guid;

    public ValuableSO valuableSO;
    private bool used;

    private void OnEnable()
    {
        Saves.AddSaver(this);
    }

    private void OnDisable()
    {
        Saves.RemoveSaver(this);
    }

    protected override bool ShowInteractiveIcon()
    {
        // The prompt shows only while the player is in range, no trigger is running and the item
        // is still uncollected.
        return playerStay && !usingTrigger && !used;
    }

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        if (used)
            return;

        player.Pickup(valuableSO);

        used = true;

        GameUI.Instance.StartItemDisplayPage(null, valuableSO);
        // Saving the inventory and this object together keeps the pickup and the item's used flag
        // in step.
        Saves.Instance.Save(Saves.SaveFlag.INVENTORY | Saves.SaveFlag.SINGLE_MAP_OBJ, this, mapIndex: MapIndex.None);
    }

    public void Load(GameSave gameData, MapSave mapData = null)
    {
        // A missing key leaves used as it is, false for a fresh item.
        if (!mapData.itemCollectDictionary.ContainsKey(guid.id))
            return;

        used = mapData.itemCollectDictionary[guid.id];
    }

    public void Save(ref GameSave gameData, MapSave mapSave = null)
    {
        mapSave.itemCollectDictionary[guid.id] = used;
    }
}
