/*
 * Shows a pickup page with an icon and text that stays uncloseable for Values.interactiveDelayTime
 * after Setup. Update enables the clickable icon once that time passes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_PickupPage : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] Image icon;
    [SerializeField] UI_ClickableIcon clickableIcon;

    /// <summary>
    /// -1 marks that no close delay is pending.
    /// </summary>
    float nextCloseableTime = -1;

    public void Setup(Sprite sprite, string text)
    {
        icon.sprite = sprite;
        this.text.SetText(text);

        nextCloseableTime = Time.time + Values.interactiveDelayTime;
        clickableIcon.SetEnable(false, true);
    }

    private void Update()
    {
        // Skipping when -1 makes the icon enable only once per Setup.
        if (nextCloseableTime == -1)
            return;

        if (nextCloseableTime <= Time.time)
        {
            nextCloseableTime = -1;
            clickableIcon.SetEnable(true, false);
        }
    }

    /// <summary>
    /// Also true while the value is -1, since Time.time is never negative.
    /// </summary>
    public bool CanClose()
    {
        return nextCloseableTime < Time.time;
    }
}
