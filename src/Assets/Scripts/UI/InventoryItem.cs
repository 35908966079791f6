/*
 * Lets an inventory item be dragged with the mouse between slots through Unity's drag handler
 * interfaces. While dragging, it stops blocking raycasts, so on release a raycast under the
 * pointer finds the slot and any item beneath it. The item then snaps back, moves into an empty
 * slot or swaps places with the other item. Only positions and the recorded parent slot change.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class InventoryItem : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public ItemSO itemSO;
    public int count;

    private Canvas canvas;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private UI_InventoryPage inventory;
    private InventorySlot parentSlot;

    private Image image;

    /// <summary>
    /// Components are fetched each time the object is enabled.
    /// </summary>
    private void OnEnable() {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        image = GetComponent<Image>();
    }

    public void Setup(Canvas canvas, UI_InventoryPage inventory, InventorySlot slot, ItemSO itemSO, int count) {
        this.canvas = canvas;
        this.inventory = inventory;
        parentSlot = slot;

        this.itemSO = itemSO;
        this.count = count;

        UpdateUI();
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Raycast blocking is off during the drag so the drop raycast sees what lies under this
        // item; making it the last sibling draws it above its neighbours.
        canvasGroup.blocksRaycasts = false;
        rectTransform.position = eventData.position;
        transform.SetSiblingIndex(transform.parent.childCount - 1);
    }

    public void OnDrag(PointerEventData eventData) {
        // The delta is in screen pixels, and dividing by the canvas scale converts it to canvas
        // units: 10 px at scale 2 moves 5 units.
        rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
    }

    public void OnEndDrag(PointerEventData eventData) {
        canvasGroup.blocksRaycasts = true;

        SlotInfo info = FindSlotInfo(eventData);
        print(info.slot);
        print(info.item);

        // Dropped outside any slot, the item stays where it was released.
        if (info.slot == null)
            return;

        if (info.slot == parentSlot) {
            transform.position = info.slot.transform.position;
            return;
        }

        if (info.item == null) {
            transform.position = info.slot.transform.position;
            parentSlot = info.slot;
            return;
        }

        // For an occupied slot, the other item takes this item's old slot and position, and this
        // item takes the target slot.
        InventorySlot thisSlot = parentSlot;
        info.item.transform.position = thisSlot.transform.position;
        info.item.parentSlot = thisSlot;

        parentSlot = info.slot;
        transform.position = info.slot.transform.position;
    }

    /// <summary>
    /// Every hit except this item is checked, and a later hit overwrites an earlier one of the same
    /// kind.
    /// </summary>
    private SlotInfo FindSlotInfo(PointerEventData eventData) {
        SlotInfo outInfo = new SlotInfo();
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);

        foreach (var result in results) {
            if (result.gameObject == gameObject)
                continue;

            if (result.gameObject.TryGetComponent(out InventorySlot newSlot)) {
                outInfo.slot = newSlot;
            } else if (result.gameObject.TryGetComponent(out InventoryItem newItem)) {
                outInfo.item = newItem;
            }
        }

        return outInfo;
    }

    public void UpdateUI() {
         
    }

    private struct SlotInfo {
        public InventorySlot slot;
        public InventoryItem item;
    } 
}
