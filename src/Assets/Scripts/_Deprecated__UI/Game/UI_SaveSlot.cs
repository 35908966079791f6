/*
 * Drives one save-slot entry. Setup stores the slot's audio, ui, index and save, and wires the
 * clear, yes and no buttons, which switch between a clear view and a confirm view. Yes deletes the
 * save and refreshes the slot. Clicking the slot hands gameSave to ui.SelectSlot by reference,
 * then refreshes the label. UpdateSlotInfo shows the save's slot index, or localized empty text,
 * and shows the clear button only when a save exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using TMPro;

public class UI_SaveSlot : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] LocalizeStringEvent stringEvent;
    [SerializeField] TextMeshProUGUI text;

    [SerializeField] Button clearBtn;
    [SerializeField] Button yesBtn;
    [SerializeField] Button noBtn;

    private SlotIndex slotIndex;

    [SerializeField] private GameUI ui;
    [SerializeField] private GameAudio audio;

    public GameSave gameSave;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameUI.Instance.disableUI)
            return;

        if (GameUI.Instance.isFading)
            return;

        // Passed by ref, so SelectSlot can replace this slot's save before the label is refreshed.
        ui.SelectSlot(slotIndex, ref gameSave);

        stringEvent.SetTable("UI Text");
        // The entry key ends with the slot's integer value.
        stringEvent.SetEntry($"UI_SAVE_SLOT_{(int)slotIndex}");

        UpdateSlotInfo();

        audio.Play("button");
    }

    private void AskPage()
    {
        clearBtn.gameObject.SetActive(false);
        yesBtn.gameObject.SetActive(true);
        noBtn.gameObject.SetActive(true);
    }

    private void ClearPage()
    {
        clearBtn.gameObject.SetActive(true);
        yesBtn.gameObject.SetActive(false);
        noBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each call adds another listener to each button, so a slot should be set up once.
    /// </summary>
    public void Setup(GameAudio audio, GameUI ui, SlotIndex slotIndex, GameSave save = null)
    {
        this.audio = audio;
        this.ui = ui;
        this.slotIndex = slotIndex;
        this.gameSave = save;

        clearBtn.onClick.AddListener(() =>
        {
            if (GameUI.Instance.disableUI)
                return;

            if (GameUI.Instance.isFading)
                return;

            audio.Play("button");
            AskPage();
        });

        yesBtn.onClick.AddListener(() =>
        {
            if (GameUI.Instance.disableUI)
                return;

            if (GameUI.Instance.isFading)
                return;

            audio.Play("button");
            // Passed by ref, so the deletion can change gameSave before UpdateSlotInfo reads it.
            Saves.Instance.DeleteGameSave(ref gameSave);
            ClearPage();
            UpdateSlotInfo();
        });

        noBtn.onClick.AddListener(() =>
        {
            if (GameUI.Instance.disableUI)
                return;

            if (GameUI.Instance.isFading)
                return;

            audio.Play("button");
            ClearPage();
        });

        // Empty slots skip the localized slot label and rely on UpdateSlotInfo's empty text.
        if (gameSave != null)
        {
            stringEvent.SetTable("UI Text");
            stringEvent.SetEntry($"UI_SAVE_SLOT_{(int)slotIndex}");
        }

        UpdateSlotInfo();
    }

    public void UpdateSlotInfo()
    {
        if (gameSave != null)
        {
            print($"配置当前的slot");
            text.SetText($"{gameSave.config.slotIndex}");
            clearBtn.gameObject.SetActive(true);
        }
        else
        {
            // The empty-slot text is fetched synchronously from the "UI Text" table.
            text.SetText(LocalizationSettings.StringDatabase.GetTable("UI Text").GetEntry("UI_SAVE_EMPTY_SLOT").GetLocalizedString());
            clearBtn.gameObject.SetActive(false);
        }
    }
}
