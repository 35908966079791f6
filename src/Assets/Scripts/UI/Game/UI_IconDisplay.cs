/*
 * Shows the given item's icon sprite on its image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_IconDisplay : MonoBehaviour
{
    [SerializeField] private Image icon;

    public void Setup(ItemSO itemSO)
    {
        icon.sprite = itemSO.icon;
    }
}
