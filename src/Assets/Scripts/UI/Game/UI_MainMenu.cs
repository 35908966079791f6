/*
 * Drives the main menu. Awake wires five buttons that share the same guards and a click sound.
 * Three of them push GameUI pages and two open external pages. Start runs an intro that keeps the
 * UI disabled and, when Values.showLogo is set, fades the logo and the warning in and out. It then
 * starts the menu music, re-enables the UI and fades away the black background. The nested
 * coroutines share one progress counter, so each must finish and reset it before the next begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenu : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField] Button startBtn;
    [SerializeField] Button optionBtn;
    [SerializeField] Button exitBtn;
    [SerializeField] Button cienBtn;
    [SerializeField] Button twitterBtn;

    [Space(10f)]
    [SerializeField] CanvasGroup logo;
    [SerializeField] CanvasGroup warning;
    [SerializeField] CanvasGroup maskBG;
    [SerializeField] CanvasGroup blackBG;

    private void Awake()
    {
        // Clicks are ignored during a scene switch, while another menu is in use, or while the
        // intro holds disableUI.
        startBtn.onClick.AddListener(() =>
        {
            if (Engine.Instance.isSceneSwitching)
                return;

            if (GameUI.Instance.usingMenu)
                return;

            if (GameUI.Instance.disableUI)
                return;

            GameAudio.Instance.Play("button");

            GameUI.Instance.PushPage(GameUI.Pages.GameSaveSlot);
        });

        optionBtn.onClick.AddListener(() =>
        {
            if (Engine.Instance.isSceneSwitching)
                return;

            if (GameUI.Instance.usingMenu)
                return;

            if (GameUI.Instance.disableUI)
                return;

            GameAudio.Instance.Play("button");

            GameUI.Instance.PushPage(GameUI.Pages.Option);
        });

        exitBtn.onClick.AddListener(() =>
        {
            if (Engine.Instance.isSceneSwitching)
                return;

            if (GameUI.Instance.usingMenu)
                return;

            if (GameUI.Instance.disableUI)
                return;

            GameAudio.Instance.Play("button");

            GameUI.Instance.PushPage(GameUI.Pages.ExitAsk);
        });

        cienBtn.onClick.AddListener(() =>
        {
            if (Engine.Instance.isSceneSwitching)
                return;

            if (GameUI.Instance.usingMenu)
                return;

            if (GameUI.Instance.disableUI)
                return;

            GameAudio.Instance.Play("button");

            Application.OpenURL("https://ci-en.dlsite.com/creator/00000");
        });

        twitterBtn.onClick.AddListener(() =>
        {
            if (Engine.Instance.isSceneSwitching)
                return;

            if (GameUI.Instance.usingMenu)
                return;

            if (GameUI.Instance.disableUI)
                return;

            GameAudio.Instance.Play("button");

            Application.OpenURL("https://twitter.com/example_studio");
        });

        // Activated in Awake so the screen is covered before the intro coroutine's first frame.
        blackBG.gameObject.SetActive(true);
    }

    private void Start()
    {
        StartCoroutine(ShowLogo());
    }

    private IEnumerator ShowLogo()
    {
        var progress = 0f;
        var fadeInTime = 1.2f;
        var fadeOutTime = 1f;
        var showTime = 0.75f;

        var skip = false;

        // Blocks every button handler until the intro ends.
        GameUI.Instance.disableUI = true;

        // Fades alpha across fadeTime; at 60 fps a 1.2 s fade adds about 0.014 per frame. Hiding
        // deactivates the object at the end.
        IEnumerator SubSwitch(CanvasGroup icon, bool show, float fadeTime, bool canSkip = true)
        {
            // Waits one frame before fading.
            yield return null;

            if (show)
            {
                icon.gameObject.SetActive(true);
            }

            icon.alpha = 0;
            // progress is shared with SubWait, so it is reset to 0 after the loop for the next
            // step.
            while (progress < 1f)
            {
                progress += Time.deltaTime / fadeTime;
                progress = Mathf.Clamp01(progress);

                icon.alpha = show ? progress : 1f - progress;

                yield return null;
            }

            progress = 0f;

            if (!show)
            {
                icon.gameObject.SetActive(false);
            }
        }

        // Holds for time seconds using the shared progress counter; a pending skip flag is
        // consumed and ends the wait at once.
        IEnumerator SubWait(float time, bool canSkip = true)
        {
            yield return null;

            if (skip)
            {
                skip = false;
                yield break;
            }

            while (progress < 1f)
            {
                progress += Time.deltaTime / time;
                progress = Mathf.Clamp01(progress);
                yield return null;
            }

            progress = 0f;
        }

        yield return null;

        // The warning starts hidden so it appears only through its own fade.
        blackBG.gameObject.SetActive(true);
        warning.gameObject.SetActive(false);

        if (Values.showLogo)
        {
            // Each step is awaited in turn, which keeps the shared progress counter from being
            // driven by two loops at once.
            yield return StartCoroutine(SubSwitch(logo, true, fadeInTime));
            yield return StartCoroutine(SubWait(showTime));
            yield return StartCoroutine(SubSwitch(logo, false, fadeOutTime));
            yield return StartCoroutine(SubSwitch(warning, true, fadeInTime));
            yield return StartCoroutine(SubWait(showTime));
            yield return StartCoroutine(SubSwitch(warning, false, fadeOutTime));
        }

        GameAudio.Instance.Play("mainMenuBGM");
        // The UI is re-enabled before the black fade, so buttons respond while it clears.
        GameUI.Instance.disableUI = false;

        yield return StartCoroutine(SubSwitch(blackBG, false, fadeOutTime));
    }
}
