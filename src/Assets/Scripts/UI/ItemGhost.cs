/*
 * Component holding a canvas group, with an UpdateAs hook for inventory items.
 */
using UnityEngine.UI;
using UnityEngine;

public class ItemGhost : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    public void UpdateAs(InventoryItem item) {

    }
}
