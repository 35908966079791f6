/*
 * Fades a canvas group toward full or zero opacity, moving its alpha by at most deltaTime /
 * Values.clickIconFadeTime each frame, or sets it at once when asked.
 */
using UnityEngine;

public class UI_ClickableIcon : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;

    private float targetAlpha;

    public void SetEnable(bool enable, bool immediately)
    {
        targetAlpha = enable ? 1 : 0;

        if (immediately)
            canvasGroup.alpha = targetAlpha;
    }

    private void Update()
    {
        canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, Time.deltaTime / Values.clickIconFadeTime);
    }
}
