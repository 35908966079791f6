/*
 * Accepts pointer drops on this slot and snaps the dragged object onto it.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour, IDropHandler
{
    public int index;
    public void OnDrop(PointerEventData eventData) {
        print("Dropped");
        // The dragged object takes the slot's world position, centring it on the slot.
        eventData.pointerDrag.transform.position = transform.position;
    }
}
