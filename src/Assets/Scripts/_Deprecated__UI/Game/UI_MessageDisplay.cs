/*
 * Shows a text toast. It slides down from yOffset above its resting spot while fading in over 0.3
 * s with cubic ease-out, holds for 2 s, then fades out and slides back up over 0.2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;

public class UI_MessageDisplay : MonoBehaviour
{
    [SerializeField] RectTransform rectTransform;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] float yOffset;

    Vector2 startPos, endPos;

    private void OnEnable()
    {
        // Positions are captured on enable, so the rect must be at its resting spot whenever the
        // object is enabled.
        startPos = rectTransform.anchoredPosition + yOffset * Vector2.up;
        endPos = rectTransform.anchoredPosition;

        canvasGroup.alpha = 0;
    }

    public void StartDisplay(string text)
    {
        messageText.text = text;

        // A new message cancels any display in progress and restarts from hidden.
        StopAllCoroutines();

        canvasGroup.alpha = 0;
        rectTransform.anchoredPosition = startPos;

        StartCoroutine(Display());
    }

    private IEnumerator Display()
    {
        var t = 0f;

        var showTime = 0.3f;
        var eased = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / showTime;
            t = Mathf.Clamp01(t);

            eased = Easing.CubicEasingOut(t);
            canvasGroup.alpha = eased;
            rectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, eased);

            yield return null;
        }

        var endShowTime = 2f;
        yield return new WaitForSeconds(endShowTime);

        var hideTime = 0.2f;
        t = 0f;
        eased = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / hideTime;
            t = Mathf.Clamp01(t);

            eased = Easing.CubicEasingOut(t);
            canvasGroup.alpha = 1f - eased;
            // The same ease-out curve runs in reverse order here, so the fade-out starts fast and
            // slows at the end.
            rectTransform.anchoredPosition = Vector2.Lerp(endPos, startPos, eased);

            yield return null;
        }
    }
}
