/*
 * Runs the game from text commands and reports its state as text. Start sets the data path and
 * loads the Engine scene after resetting Host. Run parses one command, changes keys, mouse, clicks
 * or UI controls, then advances Host by steps or a wait. Describe summarizes the scene, page,
 * player, visible texts, clickable objects and playing loops. It reads Engine.Instance and
 * GameUI.Instance, so those must exist first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: loads the Engine scene, turns the player's keyboard and mouse lines into input and
/// frames, and tells as text what the screen shows and which loops (music, rain) are heard.
/// </summary>
public static class Session
{
    public static void Start(string dataPath)
    {
        Host.Reset();
        // Does nothing if the folder already exists, so Start can reuse a path.
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Scenes.Register();
        SceneManager.LoadScene((int)SingleSceneIndex.Engine);
        Host.Step();
    }

    /// <summary>press KEY, hold KEY N, down KEY, up KEY, mouse X Y, click NAME, set NAME VALUE or wait S.</summary>
    public static void Run(string line)
    {
        // RemoveEmptyEntries lets words be separated by several spaces; a blank line leaves words
        // empty and words[0] throws.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "press":
                // A press is a one-frame hold: one step with the key down, then one step after
                // release.
                Hold(Enum.Parse<KeyCode>(words[1]), 1);
                break;
            case "hold":
                // "hold Space 3" gives three steps held plus one released; with 0 the key is set
                // and cleared around a single step.
                Hold(Enum.Parse<KeyCode>(words[1]), int.Parse(words[2]));
                break;
            case "down":
            case "up":
                Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[0] == "down");
                Host.Step();
                break;
            case "mouse":
                var point = new Vector3(Number(words[1]), Number(words[2]));
                // Coordinates are world units turned into screen pixels by the main camera; with
                // no camera they are used as pixels unchanged.
                Input.mousePosition = Camera.main != null ? Camera.main.WorldToScreenPoint(point) : point;
                Host.Step();
                break;
            case "click":
                // Find sees active objects only and matches by name, so an inactive or misspelt
                // target throws here.
                var target = GameObject.Find(words[1]) ?? throw new ArgumentException("nothing on screen named " + words[1]);
                // Every click handler on the object itself gets the event, at the current mouse
                // position.
                foreach (var handler in target.GetComponents<IPointerClickHandler>())
                    handler.OnPointerClick(new PointerEventData(EventSystem.current) { position = Input.mousePosition });
                Host.Step();
                break;
            case "set":
                var control = GameObject.Find(words[1]) ?? throw new ArgumentException("nothing on screen named " + words[1]);
                // Slider is tried first, then Toggle, then dropdown; with none of these
                // GetComponent gives null and the assignment throws.
                if (control.TryGetComponent(out Slider slider)) slider.value = Number(words[2]);
                else if (control.TryGetComponent(out Toggle toggle)) toggle.isOn = words[2] == "1" || words[2] == "true";
                else control.GetComponent<TMP_Dropdown>().value = int.Parse(words[2]);
                Host.Step();
                break;
            case "wait":
                Host.Wait(Number(words[1]));
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>
    /// Invariant culture keeps "0.5" meaning one half whatever the system locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static void Hold(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        for (int i = 0; i < frames; i++) Host.Step();
        Input.SetKey(key, false);
        Host.Step();
    }

    public static string Describe()
    {
        string line = $"scene {Engine.Instance.currentSceneIndex} | page {GameUI.Instance.uiState}";
        if (Engine.player != null)
            line += $" | player {Engine.player.transform.position}";
        var texts = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != "" && Visible(t.transform)).Select(t => $"\"{t.text}\"");
        var buttons = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is IPointerClickHandler && Visible(b.transform)).Select(b => b.name).Distinct();
        // Only playing, looped sources are listed; volume prints up to two decimals, so 0.333
        // shows as 0.33.
        var loops = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.loop).Select(a => $"{a.clip?.name} {a.volume:0.##}");
        return line + "\n  texts: " + string.Join(" ", texts) + "\n  buttons: " + string.Join(" ", buttons) + "\n  loops: " + string.Join(", ", loops);
    }

    private static bool Visible(Transform transform)
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            // Any ancestor CanvasGroup with alpha below 0.01 hides the element, even if it is
            // active.
            if (group != null && group.alpha < 0.01f) return false;
        }
        return true;
    }
}
