using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization.Settings;
using Xunit;

/// <summary>
/// The game's start and scene flow: main menu, save slots, settings, pages, transport and the save files.
/// </summary>
public class FlowTests : GameTest
{
    private string SavePath(int slot) => Path.Combine(dataPath, "saves", $"save{slot}.sav");
    private string SettingPath => Path.Combine(dataPath, "setting.cfg");

    private static bool Playing(string clipName) => GameAudio.Instance.uiSounds.First(s => s.clipName == clipName).source.isPlaying;

    private static float Mixer(string name)
    {
        GameAudio.Instance.masterMixer.GetFloat(name, out float value);
        return value;
    }

    [Fact]
    public void MainMenuShowsTheLogoThenOpensItsPages()
    {
        Run("click Start");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.False(Playing("mainMenuBGM"));

        Run("wait 8");
        Assert.True(Playing("mainMenuBGM"));
        Assert.False(GameUI.Instance.disableUI);
        Run("click Start", "click Option", "wait 0.5");
        Assert.Equal(GameUI.Pages.GameSaveSlot, GameUI.Instance.uiState);

        Run("press Escape", "wait 0.5", "click Option", "wait 0.5");
        Assert.Equal(GameUI.Pages.Option, GameUI.Instance.uiState);
        Run("press Escape", "wait 0.5", "click Exit", "wait 0.5");
        Assert.Equal(GameUI.Pages.ExitAsk, GameUI.Instance.uiState);
        Run("press Escape", "wait 0.5", "click Cien", "click Twitter");
        Assert.Equal(2, Application.openedUrls.Count);
    }

    [Fact]
    public void AnEmptySlotStartsANewGameThroughTheIntro()
    {
        Run("wait 8", "click Start", "wait 0.5");
        Assert.Equal("Empty Slot", Find<TextMeshProUGUI>("Slot0Text").text);

        Run("click Slot0", "wait 0.5");
        Assert.True(File.Exists(SavePath(0)));
        Assert.Equal(GameUI.Pages.EventDisplay, GameUI.Instance.uiState);
        Assert.True(Engine.Instance.newGameFlag);

        Run("press Mouse0", "press Mouse0", "wait 1", "press Mouse0", "wait 1", "press Mouse0", "wait 1");
        Assert.Equal(Values.beginScene, Engine.Instance.currentSceneIndex);
        Assert.False(Engine.Instance.newGameFlag);
        Assert.NotNull(Player);
    }

