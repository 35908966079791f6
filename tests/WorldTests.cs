using System.Linq;
using System.Reflection;
using Spine.Unity;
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
        SaveAtMachine();
        ContinueGame();

        Assert.True(Find<AutoDoor>("AutoDoor").opening);
        Assert.Equal(2.5f, Find<AutoDoor>("AutoDoor").door.localPosition.y, 3);
        Assert.Equal(1, Find<Elevator>("Elevator").currentLevel);
        Assert.Equal(5, Find<PlatformController>("Platform").transform.position.y, 3);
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
        Assert.Equal(5, Player.transform.position.y, 2);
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
        Run("press S");
        float lowest = platform.position.y;
        for (int i = 0; i < 300; i++)
        {
            Host.Step();
            lowest = Mathf.Min(lowest, platform.position.y);
        }
        Assert.True(lowest > 3);
        Assert.Equal(5, platform.position.y, 3);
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
        Run("mouse 10 1");
        Shoot(1);
        Place(20);
        Assert.False(animator.GetBool("Up"));
        Place(30);
        Assert.True(animator.GetBool("Up"));
        Exit<MachineAnimStateUp>(animator);
        Run("press E");
        Assert.True(animator.GetBool("Use"));
        Exit<SaveMachine_AnimStateSave>(animator);
        Place(39);
        Assert.True(animator.GetBool("Down"));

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
        Attack(m1);
        Assert.Equal("Hp50", Find<Image>("Hp").sprite.name);
        Attack(m1);
        Attack(m1);
        Exit<AnimStateKilled>(AnimatorOf(Player));
        Run("wait 2");
        StateUpdate<AnimStateExecute>(AnimatorOf(m1), 1.1f);
        Run("wait 2");

        Assert.True(Player.dead);
        Assert.True(AnimatorOf(m1).GetBool("Execute"));
        Assert.Equal(GameUI.Pages.KillDisplay, GameUI.Instance.uiState);
        Assert.Equal("M1Card", KillCard());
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
        Exit<MonsterAnimStateAttack>(animator);
        Run("wait 0.9");
        Assert.False(animator.GetBool("Attack0"));
        Run("wait 0.2");
        Assert.True(animator.GetBool("Attack0"));
    }

    [Theory]
    [InlineData(1.3f, 0.7f, "Dead0")]
    [InlineData(1.6f, 0.4f, "Dead1")]
    public void ShotHurtsByBodyPartAndTheMonsterStaysDeadAfterALoad(float aimY, float hpLeft, string dead)
    {
        StartNewGame();
        var m1 = Find<M1>("M1");
        Run("mouse 80 1");
        Place(63);
        Shoot(1, aimY);
        Assert.Equal(hpLeft, m1.GetHpPercent(), 3);
        Shoot(4, aimY);
        SaveAtMachine();
        ContinueGame();

        m1 = Find<M1>("M1");
        Assert.True(m1.isDead);
        Assert.True(AnimatorOf(m1).GetBool(dead));
    }

    [Fact]
    public void AMonsterLoadedFromASaveFacesTheWayItWasSaved()
    {
        StartNewGame();
        Find<M1>("M1").Flip();
        SaveAtMachine();
        ContinueGame();

        var m1 = Find<M1>("M1");
        Assert.Equal(1, m1.faceDir);
        Assert.Equal(1, m1.GetComponentInChildren<Spine.Unity.SkeletonMecanim>().Skeleton.ScaleX);
        Assert.True(m1.transform.Find("Attack0").localPosition.x > 0);
    }

    [Fact]
    public void KnifeInjuresTheMonsterOnce()
    {
        StartNewGame();
        var m1 = Find<M1>("M1");
        Run("mouse 80 1");
        Place(68.6f);
        Run("press Mouse0");
        GameObject.Find("CombatVisual").SendMessage("CloseCombat");
        Assert.True(AnimatorOf(m1).GetBool("Injured"));
        Assert.Equal(0.7f, m1.GetHpPercent(), 3);
    }

    [Fact]
    public void M6SwoopsOntoThePlayer()
    {
        StartNewGame();
        var m6 = Find<M6>("M6");
        Place(111);
        NextAttack(m6);
        float from = m6.transform.position.x;
        m6.transform.Find("visual").SendMessage("Attack0Begin");
        Run("wait 0.8");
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
        Assert.True(AnimatorOf(Find<M4>("M4")).GetBool("Execute"));
        Assert.Equal("M4Card", KillCard());
    }

    [Fact]
    public void M4TakesShotsAndDiesHarmless()
    {
        StartNewGame();
        var m4 = Find<M4>("M4");
        Run("mouse 140 1");
        Place(125);
        Shoot(1);
        Assert.Equal(0.7f, m4.GetHpPercent(), 3);
        Assert.True(AnimatorOf(m4).GetBool("Injured"));
        Shoot(3);
        Assert.True(m4.isDead);
        Assert.True(AnimatorOf(m4).GetBool("Dead0"));
        Run("hold D 60");
        Assert.False(Player.dead);
    }

    [Fact]
    public void TerminalWakesTheBossWhichFightsUntilItDies()
    {
        StartNewGame();
        var m5 = Find<M5>("M5");
        Assert.Null(GameObject.Find("LeftWall"));
        WakeBoss(m5);
        Assert.NotNull(GameObject.Find("LeftWall"));
        Run("wait 0.5");
        Assert.Equal(MonsterState.Chase, m5.state);
        Assert.NotNull(GameObject.Find("BossHp"));
        Assert.True(m5.transform.position.x < 180);

        Shoot(5, 1.6f);
        Run("wait 4");
        Assert.True(m5.isDead);
        Assert.Null(GameObject.Find("BossHp"));
        Assert.False(m5.leftCollider.activeSelf || m5.rightCollider.activeSelf);
    }

    [Fact]
    public void BossRollsAcrossTheRoom()
    {
        StartNewGame();
        var m5 = Find<M5>("M5");
        WakeBoss(m5);
        for (int i = 0; i < 20 && NextAttack(m5) != "Attack2"; i++) Exit<MonsterAnimStateAttack>(AnimatorOf(m5));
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
        for (int i = 0; i < 3; i++) Attack(m5);
        Assert.True(Player.dead);
        Assert.Null(GameObject.Find("LeftWall"));
        Assert.Null(GameObject.Find("RightWall"));
    }

    [Theory]
    [InlineData("Trap1", false, true)]
    [InlineData("Trap2", false, false)]
    [InlineData("Trap2", true, true)]
    public void TrapExecutesThePlayerInItsAttackWindow(string name, bool openWindow, bool executed)
    {
        StartNewGame();
        var trap = Find<Trap>(name);
        Place(trap.transform.position.x);
        if (openWindow) trap.transform.Find("visual").SendMessage("Attack0Begin");
        Run("wait 0.5");
        Assert.Equal(executed, Player.dead);
        if (executed) Assert.Equal(name + "Card", KillCard());
    }

    private static void TakeDoorCard()
    {
        Place(19);
        Run("press E", "wait 1");
    }

    private static void SaveAtMachine()
    {
        UseMachine<SaveMachine_AnimStateSave>("SaveMachine", 30);
        Host.Step();
    }

    private static void WakeBoss(M5 m5)
    {
        Run("mouse 185 1");
        Place(170);
        Run("press E");
        Assert.True(AnimatorOf(m5).GetBool("Down"));
        Exit<M5AnimStateDown>(AnimatorOf(m5));
    }

    /// <summary>Aims (right mouse held) and fires single shots, the gun bone at the given height.</summary>
    private static void Shoot(int shots, float aimY = 1.3f)
    {
        Player.GetComponentInChildren<SkeletonMecanim>().Skeleton.FindBone("pistolAimTarget").Y = aimY;
        Input.SetKey(KeyCode.Mouse1, true);
        Run("wait 0.5");
        for (int i = 0; i < shots; i++)
        {
            Run("press Mouse0");
            Exit<AnimStateShoot>(AnimatorOf(Player));
            Run("wait 0.3");
        }
        Input.SetKey(KeyCode.Mouse1, false);
        Host.Step();
    }

    /// <summary>Runs frames until the monster starts an attack; returns the attack's trigger.</summary>
    private static string NextAttack(SimpleMonster monster)
    {
        var animator = AnimatorOf(monster);
        for (int i = 0; i < 600; i++)
        {
            Host.Step();
            var attack = new[] { "Attack0", "Attack1", "Attack2" }.FirstOrDefault(animator.GetBool);
            if (attack == null) continue;
            animator.ResetTrigger(attack);
            return attack;
        }
        return null;
    }

    /// <summary>An attack played through: its window opened and closed by the animation events, then the state's exit.</summary>
    private static void Attack(SimpleMonster monster)
    {
        string attack = NextAttack(monster);
        var events = monster.transform.Find("visual").gameObject;
        events.SendMessage(attack + "Begin");
        Run("wait 0.2");
        events.SendMessage(attack + "End");
        Exit<MonsterAnimStateAttack>(AnimatorOf(monster));
    }

    private static Animator AnimatorOf(Component owner) => owner.GetComponentInChildren<Animator>();

    private static bool Playing(WorldAudio audio, string clip) => audio.worldSounds.First(s => s.clipName == clip).volume2D.source.isPlaying;

    private static string KillCard()
    {
        var card = typeof(UI_KillDisplayPage).GetField("killCard", BindingFlags.Instance | BindingFlags.NonPublic);
        return ((Image)card.GetValue(Find<UI_KillDisplayPage>())).sprite.name;
    }
}
