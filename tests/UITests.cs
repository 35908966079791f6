/*
 * Checks the talkers' dialogs, the event display, the picture trigger and the inventory page by
 * pressing keys near each trigger, then reading GameUI's page state and TextMeshPro texts. Several
 * tests call ContinueGame after acting, to show that a talker's state or the items collected come
 * back from the save.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The talkers' dialogs, the event display, the picture triggers and the inventory page.
/// </summary>
public class UITests : GameTest
{
    private static string Shown(string textName) => Find<TextMeshProUGUI>(textName).text;

    [Fact]
    public void PcTalksInTheChosenLanguageThenWaitsASecond()
    {
        // Picks the language on the options page before any game starts; the set command takes the
        // enum's int value.
        Run("wait 8", "click Option", "wait 0.5", $"set Language {(int)Language.Japanese}", "click OptionBack", "wait 0.5");
        StartNewGame();
        Place(7);

        // After 0.22 s the first line is still being written out and input is locked; a click
        // completes it, and a second click plus a one-second wait brings the last line.
        Run("press E", "wait 0.22");
        Assert.Equal(GameUI.Pages.Dialog, GameUI.Instance.uiState);
        Assert.True(Player.GetComponent<PlayerInteractive>().disableInput);
        Assert.NotEqual("こんにちは。", Shown("DialogText"));
        Run("press Mouse0");
        Assert.Equal("こんにちは。", Shown("DialogText"));
        Run("press Mouse0", "wait 1");
        Assert.Equal("生き延びて。", Shown("DialogText"));

        // E pressed just after the dialog ends does not reopen it; a second later it does.
        Run("press Mouse0", "press E");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.False(Player.GetComponent<PlayerInteractive>().disableInput);
        Run("wait 1", "press E");
        Assert.Equal(GameUI.Pages.Dialog, GameUI.Instance.uiState);
        Run("wait 0.5", "press E");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
    }

    [Fact]
    public void Npc1GivesItsItemDiesAndStaysDeadAfterALoad()
    {
        StartNewGame();
        var npc1 = Find<Npc1>("Npc1");
        Place(9);
        Run("press E", "wait 3.5");
        Assert.Equal("Take it.", Shown("DialogText"));
        Run("press Mouse0");
        Assert.True(Plays(AnimatorOf(npc1), "Brain"));
        Assert.False(npc1.transform.Find("BehindWall").gameObject.activeSelf);

        Run("wait 2.5");
        Assert.Equal(GameUI.Pages.ItemDisplay, GameUI.Instance.uiState);
        Assert.Equal("Brain", Shown("ItemName"));
        Assert.Contains(Player.GetComponent<Inventory>().valuablesList, v => v.uniqueType == ItemUniqueType.Npc1_Brain);

        // After the load Npc1 is in its Dead state, and E near it opens no page.
        ContinueGame();
        npc1 = Find<Npc1>("Npc1");
        Assert.True(Plays(AnimatorOf(npc1), "Dead"));
        Place(9);
        Run("press E", "wait 3.5");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
    }

    [Fact]
    public void TheRecordingPlaysOnTheEventDisplayThenRests()
    {
        StartNewGame();
        var recording = Find<Recording>("Recording");
        Place(13);
        Run("press E", "wait 2");
        Assert.Equal(GameUI.Pages.EventDisplay, GameUI.Instance.uiState);
        Assert.Equal("Day 12. It is still here.", Shown("EventText"));

        Run("press Mouse0", "wait 0.5");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.False(recording.usingTrigger);
        // E right after the event closes is refused; 1.5 s later the recording can be used again.
        Run("press E");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Run("wait 1.5", "press E");
        Assert.Equal(GameUI.Pages.EventDisplay, GameUI.Instance.uiState);
    }

    [Fact]
    public void Npc2PlaysItsChangeOnce()
    {
        StartNewGame();
        var npc2 = Find<Npc2>("Npc2");
        var animator = AnimatorOf(npc2);
        Place(11);
        // Npc2 plays its change once per use; two seconds later it is back in Idle with the
        // trigger freed for another use.
        Run("press E", "press E");
        Assert.True(Plays(animator, "Change"));
        Run("wait 2");
        Assert.True(Plays(animator, "Idle"));
        Assert.False(npc2.usingTrigger);

        Run("press E");
        Assert.True(Plays(animator, "Change"));
    }

    [Fact]
    public void APictureShowsUntilClickedAfterItsDelay()
    {
        StartNewGame();
        var mirror = Find<MirrorTrigger>("Mirror");
        Place(15);
        Run("press E", "wait 0.5");
        Assert.Equal(GameUI.Pages.ItemDisplay, GameUI.Instance.uiState);
        Assert.Same(mirror.sprite, Find<Image>("ItemIcon").sprite);

        // A click before the delay leaves the picture up; after 1.5 s a click closes it and frees
        // the mirror.
        Run("press Mouse0");
        Assert.Equal(GameUI.Pages.ItemDisplay, GameUI.Instance.uiState);
        Run("wait 1.5", "press Mouse0", "wait 1");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.False(mirror.usingTrigger);
    }

    [Fact]
    public void TheInventoryPageShowsTheCardsAndValuablesGotAlsoAfterALoad()
    {
        StartNewGame();
        Place(19);
        Run("press E");
        Place(21);
        Run("press E", "wait 1.6", "press E", "wait 1");

        Run("press Tab", "wait 0.5");
        Assert.Equal(GameUI.Pages.Inventory, GameUI.Instance.uiState);
        Assert.NotNull(GameObject.Find("ACard"));
        Assert.Null(GameObject.Find("BCard"));
        // Among the page's icon displays, inactive ones included, exactly one has a name starting
        // with Icon, both before and after the load.
        Assert.Single(Find<UI_InventoryPage>().GetComponentsInChildren<UI_IconDisplay>(true), i => i.name.StartsWith("Icon"));
        Run("press Tab", "wait 0.5");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);

        ContinueGame();
        Run("press Tab", "wait 0.5");
        Assert.NotNull(GameObject.Find("ACard"));
        Assert.Single(Find<UI_InventoryPage>().GetComponentsInChildren<UI_IconDisplay>(true), i => i.name.StartsWith("Icon"));
    }
}
