/*
 * Inventory screen: tab buttons and valuable-type buttons choose which page is visible by matching
 * index, each picked-up valuable gets one icon on the page of its valuable type, and door cards
 * are placed icons that are only switched on. LoadSave rebuilds all of this from a save by
 * clearing it and replaying GetItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_InventoryPage : MonoBehaviour
{
    [SerializeField] private UI_TabBtn[] tabBtns;
    [SerializeField] private GameObject[] tabPages;

    // Indexed by ValuableType, each page holds the icons of its valuables
    [SerializeField] private UI_ValuablePageBtn[] valuablePageBtns;
    [SerializeField] private GameObject[] valuablePages;
    [SerializeField] private UI_IconDisplay iconPrefab;

    // Indexed by DoorType
    [SerializeField] private UI_IconDisplay[] doorCards;

    private Dictionary<ItemSO, UI_IconDisplay> valuableIcons = new Dictionary<ItemSO, UI_IconDisplay>();

    private void Awake()
    {
        foreach (var btn in tabBtns)
            btn.Setup(this);

        foreach (var btn in valuablePageBtns)
            btn.Setup(this);
    }

    public void GetItem(ItemSO itemSO)
    {
        if (IsDoorCard(itemSO.uniqueType))
        {
            // The card's offset from A_Card is its DoorType index: A_Card gives 0, the card after
            // it 1.
            DoorCardDisplay((DoorType)(itemSO.uniqueType - ItemUniqueType.A_Card));
            return;
        }

        // Keeps one icon per item, so picking up the same item again adds nothing.
        if (valuableIcons.ContainsKey(itemSO))
            return;

        // Items that are not valuables get no icon.
        var valuableSO = itemSO as ValuableSO;
        if (valuableSO == null)
            return;

        Transform holder = valuablePages[(int)valuableSO.valuableType].transform;
        UI_IconDisplay icon = Instantiate(iconPrefab, holder);
        icon.gameObject.SetActive(true);
        icon.Setup(itemSO);
        valuableIcons[itemSO] = icon;
    }

    public void LoadSave(PlayerSave save)
    {
        // Icons and cards are cleared first so the screen shows only what the save holds.
        foreach (var icon in valuableIcons.Values)
            Destroy(icon.gameObject);
        valuableIcons.Clear();

        foreach (var card in doorCards)
            card.gameObject.SetActive(false);

        foreach (var info in save.inventoryItemInfos)
        {
            if (info.itemType != ItemType.Valuables)
                continue;

            ItemSO itemSO = Saves.Instance.GetItemSO(info.uniqueType);
            // Door cards are shown even when their item is not flagged to show in the inventory.
            if (itemSO.showInInventory || IsDoorCard(itemSO.uniqueType))
                GetItem(itemSO);
        }
    }

    public void DoorCardDisplay(DoorType type)
    {
        doorCards[(int)type].gameObject.SetActive(true);
    }

    public void HandleInput(bool goMenu, bool eskip, bool next)
    {
        if (!goMenu)
            return;

        GameAudio.Instance.Play("closeInventory");
        GameUI.Instance.PopPage();
    }

    public void OpenItemPage(UI_TabBtn tabBtn)
    {
        // The same index picks the button and its page, so tabPages must be at least as long as
        // tabBtns.
        for (int i = 0; i < tabBtns.Length; i++)
            tabPages[i].SetActive(tabBtns[i] == tabBtn);
    }

    public void OpenValuableTypePage(UI_ValuablePageBtn pageBtn)
    {
        for (int i = 0; i < valuablePageBtns.Length; i++)
            valuablePages[i].SetActive(valuablePageBtns[i] == pageBtn);
    }

    private bool IsDoorCard(ItemUniqueType uniqueType)
    {
        return uniqueType >= ItemUniqueType.A_Card && uniqueType <= ItemUniqueType.O_Card;
    }
}
