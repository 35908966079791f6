/*
 * Holds inspector-assigned references to a dialog object, avatar image and text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_NpcDialog : MonoBehaviour
{
    [SerializeField] GameObject dialog;
    [SerializeField] Image npcAvatarSlot;
    [SerializeField] TextMeshProUGUI npcText;
}
