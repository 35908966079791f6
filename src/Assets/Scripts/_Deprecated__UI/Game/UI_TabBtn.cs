/*
 * A tab button that forwards pointer clicks to the inventory page it was bound to, passing itself
 * so the page knows which tab was clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_TabBtn : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler
{
    UI_InventoryPage uiInventory;

    /// <summary>
    /// Must run before any click: the page reference starts null until this sets it.
    /// </summary>
    public void Setup(UI_InventoryPage uiInventory)
    {
        this.uiInventory = uiInventory;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        uiInventory.OpenItemPage(this);
    }

    /// <summary>
    /// The down, enter and exit handlers are empty, so only clicks act.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
