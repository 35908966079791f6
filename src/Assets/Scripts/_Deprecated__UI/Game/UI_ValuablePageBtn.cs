/*
 * Once Setup binds it to an inventory page, a click asks that page to open its valuable-type view,
 * passing this button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UI_ValuablePageBtn : MonoBehaviour, IPointerClickHandler
{
    UI_InventoryPage uiInventory;

    public void Setup(UI_InventoryPage uiInventory)
    {
        this.uiInventory = uiInventory;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        uiInventory.OpenValuableTypePage(this);
    }
}
