/*
 * Keeps the active game save and the game settings in memory, and moves them to and from text
 * files under the persistent data path. Awake reads up to three slot files and hands them to the
 * UI, then reads the settings file or creates it. Start pushes those settings to the UI and the
 * engine. Save gathers player state into the active save and, depending on the flag bits, the map
 * state held by every registered IDataSaver; LoadSave pushes the save back out the other way. The
 * static dataSavers list is the registry both directions walk, so an object must be registered
 * with AddSaver before a map save or load for it to be included.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Saves : MonoBehaviour
{
    /// <summary>
    /// Bits combine in one argument: PLAYER_STATE | MAP is 5 and asks Save for the player and the
    /// whole map in one call. NONE still makes Save call the player's Save, with both of its bool
    /// arguments false.
    /// </summary>
    [System.Flags]
    public enum SaveFlag
    {
        NONE = 0,
        PLAYER_STATE = 1,
        INVENTORY = 2,
        MAP = 1 << 2,
        SINGLE_MAP_OBJ = 1 << 3,
        LEAVE_MAP = 1 << 4,
    }

    /// <summary>
    /// Set in Awake, so a later Saves instance's Awake replaces it.
    /// </summary>
    public static Saves Instance
    {
        get; private set;
    }

    [SerializeField] private Engine engine;
    [SerializeField] private GameUI ui;
    [SerializeField] private GameAudio audio;
    [HideInInspector] public GameSetting gameSetting;
    public GameSave activeGameSave;
    public ItemSO[] allItems;

    public const string GameSaveName = "save";
    public const string TemplateGameSaveName = "dev_save";
    public const string GameSettingName = "setting";
    public const string GameSaveExtension = ".sav";
    public const string GameSettingExtension = ".cfg";

    /// <summary>
    /// Static, so registrations outlive this component. Each Save or LoadSave that handles a map
    /// walks them in the order they were added.
    /// </summary>
    public static List<IDataSaver> dataSavers = new List<IDataSaver>();

    private void Awake()
    {
        // Assigned before the loads, so anything they call already sees Instance set.
        Instance = this;
        LoadGameSave();
        LoadGameSetting();
    }

    private void Start()
    {
        // Runs in Start, after Awake for the scene's objects, so the gameSetting loaded in Awake
        // is ready here.
        ui.LoadSetting(gameSetting);
        engine.LoadSetting(gameSetting);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            // Debug key: logs True when no save is active.
            print(activeGameSave == null);
        }
    }

    public ItemSO GetItemSO(ItemUniqueType uniqueType)
    {
        // Indexes by the enum's integer value, so allItems must be ordered to match
        // ItemUniqueType. A value of 3 returns allItems[3], and a value past the end throws.
        return allItems[(int)uniqueType];
    }

    private string GetGameSaveFolderPath()
    {
        // Creates the saves folder on demand, so callers can write into the returned path without
        // checking that it exists.
        var dir = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "saves"));
        if (!dir.Exists)
        {
            dir.Create();
        }
        return dir.FullName;
    }

    private string GetGameSettingPath()
    {
        return Path.Combine(Application.persistentDataPath, GameSettingName + GameSettingExtension);
    }

    public static void AddSaver(IDataSaver saver)
    {
        // Duplicates are refused so that one object is not saved or loaded twice in a single pass.
        if (dataSavers.Contains(saver))
        {
            Debug.LogError("Already Contains This Saver");
            return;
        }
        dataSavers.Add(saver);
    }

    public static void RemoveSaver(IDataSaver saver)
    {
        // List.Remove on an absent saver returns false, so after the log nothing else changes.
        if (!dataSavers.Contains(saver))
        {
            Debug.LogError("!!!");
        }
        dataSavers.Remove(saver);
    }

    #region  interface

    #region Game Save

    /// <summary>
    /// Load All Save File From Disk At Game Start
    /// </summary>
    private void LoadGameSave()
    {
        string gameSaveFolderPath = GetGameSaveFolderPath();
        // Fixed at three slots, 0 to 2, read from save0.sav, save1.sav and save2.sav; a missing
        // file leaves that array entry null.
        GameSave[] gameSaves = new GameSave[3];
        for (int i = 0; i <= 2; i++)
        {
            string gameSaveFilePath = Path.Combine(gameSaveFolderPath, GameSaveName + i + GameSaveExtension);
            if (File.Exists(gameSaveFilePath))
            {
                string[] data = File.ReadAllLines(gameSaveFilePath);
                GameSave gameSave = GameSave.Deserialize(data);
                // The slot comes from the file name and overrides whatever the file's data held,
                // so a renamed file loads into its new slot.
                gameSave.config.slotIndex = (SlotIndex)i;
                gameSaves[i] = gameSave;
            }
        }
        ui.LoadGameSaves(ref gameSaves);
    }

    private void LoadGameSetting()
    {
        string gameSettingPath = GetGameSettingPath();
        if (!File.Exists(gameSettingPath)) //not exits, create a default game setting file
        {
            gameSetting = new GameSetting()
            {
                prevActiveSlot = -1,
                masterVolume = Values.DefaultMasterVolume,
                sfxVolume = Values.DefaultSfxVolume,
                musicVolume = Values.DefaultMusicVolume,
                disableExecuteAnimation = false,
                resolutionFlag = ResolutionFlag.DefaultResolution,
                targetFrameRate = TargetFrameRate._120,
                language = Language.English
            };
            // The new settings file is written at once, so the next launch takes the read path
            // below.
            WriteGameSettingToFile();
            return;
        }

        string[] gameSettingData = File.ReadAllLines(gameSettingPath);
        gameSetting = GameSetting.Deserialize(gameSettingData);
    }

    public void WriteGameSettingToFile()
    {
        // Returns without writing if the settings were never loaded.
        if (gameSetting == null) return;

        List<string> gameSettingSerializedData = new List<string>();
        gameSetting.Serialize(ref gameSettingSerializedData);
        File.WriteAllLines(GetGameSettingPath(), gameSettingSerializedData);
    }

    public void SaveMapObj(IDataSaver obj)
    {
        // Only scenes that map to a MapIndex are saved; anywhere else the call does nothing, not
        // even a disk write.
        var mapIndex = engine.currentSceneIndex.GetMapIndex();
        if (mapIndex != MapIndex.None)
        {
            MapSave mapSave = activeGameSave.mapSaves[(int)mapIndex];
            obj.Save(ref activeGameSave, mapSave);
            WriteActiveGameSaveToFile();
        }
    }

    public void Save(SaveFlag flag, IDataSaver obj = null, MapIndex mapIndex = MapIndex.None, bool writeToDiskImmdiately = true, bool clearActiveSave = false, MapIndex leaveMapIndex = MapIndex.None)
    {
        // Runs on every call whatever the flag; the two bools tell the player which parts to copy
        // into playerSave.
        Engine.player.Save(ref activeGameSave.playerSave, (flag & SaveFlag.PLAYER_STATE) != 0, (flag & SaveFlag.INVENTORY) != 0);

        if ((flag & SaveFlag.MAP) != 0)
        {
            if (mapIndex == MapIndex.None)
            {
                // Falls back to the map of the current scene when the caller gave none.
                mapIndex = engine.currentSceneIndex.GetMapIndex();
            }
            // Returning here also skips the LEAVE_MAP step, the disk write and clearActiveSave.
            if (mapIndex == MapIndex.None) return;

            MapSave mapSave = activeGameSave.mapSaves[(int)mapIndex];
            mapSave.playerPos = Engine.player.transform.position;

            foreach (var saver in dataSavers) saver.Save(ref activeGameSave, mapSave);
            // Cleared after saving, so the next LoadSave for this map takes the restore branch
            // instead of the first-visit branch.
            mapSave.firstTime = false;
        }

        if ((flag & SaveFlag.SINGLE_MAP_OBJ) != 0 && obj != null)
        {
            // Same fallback as in the MAP branch; a mapIndex already resolved there is reused.
            if (mapIndex == MapIndex.None) mapIndex = engine.currentSceneIndex.GetMapIndex();
            if (mapIndex == MapIndex.None) return;

            MapSave mapSave = activeGameSave.mapSaves[(int)mapIndex];
            obj.Save(ref activeGameSave, mapSave);
        }

        if ((flag & SaveFlag.LEAVE_MAP) != 0)
        {
            // Stores leaveMapIndex in the save's config; with its default of None, passing
            // LEAVE_MAP alone writes None.
            activeGameSave.config.leaveMapIndex = leaveMapIndex;
        }

        if (writeToDiskImmdiately)
        {
            WriteActiveGameSaveToFile();
        }

        // Cleared only after the write above, so the data reaches disk before the reference is
        // dropped.
        if (clearActiveSave)
        {
            activeGameSave = null;
        }
    }

    /// <summary>
    /// Load Save At Given Index From Memory
    /// </summary>
    public void LoadSave(MapIndex mapIndex = MapIndex.None)
    {
        // This guard matters because everything below reads parts of the active save.
        if (activeGameSave == null)
        {
            Debug.LogError("active game save is null");
            return;
        }

        //ui
        ui.Load(activeGameSave.playerSave);

        //player
        var player = Engine.player;
        if (player != null)
        {
            player.Load(this, activeGameSave.playerSave);
        }

        // With no mapIndex, only the UI and the player are restored; map objects and the camera
        // are left as they are.
        if (mapIndex != MapIndex.None)
        {
            var gameCamera = Engine.gameCamera;

            var mapSave = activeGameSave.mapSaves[(int)mapIndex];
            // A visited map restores the saved player position and runs every registered saver. A
            // first visit runs no savers, so objects stay as they were loaded.
            if (!mapSave.firstTime)
            {
                player.transform.position = mapSave.playerPos;

                foreach (var saver in dataSavers) saver.Load(activeGameSave, mapSave);
            }
            else
            {
                // Marked as visited at once, so a second LoadSave for this map takes the restore
                // branch even if no Save came in between.
                mapSave.firstTime = false;
                if (mapIndex == MapIndex.Home) player.transform.position = Vector3.zero; //set player position in the begin
                if (!Values.loadAsEditorScene)
                {
                    player.transform.position = Vector3.zero; //set player position in the begin of develop build
                }
            }

            // Called after the player position is set in either branch.
            gameCamera.SetToTargetPosImmdiately();
        }
    }

    /// <summary>
    /// Write Active Save To Its Slot File
    /// </summary>
    public void WriteActiveGameSaveToFile()
    {
        if (activeGameSave == null) return;
        // The dev slot lives only in memory; GetNewDevSave creates it, and this method writes
        // nothing for it.
        if (activeGameSave.config.slotIndex == SlotIndex.DevSlot) return;

        List<string> data = new List<string>();
        activeGameSave.Serialize(ref data);

        // The file name is built from the slot's integer value in the same way LoadGameSave reads
        // it, so slot 1 writes save1.sav.
        string gameSaveFilePath = Path.Combine(GetGameSaveFolderPath(), GameSaveName + ((int)activeGameSave.config.slotIndex) + GameSaveExtension);
        File.WriteAllLines(gameSaveFilePath, data);
        Debug.Log("Save Game Data At : " + gameSaveFilePath);
    }

    /// <summary>
    /// Get New Game Save 
    /// </summary>
    public void GetNewGameSaveAtSlot(SlotIndex slotIndex, ref GameSave gameSave, bool writeToDiskImmdiately = true)
    {

        // The new save replaces the active one and is also handed back through the ref argument.
        gameSave = new GameSave(slotIndex);
        activeGameSave = gameSave;
        if (writeToDiskImmdiately)
        {
            WriteActiveGameSaveToFile();
        }
    }

    public void SetActiveSave(GameSave gameSave)
    {
        activeGameSave = gameSave;
    }

    public void GetNewDevSave()
    {
        activeGameSave = new GameSave(SlotIndex.DevSlot);
    }

    public void DeleteGameSave(ref GameSave gameSave)
    {
        // Uses the same save-plus-slot naming as the write path. File.Delete does not throw when
        // the file is absent, and the caller's reference is then set to null through ref.
        string gameSaveFilePath = Path.Combine(GetGameSaveFolderPath(), GameSaveName + ((int)gameSave.config.slotIndex) + GameSaveExtension);
        File.Delete(gameSaveFilePath);
        gameSave = null;
    }

    #endregion

    #endregion
}