    [Fact]
    public void AUsedSlotContinuesWithThePlayerAndTheMapRestored()
    {
        StartNewGame();
        Run("mouse 10 1", "hold D 50", "press E");
        UseMachine(30);

        ContinueGame();
        Assert.Equal(SceneIndex.OriginalLab, Engine.Instance.currentSceneIndex);
        Assert.Equal(30, Player.transform.position.x, 2);
        Assert.False(Find<WorldItem>("Rifle").GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(GunType.RRifle, Player.GetComponent<Inventory>().gunSlots[(int)WeaponLevel.Main].gunType);
    }

    [Fact]
    public void AUsedSlotShowsItsNameInTheLanguageAndClearingItAsksBeforeDeletingItsFile()
    {
        StartNewGame();
        Session.Start(dataPath);
        Run("wait 8", "click Start", "wait 0.5");
        Assert.Equal("Save 1", Find<TextMeshProUGUI>("Slot0Text").text);
        Assert.Equal("Empty Slot", Find<TextMeshProUGUI>("Slot1Text").text);
        Run("press Escape", "wait 0.5", "click Option", "wait 0.5", "set Language 2", "press Escape", "wait 0.5", "click Start", "wait 0.5");
        Assert.Equal("セーブ 1", Find<TextMeshProUGUI>("Slot0Text").text);

        Run("click Slot0Clear", "click Slot0No");
        Assert.True(File.Exists(SavePath(0)));

        Run("click Slot0Clear", "click Slot0Yes");
        Assert.False(File.Exists(SavePath(0)));
        Assert.Equal("空きスロット", Find<TextMeshProUGUI>("Slot0Text").text);
    }

    [Fact]
    public void SettingsAreWrittenReadAndSetFromTheOptionPage()
    {
        var defaults = GameSetting.Deserialize(File.ReadAllLines(SettingPath));
        Assert.Equal(0.8f, defaults.masterVolume);
        Assert.Equal(Mathf.Log10(0.8f) * 20, Mixer("masterVolume"), 3);

        Run("wait 8", "click Option", "wait 0.5", "set Master 0.5", "set FullScreen 1", "set DisableExecuteAnimation 1",
            $"set Resolution {(int)ResolutionFlag._720p}", $"set Language {(int)Language.Japanese}");
        Assert.Equal(Mathf.Log10(0.5f) * 20, Mixer("masterVolume"), 3);
        Assert.True(Screen.fullScreen);
        Assert.True(Engine.Instance.disableExecuteAnimation);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(Language.Japanese, Engine.language);
        Assert.Equal("Japanese", LocalizationSettings.SelectedLocale.LocaleName);

        Run("click OptionBack");
        Session.Start(dataPath);
        Run("wait 0.5");
        Assert.Equal(Language.Japanese, Engine.language);
        Assert.True(Engine.Instance.disableExecuteAnimation);
        Assert.Equal(Mathf.Log10(0.5f) * 20, Mixer("masterVolume"), 3);
    }

    [Fact]
    public void EscapeOpensTheGameMenuAndQuitAsksBeforeLeaving()
    {
        StartNewGame();
        Run("press Escape", "wait 0.5");
        Assert.Equal(GameUI.Pages.GameMenu, GameUI.Instance.uiState);
        Run("click MenuOption", "wait 0.5");
        Assert.Equal(GameUI.Pages.Option, GameUI.Instance.uiState);
        Run("press Escape", "wait 0.5", "click QuitToMenu", "wait 0.5", "click QuitNo", "wait 0.5");
        Assert.Equal(GameUI.Pages.GameMenu, GameUI.Instance.uiState);

        Run("click QuitToMenu", "wait 0.5", "click QuitYes", "wait 1");
        Assert.Equal(SceneIndex.MainMenu, Engine.Instance.currentSceneIndex);
        Assert.True(Player == null);

        Run("wait 8", "press Escape", "wait 0.5", "click ExitYes");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TheTransportMachineTakesThePlayerHomeAndAContinueStartsThere()
    {
        StartNewGame();
        UseMachine(34);
        Run("wait 0.5");
        Assert.Equal(SceneIndex.Home, Engine.Instance.currentSceneIndex);
        Assert.Equal(PlayerType.Home, Player.playerType);
        Assert.True(Find<PlayerInteractive>().GetComponentInChildren<MeshRenderer>(true).enabled);
        Run("press E");
        Assert.False(Player.GetComponent<PlayerInteractive>().isHiding);

        var save = GameSave.Deserialize(File.ReadAllLines(SavePath(0)));
        Assert.Equal(MapIndex.Home, save.config.leaveMapIndex);
        Assert.Equal(34, save.mapSaves[(int)MapIndex.OriginalLab].playerPos.x, 2);

        ContinueGame();
        Assert.Equal(SceneIndex.Home, Engine.Instance.currentSceneIndex);
    }

    [Fact]
    public void AGameSaveAndASettingReadBackEqualFromDisk()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma for the decimal point
        StartNewGame();
        var saves = Saves.Instance;
        var lab = saves.activeGameSave.mapSaves[(int)MapIndex.OriginalLab];
        lab.playerPos = new Vector3(12.5f, 3, 0);
        lab.itemCollectDictionary["item"] = true;
        lab.autoDoorDictionary["door"] = true;
        lab.elevatorDictionary["elevator"] = 1;
        lab.npcDictionary["npc"] = new NpcInfo { state = CharacterState.NpcDead };
        lab.enemyDictionary["m1"] = new EnemyInfo { state = CharacterState.KilledByHeadShot, faceDir = -1, position = new Vector3(70, 0, 0) };
        saves.activeGameSave.config.leaveMapIndex = MapIndex.Home;
        saves.activeGameSave.playerSave.bodyFluid = 0.25f;
        saves.activeGameSave.config.totalGamePlayTime = 12.5f;
        saves.WriteActiveGameSaveToFile();
        saves.gameSetting.musicVolume = 0.3f;
        saves.gameSetting.language = Language.TraditionalChinese;
        saves.WriteGameSettingToFile();

        Assert.Equal(Lines(saves.activeGameSave.Serialize), Lines(GameSave.Deserialize(File.ReadAllLines(SavePath(0))).Serialize));
        Assert.Equal(Lines(saves.gameSetting.Serialize), Lines(GameSetting.Deserialize(File.ReadAllLines(SettingPath)).Serialize));
    }

    private delegate void Serializer(ref List<string> lines);

    private static List<string> Lines(Serializer serialize)
    {
        var lines = new List<string>();
        serialize(ref lines);
        return lines;
    }
}
