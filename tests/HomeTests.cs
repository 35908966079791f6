/*
 * Drives the game with scripted input and checks the Home scenes, the camera, scene music, how
 * world sound volume changes with distance, the Spine animations of the player and Npc2, and the
 * fading interactive icons. Each test starts a new game, places or moves the player, runs input
 * commands and waits, then reads components back from the scene and asserts on them. The helper
 * properties fetch their component again on every access, so they always give the current frame's
 * value. Each Home test calls GoHome right after StartNewGame and before placing the player.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>The home interactions, the camera, the audio, the Spine animation handler and the interactive icons.</summary>
public class HomeTests : GameTest
{
    private static PlayerInteractive Interactive => Player.GetComponent<PlayerInteractive>();

    private static Transform Cam => Engine.gameCamera.transform;

    private static float CamSize => Engine.gameCamera.GetComponent<Camera>().orthographicSize;

    /// <summary>From the lab's transport machine to the Home scenes.</summary>
    private static void GoHome()
    {
        UseMachine(34);
        Run("wait 1");
    }

    /// <summary>
    /// Takes the first world sound whose clipName matches and returns the AudioSource of its 2D
    /// volume; First throws when no sound has that name, so a misspelled clip fails the test at
    /// once.
    /// </summary>
    private static AudioSource Sound(WorldAudio audio, string name) => audio.worldSounds.First(s => s.clipName == name).volume2D.source;

    private static AudioSource UiSound(string name) => GameAudio.Instance.uiSounds.First(s => s.clipName == name).source;

    /// <summary>The icon's alpha on each frame while a key is held.</summary>
    private static float[] Alphas(SpriteRenderer icon, string key, int frames)
    {
        // The key stays down for every sampled step and is released only after the array is built;
        // ToArray forces the lazy Select to run here, otherwise no step would run before the up
        // command.
        Run("down " + key);
        var alphas = Enumerable.Range(0, frames).Select(_ =>
        {
            Host.Step();
            return icon.color.a;
        }).ToArray();
        Run("up " + key);
        return alphas;
    }

    /// <summary>
    /// Each row gives a Home x position, the home animator state expected there and the player's
    /// world sound that should play with it.
    /// </summary>
    [Theory]
    [InlineData(2f, "Eat", "eat")]
    [InlineData(5.5f, "Toilet", "toilet")]
    [InlineData(10f, "ChangeCloth", "changeCloth")]
    [InlineData(8f, "Shower", "shower")]
    public void HomeTriggerPlaysItsAnimationWithInputAndCameraLockedUntilItEnds(float x, string state, string sound)
    {
        StartNewGame();
        GoHome();
        Place(x);
        Run("mouse 30 1", "press E");
        // lockedX is read just after E, and the D hold that follows must leave x unchanged to
        // three decimals, which is how the input lock is checked.
        float lockedX = Player.transform.position.x;
        Run("hold D 30");

        Assert.True(Plays(Interactive.homeAnimator, state));
        Assert.True(Sound(Player.GetComponent<WorldAudio>(), sound).isPlaying);
        Assert.Equal(lockedX, Player.transform.position.x, 3);
        Assert.Equal(GameCamera.State.LockingOn, Engine.gameCamera.state);
        Assert.Equal(1.8f, CamSize, 2);

        // Three seconds later the animation has ended for every row, so the same D hold now moves
        // the player more than half a unit and the camera is back to Idle.
        Run("wait 3", "hold D 30");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.Equal(GameCamera.State.Idle, Engine.gameCamera.state);
        Assert.True(Player.transform.position.x > lockedX + 0.5f);
    }

    [Fact]
    public void ChangeClothWearsPH2WhenItsAnimationEndsAndPH1AgainAtOnce()
    {
        StartNewGame();
        GoHome();
        var skeleton = Player.transform.Find("HomeVisual").GetComponent<SkeletonMecanim>().Skeleton;
        Place(10);
        Run("press E");
        // Skin may still be null right after E, hence the null-conditional; all that matters is
        // that PH2 is not worn before the animation ends.
        Assert.NotEqual("PH2", skeleton.Skin?.Name);

        Run("wait 2");
        Assert.Equal("PH2", skeleton.Skin.Name);

        Run("press E");
        Assert.Equal("PH1", skeleton.Skin.Name);
        Assert.False(Interactive.disableInput);
    }

    [Fact]
    public void SleepOpensTheExecuteRoomWhenItsAnimationEnds()
    {
        StartNewGame();
        GoHome();
        Place(12.3f);
        Run("press E");
        Assert.True(Plays(Interactive.homeAnimator, "Sleep"));
        // At 2.5 s no page is open yet; the execute page appears between 2.5 and 3.5 s after E.
        Run("wait 2.5");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);

        Run("wait 1");
        Assert.Equal(GameUI.Pages.ExecuteDisplay, GameUI.Instance.uiState);
        Assert.Contains("Execute Room", Session.Describe());

        Run("press Escape", "wait 0.5");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.False(Interactive.disableInput);
    }

    [Fact]
    public void CameraFollowsTheFacingSideLeansTowardTheAimAndZoomsOnThePlayer()
    {
        StartNewGame();
        // Facing right toward the mouse at x 10, the free camera sits 0.3 right of the player, at
        // height 1.5 and size 2.4; with the mouse at -10 it shifts to 0.3 left, so the lean
        // follows the facing side.
        Run("mouse 10 1", "hold D 30", "wait 1");
        float x = Player.transform.position.x;
        Assert.Equal(x + 0.3f, Cam.position.x, 2);
        Assert.Equal(1.5f, Cam.position.y, 2);
        Assert.Equal(2.4f, CamSize, 2);

        Run("mouse -10 1", "wait 1");
        Assert.Equal(x - 0.3f, Cam.position.x, 2);

        // Holding the right button aims: with the mouse far right and high, the camera leans more
        // than 1.5 ahead, rises to 1.75 and widens to size 3.
        Run("mouse 10 6", "down Mouse1", "wait 1");
        Assert.True(Cam.position.x > x + 1.5f);
        Assert.Equal(1.75f, Cam.position.y, 2);
        Assert.Equal(3f, CamSize, 2);

        Run("up Mouse1", "down Q", "wait 1");
        Assert.Equal(x, Cam.position.x, 2);
        Assert.Equal(1f, CamSize, 2);
        Run("up Q", "wait 1");
        Assert.Equal(2.4f, CamSize, 2);
    }

    [Fact]
    public void CameraAreaSetsZoomAndFocusAndKeepsTheViewInsideItsBoundsOnceTheyAreSet()
    {
        StartNewGame();
        Place(175);
        Run("mouse 200 1", "wait 2");
        Assert.Equal(4f, CamSize, 2);
        Assert.Equal(175.3f, Cam.position.x, 2);

        Place(167);
        Run("wait 2");
        Assert.Equal(167.3f, Cam.position.x, 2);
        // Using the terminal is what makes the area's bounds apply; before it, x 167 was followed
        // freely at 167.3.
        Place(Find<Terminal>("Terminal").transform.position.x);
        Run("press E");
        Place(167);
        Run("wait 2");
        // Expected x is 165 + 16/9 × 3 ≈ 170.33, right of the 167.3 follow point, so the view is
        // kept from going further left.
        Assert.Equal(165f + 16f / 9f * 3f, Cam.position.x, 2);

        Find<CameraArea>("BossArea").focusInfo.focusOn = true;
        Run("wait 2");
        Assert.Equal(177.5f, Cam.position.x, 2);
    }

    [Fact]
    public void SceneMusicChangesWithTheSceneAndWorldSoundsFadeWithDistance()
    {
        Run("wait 8");
        Assert.True(UiSound("mainMenuBGM").isPlaying);
        StartNewGame();
        Assert.False(UiSound("mainMenuBGM").isPlaying);
        Assert.True(UiSound("originalLabBGM").isPlaying);

        var door = Find<AutoDoor>("AutoDoor").GetComponent<WorldAudio>();
        Run("mouse 30 1", "hold D 240");
        Assert.Equal(0f, Sound(door, "open").volume);
        Run("hold D 300");
        Assert.True(Sound(door, "open").volume > 0.7f);
    }

    /// <summary>
    /// Rows are distances left of the door with the expected close volume; they fit 1 - d / 10
    /// floored at 0, so 5 m gives 0.5 and 14 m stays 0.
    /// </summary>
    [Theory]
    [InlineData(1f, 0.9f)]
    [InlineData(5f, 0.5f)]
    [InlineData(10f, 0f)]
    [InlineData(14f, 0f)]
    public void WorldSoundVolumeFallsLinearlyToSilenceAtTenMetres(float distance, float volume)
    {
        StartNewGame();
        var door = Find<AutoDoor>("AutoDoor");
        Place(door.transform.position.x - distance);
        Assert.Equal(volume, Sound(door.GetComponent<WorldAudio>(), "close").volume, 2);
    }

    [Fact]
    public void HomeRainPlaysFullWithinTwoMetresAndSilentPastTwelveOnEitherSide()
    {
        StartNewGame();
        GoHome();
        var rain = Find<HomeRainAudio>().source;
        Assert.True(rain.isPlaying);
        // The points fit full volume from x 18 to 22 and a 10 m linear fade on each side: 13 is 5
        // m left of 18 and 27 is 5 m right of 22, both 0.5, while 6 lies past the fade and is
        // silent.
        foreach (var (x, volume) in new[] { (19f, 1f), (13f, 0.5f), (6f, 0f), (27f, 0.5f), (22f, 1f) })
        {
            Place(x);
            Assert.Equal(volume, rain.volume, 3);
        }
    }

    [Fact]
    public void Npc2ChangesThroughTheTransitionAnimationAndBackToItsIdle()
    {
        StartNewGame();
        var npc2 = Find<Npc2>("Npc2");
        var state = npc2.GetComponentInChildren<SkeletonAnimation>().AnimationState;
        Assert.Equal("idle", state.GetCurrent(0).Animation.Name);
        Place(npc2.transform.position.x - 1);
        Run("mouse 20 1", "hold D 20", "press E");

        // Right after E the non-looping transition runs on track 0 with the looping change queued
        // behind it.
        var entry = state.GetCurrent(0);
        Assert.Equal("idle_to_change", entry.Animation.Name);
        Assert.False(entry.Loop);
        Assert.Equal("change", entry.Next.Animation.Name);
        Assert.True(entry.Next.Loop);

        Run("wait 2");
        entry = state.GetCurrent(0);
        Assert.Equal("idle", entry.Animation.Name);
        Assert.True(entry.Loop);
        Assert.Null(entry.Next);
    }

    [Fact]
    public void IconFadesInWhenThePlayerEntersAndOutWhenHeLeaves()
    {
        StartNewGame();
        var doorSwitch = Find<AutoDoorSwitch>("DoorSwitch");
        var icon = doorSwitch.interactiveIcon.GetComponent<SpriteRenderer>();
        Place(doorSwitch.transform.position.x - 2);
        Run("mouse 30 1", "wait 0.5");
        Assert.Equal(0f, icon.color.a);

        // The walk right must pass through partial alpha and end at 1, so the icon fades rather
        // than snapping; it shows IconDisable because no card is held.
        var fadeIn = Alphas(icon, "D", 40);
        Assert.Equal("IconDisable", icon.sprite.name);
        Assert.Contains(fadeIn, a => a is > 0f and < 1f);
        Assert.Equal(1f, fadeIn.Last());

        var fadeOut = Alphas(icon, "A", 40);
        Assert.Contains(fadeOut, a => a is > 0f and < 1f);
        Assert.Equal(0f, fadeOut.Last());
    }

    [Fact]
    public void IconShowsTheTriggerUsableWithTheCardAndHidesWhileItIsInUse()
    {
        StartNewGame();
        var doorSwitch = Find<AutoDoorSwitch>("DoorSwitch");
        var icon = doorSwitch.interactiveIcon.GetComponent<SpriteRenderer>();
        Place(Find<DoorCard>("ACard").transform.position.x);
        Run("press E");
        Place(doorSwitch.transform.position.x);
        Run("wait 0.5");
        Assert.Equal("IconEnable", icon.sprite.name);
        Assert.Equal(1f, icon.color.a);

        Run("press E", "wait 0.5");
        Assert.Equal(0f, icon.color.a);
    }
}
