/*
 * Drives world objects with scripted input and checks doors, the elevator, the save machine,
 * monsters, the boss and traps; many tests call UseMachine(30) and then ContinueGame to show that
 * state survives a load. Private helpers hold the shared steps: taking the door card, waking the
 * boss, aiming and firing at a point, stepping until a monster starts an attack, and reading the
 * kill card sprite by reflection. NextAttack returns on the first frame of an attack, so the waits
 * that follow are measured from its start.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The world's jobs: doors, elevators, the save machine, monsters and traps.</summary>
public class WorldTests : GameTest
{
    [Fact]
    public void AutoDoorOpensAndClosesOnlyWithItsCard()
    {
        StartNewGame();
        var door = Find<AutoDoor>("AutoDoor");
        var icon = Find<AutoDoorSwitch>("DoorSwitch").interactiveIcon.GetComponent<SpriteRenderer>();
        Place(24);
        Run("press E", "wait 3.5");
        Assert.Equal("IconDisable", icon.sprite.name);
        // Without the card, E at the switch leaves the door closed at local y 0.
        Assert.Equal(0, door.door.localPosition.y);

        TakeDoorCard();
        Place(24);
        Run("press E", "wait 3.5");
        Assert.Equal("IconEnable", icon.sprite.name);
        Assert.Equal(2.5f, door.door.localPosition.y, 3);
        Run("press E", "wait 3.5");
        Assert.Equal(0, door.door.localPosition.y, 3);
    }

    [Fact]
    public void ClosingDoorReopensForACharacterUnderIt()
    {
        StartNewGame();
        var door = Find<AutoDoor>("AutoDoor");
        TakeDoorCard();
        Place(24);
        // The door is told to close, and a second later the player is placed under it at 26; it
        // must then be opening and go fully back to 2.5.
        Run("press E", "wait 3.5", "press E", "wait 1");
        Place(26);
        Run("wait 3");
        Assert.True(door.opening);
        Assert.Equal(2.5f, door.door.localPosition.y, 3);
    }

    [Fact]
    public void DoorAndElevatorKeepTheirStateAfterALoad()
    {
        StartNewGame();
        TakeDoorCard();
        Place(24);
        Run("press E", "wait 3.5");
        Place(42);
        Run("press W", "wait 5");
        // The door is opened and the elevator raised to level 1 before the save; after the load
        // both are restored, with the platform at y 6.
        UseMachine(30);
        ContinueGame();

        Assert.True(Find<AutoDoor>("AutoDoor").opening);
        Assert.Equal(2.5f, Find<AutoDoor>("AutoDoor").door.localPosition.y, 3);
        Assert.Equal(1, Find<Elevator>("Elevator").currentLevel);
        Assert.Equal(6, Find<PlatformController>("Platform").transform.position.y, 3);
    }

    [Fact]
    public void ElevatorCarriesThePlayerAndAnswersItsPanels()
    {
        StartNewGame();
        var elevator = Find<Elevator>("Elevator");
        var platform = Find<PlatformController>("Platform").transform;
        Place(42);
        Run("press W", "wait 5");
        Assert.Equal(1, elevator.currentLevel);
        Assert.Equal(6, Player.transform.position.y, 2);
        Assert.True(Playing(elevator.audio, "start") && Playing(elevator.audio, "arrive"));

        Place(40);
        Run("press E", "wait 5");
        Assert.Equal(0, elevator.currentLevel);
        Assert.Equal(0, platform.position.y, 3);
    }

    [Fact]
    public void ElevatorGoingDownReturnsWhenACharacterIsUnderIt()
    {
        StartNewGame();
        var elevator = Find<Elevator>("Elevator");
        var platform = Find<PlatformController>("Platform").transform;
        Place(42);
        Run("press W", "wait 5");
        Place(42);
        // With the platform up at 6, the player placed at 42 stands under it; for 300 steps after
        // S the platform never drops below 3, and it ends back at level 1.
        Run("press S");
        float lowest = platform.position.y;
        for (int i = 0; i < 300; i++)
        {
            Host.Step();
            lowest = Mathf.Min(lowest, platform.position.y);
        }
        Assert.True(lowest > 3);
        Assert.Equal(6, platform.position.y, 3);
        Assert.Equal(1, elevator.currentLevel);
    }

    [Fact]
    public void ElevatorIgnoresACallBelowItsLowestLevel()
    {
        StartNewGame();
        var elevator = Find<Elevator>("Elevator");
        Place(42);
        Run("press S", "wait 3");
        Assert.False(elevator.isUsing);
        Assert.Equal(0, elevator.currentLevel);
    }

    [Fact]
    public void SaveMachineRisesNearbyAndSavesToTheSlot()
    {
        StartNewGame();
        var animator = AnimatorOf(Find<SaveMachine>("SaveMachine"));
        // One pistol shot before saving, so the 11 in the loaded clip shows the save carried the
        // ammo.
        Shoot(1, 10, 1);
        Place(20);
        Run("wait 1.1");
        Assert.True(Plays(animator, "Closed"));
        Place(30);
        Run("wait 1.1");
        Assert.True(Plays(animator, "Opened"));
        Run("press E");
        Assert.True(Plays(animator, "Save0"));
        Run("wait 2.1");
        Assert.True(Plays(animator, "Opened"));
        Place(39);
        Run("wait 1.1");
        Assert.True(Plays(animator, "Closed"));

        ContinueGame();
        Assert.Equal(30, Player.transform.position.x, 3);
        Assert.Equal("11", Find<TextMeshProUGUI>("ClipBullets").text);
    }

    [Fact]
    public void MonsterChasesHurtsAndExecutesThePlayer()
    {
        StartNewGame();
        var m1 = Find<M1>("M1");
        Place(65);
        NextAttack(m1);
        Run("wait 0.8");
        Assert.Equal("Hp50", Find<Image>("Hp").sprite.name);
        NextAttack(m1);
        NextAttack(m1);
        Run("wait 0.8");
        Assert.True(Player.dead);
        // GameObject.Find returns only active objects, so the kill card is not shown at the moment
        // of death but is after the execution.
        Assert.Null(GameObject.Find("KillCard"));

        Run("wait 4");
        Assert.True(Plays(AnimatorOf(m1), "Execute"));
        Assert.Equal(GameUI.Pages.KillDisplay, GameUI.Instance.uiState);
        Assert.Equal("M1Card", KillCard());
        Assert.NotNull(GameObject.Find("KillCard"));
    }

    [Theory]
    [InlineData(65, false, true)]
    [InlineData(63, false, false)]
    [InlineData(65, true, false)]
    public void MonsterSeesThePlayerOnlyWithinViewAndNotThroughTerrain(float x, bool wall, bool seen)
    {
        StartNewGame();
        if (wall)
        {
            // A terrain wall 0.5 wide and 3 tall, its offset raising it to span y 0 to 3, stands
            // at 67 between the player at 65 and M1.
            var terrain = new GameObject("Wall") { layer = Scenes.TerrainLayer };
            terrain.transform.position = new Vector3(67, 0);
            var box = terrain.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.5f, 3);
            box.offset = new Vector2(0, 1.5f);
        }
        Place(x);
        Run("wait 0.5");
        Assert.Equal(seen ? MonsterState.Chase : MonsterState.Idle, Find<M1>("M1").state);
    }

    [Fact]
    public void MonsterWaitsItsCooldownBetweenAttacks()
    {
        StartNewGame();
        var m1 = Find<M1>("M1");
        var animator = AnimatorOf(m1);
        Place(65);
        Assert.Equal("Attack0", NextAttack(m1));
        // The first attack starts at time 0; at 1.7 s no Attack0 is running and at 1.9 s a new one
        // is, so the next attack starts between those times.
        Run("wait 0.8", "wait 0.9");
        Assert.False(Plays(animator, "Attack0"));
        Run("wait 0.2");
        Assert.True(Plays(animator, "Attack0"));
    }

    /// <summary>
    /// Rows aim at two heights: 1.3 takes 30% per shot and 1.6 takes 60%, and each height ends in a
    /// different dead state.
    /// </summary>
    [Theory]
    [InlineData(1.3f, 0.7f, "Dead0")]
    [InlineData(1.6f, 0.4f, "Dead1")]
    public void ShotHurtsByBodyPartAndTheMonsterStaysDeadAfterALoad(float aimY, float hpLeft, string dead)
    {
        StartNewGame();
        var m1 = Find<M1>("M1");
        Run("mouse 80 1");
        Place(63);
        Shoot(1, 70, aimY);
        Assert.Equal(hpLeft, m1.GetHpPercent(), 3);
        Shoot(4, 70, aimY);
        UseMachine(30);
        ContinueGame();

        m1 = Find<M1>("M1");
        Assert.True(m1.isDead);
        Assert.True(Plays(AnimatorOf(m1), dead));
    }

    [Fact]
    public void AMonsterLoadedFromASaveFacesTheWayItWasSaved()
    {
        StartNewGame();
        // Flip is called before the save; after the load, faceDir, the skeleton's ScaleX and the
        // attack child's side all show facing 1.
        Find<M1>("M1").Flip();
        UseMachine(30);
        ContinueGame();

        var m1 = Find<M1>("M1");
        Assert.Equal(1, m1.faceDir);
        Assert.Equal(1, m1.GetComponentInChildren<Spine.Unity.SkeletonMecanim>().Skeleton.ScaleX);
        Assert.True(m1.transform.Find("Attack0").localPosition.x > 0);
    }

    [Fact]
    public void M6SwoopsOntoThePlayer()
    {
        StartNewGame();
        var m6 = Find<M6>("M6");
        Place(111);
        NextAttack(m6);
        float from = m6.transform.position.x;
        Run("wait 0.8");
        // M6 starts right of the player and covers about 3 units toward him in 0.8 s, then the hit
        // lands.
        Assert.Equal(3, from - m6.transform.position.x, 1);
        Assert.Equal("Hp50", Find<Image>("Hp").sprite.name);
    }

    [Fact]
    public void M4ExecutesThePlayerWhoWalksIntoIt()
    {
        StartNewGame();
        Run("mouse 140 1");
        Place(127);
        Run("hold D 60");
        Assert.True(Player.dead);
        Assert.True(Plays(AnimatorOf(Find<M4>("M4")), "Execute"));
        Assert.Equal("M4Card", KillCard());
    }

    [Fact]
    public void M4TakesShotsAndDiesHarmlessAndStaysDeadAfterALoad()
    {
        StartNewGame();
        var m4 = Find<M4>("M4");
        Run("mouse 140 1");
        Place(125);
        Shoot(1, 130, 1);
        Assert.Equal(0.7f, m4.GetHpPercent(), 3);
        Assert.True(Plays(AnimatorOf(m4), "Injured"));
        Shoot(3, 130, 1);
        Assert.True(m4.isDead);
        Assert.True(Plays(AnimatorOf(m4), "Dead0"));
        Place(127);
        Run("hold D 60");
        Assert.False(Player.dead);
        UseMachine(30);
        ContinueGame();

        m4 = Find<M4>("M4");
        Assert.True(m4.isDead);
        Place(127);
        Run("mouse 140 1", "hold D 60");
        Assert.False(Player.dead);
    }

    [Fact]
    public void TerminalWakesTheBossWhichFightsUntilItDies()
    {
        StartNewGame();
        var m5 = Find<M5>("M5");
        // The boss walls are found as active objects only while the fight runs: absent before
        // waking, and gone again once the boss dies or kills the player.
        Assert.Null(GameObject.Find("LeftWall"));
        WakeBoss(m5);
        Assert.NotNull(GameObject.Find("LeftWall"));
        Run("wait 0.5");
        Assert.Equal(MonsterState.Chase, m5.state);
        Assert.NotNull(GameObject.Find("BossHp"));
        Assert.True(m5.transform.position.x < 180);

        Run("down Mouse1", "wait 0.5");
        // Each shot aims again at the boss's current x at height 1.6; five hits kill it.
        for (int i = 0; i < 5; i++)
            Run($"mouse {m5.transform.position.x} 1.6", "press Mouse0", "wait 0.3");
        Run("up Mouse1");
        Run("wait 4");
        Assert.True(m5.isDead);
        Assert.Null(GameObject.Find("BossHp"));
        Assert.Null(GameObject.Find("LeftWall"));
        Assert.Null(GameObject.Find("RightWall"));
    }

    [Fact]
    public void BossRollsAcrossTheRoom()
    {
        StartNewGame();
        var m5 = Find<M5>("M5");
        WakeBoss(m5);
        string attack = null;
        // Steps through up to 20 attacks until the roll, Attack2, starts; the boss then covers
        // more than 4 units in 1.5 s.
        for (int i = 0; i < 20 && attack != "Attack2"; i++)
            attack = NextAttack(m5);
        float from = m5.transform.position.x;
        Run("wait 1.5");
        Assert.True(from - m5.transform.position.x > 4);
    }

    [Fact]
    public void BossKillingThePlayerOpensTheWalls()
    {
        StartNewGame();
        var m5 = Find<M5>("M5");
        WakeBoss(m5);
        Run("wait 10");
        Assert.True(Player.dead);
        Assert.Null(GameObject.Find("LeftWall"));
        Assert.Null(GameObject.Find("RightWall"));
    }

    [Theory]
    [InlineData("Trap1")]
    [InlineData("Trap2")]
    public void TrapExecutesThePlayerInItsAttackWindow(string name)
    {
        StartNewGame();
        var trap = Find<Trap>(name);
        Place(trap.transform.position.x, trap.transform.position.y);
        // For up to 300 steps the player must stay alive while the trap is not checking; once
        // doTrapCheck is set, 0.1 s is enough to kill him.
        for (int i = 0; i < 300 && !trap.doTrapCheck; i++)
        {
            Assert.False(Player.dead);
            Host.Step();
        }
        Run("wait 0.1");
        Assert.True(Player.dead);
        Assert.Equal(name + "Card", KillCard());
        Run("wait 3");
        Assert.NotNull(GameObject.Find("KillCard"));
    }

    private static void TakeDoorCard()
    {
        Place(19);
        Run("press E", "wait 1");
    }

    private static void WakeBoss(M5 m5)
    {
        // The mouse at 185 turns the player right toward the boss before E is pressed at 170.
        Run("mouse 185 1");
        Place(170);
        Run("press E");
        Assert.True(Plays(AnimatorOf(m5), "Down"));
        Run("wait 1.6");
    }

    /// <summary>Aims (right mouse held) at a point and fires single shots.</summary>
    private static void Shoot(int shots, float x, float y)
    {
        // Waits half a second with the right button held before moving the mouse, then fires each
        // shot 0.3 s apart.
        Run("down Mouse1", "wait 0.5", $"mouse {x} {y}");
        for (int i = 0; i < shots; i++)
            Run("press Mouse0", "wait 0.3");
        Run("up Mouse1");
    }

    /// <summary>Runs frames until the monster's animator enters an attack state; returns the state.</summary>
    private static string NextAttack(SimpleMonster monster)
    {
        var animator = AnimatorOf(monster);
        // Tries up to 600 steps and returns null if no attack starts. Requiring normalizedTime 0
        // means the state's first frame, so a call made during an attack waits for the next one
        // instead of returning the running one.
        for (int i = 0; i < 600; i++)
        {
            Host.Step();
            var attack = new[] { "Attack0", "Attack1", "Attack2" }.FirstOrDefault(a => Plays(animator, a));
            if (attack != null && animator.GetCurrentAnimatorStateInfo(0).normalizedTime == 0) return attack;
        }
        return null;
    }

    /// <summary>
    /// First throws when no sound has that clip name, so a wrong name fails the test.
    /// </summary>
    private static bool Playing(WorldAudio audio, string clip) => audio.worldSounds.First(s => s.clipName == clip).volume2D.source.isPlaying;

    private static string KillCard()
    {
        var card = typeof(UI_KillDisplayPage).GetField("killCard", BindingFlags.Instance | BindingFlags.NonPublic);
        // killCard is a private instance field read by reflection; if it is renamed, GetField
        // returns null and this line throws.
        return ((Image)card.GetValue(Find<UI_KillDisplayPage>())).sprite.name;
    }
}
