/*
 * Keeps the game's scene state and moves between scene sets. ChangeScene starts a coroutine that
 * saves the map being left and stops the old music. It then unloads scenes the target does not
 * share, loads the missing ones additively, starts the new music and runs the callback. Last, it
 * sets the player type and loads the target map's save. The Engine scene is never listed in a set,
 * so it stays loaded, and ChangeScene returns at once while isSceneSwitching stays true until the
 * coroutine ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and switches its scenes; the Engine scene stays loaded
/// </summary>
public class Engine : MonoBehaviour
{
    public static Engine Instance { get; private set; }
    public static Player player;
    public static GameCamera gameCamera;
    public static ExecuteRoom executeRoom;
    public static Language language;

    [SerializeField] private Saves saves;
    [SerializeField] private GameUI ui;
    [SerializeField] private GameAudio audio;
    [SerializeField] private DialogSO introDialog;

    public SceneIndex currentSceneIndex = SceneIndex.None;
    public bool isSceneSwitching;
    public bool newGameFlag;
    public bool disableExecuteAnimation;

    // Frame rates in the order of TargetFrameRate, Off is -1
    private static readonly int[] frameRates = { -1, 30, 60, 120, 144, 240 };

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        ChangeScene(SceneIndex.MainMenu, SceneIndex.None);
    }

    public void LoadSetting(GameSetting gameSetting)
    {
        language = gameSetting.language;
        disableExecuteAnimation = gameSetting.disableExecuteAnimation;
        // The enum's int indexes frameRates, so a value of 2 gives 60; an int outside 0 to 5
        // throws IndexOutOfRangeException.
        Application.targetFrameRate = frameRates[(int)gameSetting.targetFrameRate];
    }

    public void NewGame(bool introFinished)
    {
        // The first call shows the intro and marks a new game as pending; calling again with true
        // clears the flag and goes to Values.beginScene.
        if (!introFinished)
        {
            newGameFlag = true;
            ui.StartEventDisplay(introDialog);
            return;
        }

        newGameFlag = false;
        ChangeScene(Values.beginScene, SceneIndex.MainMenu);
    }

    public void StartPrevGame(GameSave save)
    {
        // Only Home returns home; any other leave map, None included, starts in OriginalLab.
        SceneIndex to = save.config.leaveMapIndex == MapIndex.Home ? SceneIndex.Home : SceneIndex.OriginalLab;
        ChangeScene(to, SceneIndex.MainMenu);
    }

    public string GetLocalizationText(ItemSO itemSO)
    {
        if (!itemSO.mutiLanguage)
            return itemSO.itemNameKey;

        return LocalizationSettings.StringDatabase.GetTable("UI Text").GetEntry(itemSO.itemNameKey).GetLocalizedString();
    }

    /// <summary>
    /// (None, None) reloads the current scene
    /// </summary>
    public void ChangeScene(SceneIndex to, SceneIndex from, bool blackOut = false, System.Action loadingCallback = null)
    {
        // On a reload, to equals from, so keepScenes is empty and every scene of the set is
        // unloaded and then loaded again.
        if (to == SceneIndex.None && from == SceneIndex.None)
        {
            to = from = currentSceneIndex;
        }

        StartCoroutine(DoChangeScene(to, from, loadingCallback));
    }

    private IEnumerator DoChangeScene(SceneIndex to, SceneIndex from, System.Action loadingCallback)
    {
        isSceneSwitching = true;

        MapIndex toMap = to.GetMapIndex();
        MapIndex fromMap = from.GetMapIndex();
        // Saves only between two different maps, such as Home to OriginalLab; MainMenu to Home
        // saves nothing.
        if (fromMap != MapIndex.None && toMap != MapIndex.None && fromMap != toMap)
        {
            saves.Save(Saves.SaveFlag.PLAYER_STATE | Saves.SaveFlag.INVENTORY | Saves.SaveFlag.MAP | Saves.SaveFlag.LEAVE_MAP,
                null, fromMap, leaveMapIndex: toMap);
        }

        audio.SceneBGM(from, false);

        // Going from OriginalLab to Home keeps GamePlay and unloads OriginalLab0 and OriginalLab1;
        // each yield waits for one unload or load to finish.
        SingleSceneIndex[] keepScenes = to == from ? new SingleSceneIndex[0] : GetSingleScenes(to);
        foreach (SingleSceneIndex scene in GetSingleScenes(from))
        {
            if (System.Array.IndexOf(keepScenes, scene) == -1)
                yield return SceneManager.UnloadSceneAsync((int)scene);
        }

        foreach (SingleSceneIndex scene in GetSingleScenes(to))
        {
            if (!SceneManager.GetSceneByBuildIndex((int)scene).isLoaded)
                yield return SceneManager.LoadSceneAsync((int)scene, LoadSceneMode.Additive);
        }

        // currentSceneIndex changes only after all loads, so it names the old set while switching.
        currentSceneIndex = to;
        // The main menu starts its music itself once its logo has ended
        if (to != SceneIndex.MainMenu) audio.SceneBGM(to, true);
        loadingCallback?.Invoke();

        if (toMap != MapIndex.None)
        {
            player.ChangeType(toMap == MapIndex.Home ? PlayerType.Home : PlayerType.Combat);
            saves.LoadSave(toMap);
        }

        isSceneSwitching = false;
    }

    private static SingleSceneIndex[] GetSingleScenes(SceneIndex sceneIndex)
    {
        switch (sceneIndex)
        {
            case SceneIndex.MainMenu:
                return new[] { SingleSceneIndex.MainMenu };
            case SceneIndex.OriginalLab:
                return new[] { SingleSceneIndex.GamePlay, SingleSceneIndex.OriginalLab0, SingleSceneIndex.OriginalLab1 };
            case SceneIndex.Home:
                return new[] { SingleSceneIndex.GamePlay, SingleSceneIndex.Home0, SingleSceneIndex.Home1 };
            // None maps to no scenes, so nothing is unloaded or loaded for it.
            default:
                return new SingleSceneIndex[0];
        }
    }
}
