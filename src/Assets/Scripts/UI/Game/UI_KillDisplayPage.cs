/*
 * Death screen: Setup resets it, and once SetDisplayCardState runs (at once for a fall or with
 * execute animations off, otherwise on a skip input), each UpdateVisual call fades the kill card
 * in; at full opacity the restart prompt appears and restarting is allowed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_KillDisplayPage : MonoBehaviour
{
    [SerializeField] private Image killCard;
    [SerializeField] private CanvasGroup killCardGroup;
    [SerializeField] private CanvasGroup restartText;

    private bool showCard;
    private float progress;

    public void Setup(KillDisplayInfo info)
    {
        Clear();
        killCard.sprite = info.killCard;

        if (info.damageType == DamageType.Fall || Engine.Instance.disableExecuteAnimation)
            SetDisplayCardState();
    }

    public void SetDisplayCardState()
    {
        // Repeated calls, such as several skips, do not restart the fade.
        if (showCard)
            return;

        showCard = true;
        progress = 0;
        killCardGroup.alpha = 0;
        killCardGroup.gameObject.SetActive(true);
    }

    public void UpdateVisual()
    {
        if (!showCard || progress >= 1)
            return;

        // Progress reaches 1 after Values.killCardFadeInTime seconds of UpdateVisual calls; the
        // early return above keeps ShowRestart to a single call.
        progress += Time.deltaTime / Values.killCardFadeInTime;
        progress = Mathf.Clamp01(progress);
        killCardGroup.alpha = progress;

        if (progress >= 1)
            ShowRestart();
    }

    public void HandleInput(bool skip, bool restart)
    {
        if (skip)
            SetDisplayCardState();
    }

    public void Clear()
    {
        showCard = false;
        progress = 0;

        killCardGroup.alpha = 0;
        killCardGroup.gameObject.SetActive(false);
        restartText.alpha = 0;
        restartText.gameObject.SetActive(false);
    }

    private void ShowRestart()
    {
        GameUI.Instance.canRestartGame = true;
        restartText.gameObject.SetActive(true);
        restartText.alpha = 1;
    }
}
