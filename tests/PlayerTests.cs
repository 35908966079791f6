/*
 * Exercises the player through scripted input: movement and slopes, jump timing windows, fall
 * damage, shooting and reloading, the knife, hurt and death, body fluid and medicines, pickups and
 * their save records, and the supply box. Small properties fetch components from Player or UI
 * objects by name on each access, and Hp reads the value back through a fresh PlayerSave. Ammo
 * asserts go through the ClipBullets and LeftBullets texts. The numbers used fit a bullet total
 * that includes the clip, with LeftBullets showing the total minus the clip: 191 in all with 11 in
 * the clip shows 180.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's jobs: movement, shooting, the other actions, hurt and death, body fluid, pickups and the supply box.</summary>
public class PlayerTests : GameTest
{
    private static PlayerController Controller => Player.GetComponent<PlayerController>();
    private static PlayerInteractive Interactive => Player.GetComponent<PlayerInteractive>();
    private static Inventory Inventory => Player.GetComponent<Inventory>();
    private static Animator Animator => Interactive.combatAnimator;
    private static Spine.Skeleton Skeleton => Player.GetComponentInChildren<Spine.Unity.SkeletonMecanim>().Skeleton;

    private static string Text(string name) => Find<TextMeshProUGUI>(name).text;

    private static string HpSprite => Find<Image>("Hp").sprite.name;

    private static float MarkHeight(string name) => ((RectTransform)Find<CanvasGroup>(name).transform).anchoredPosition.y;

    private static ItemSO Item(ItemUniqueType type) => Saves.Instance.GetItemSO(type);

    private static float Hp()
    {
        // HP is read by saving the player into a new PlayerSave and taking its hp field, so it is
        // the value a save would store.
        var save = new PlayerSave();
        Player.Save(ref save, true, false);
        return save.hp;
    }

    /// <summary>Aims with the right mouse button held, shoots once, and lets the shot's state end.</summary>
    private static void Shoot()
    {
        // The 0.3 s wait with the right button down comes before the left click, so the shot is
        // fired while aiming.
        Run("down Mouse1", "wait 0.3", "press Mouse0", "up Mouse1", "wait 0.1");
    }

    [Fact]
    public void MovementRunsBacksJumpsRollsAndStopsAtTerrain()
    {
        StartNewGame();
        Run("mouse 10 1", "hold D 60");
        Assert.Equal(1, Controller.faceDir);
        Assert.Equal(3f, Player.transform.position.x, 0.1f);
        // Still facing right toward the mouse, holding A only carries the player back from 3 to 1.
        Run("hold A 60");
        Assert.Equal(1f, Player.transform.position.x, 0.1f);
        Run("press Space", "wait 0.3");
        Assert.True(Player.transform.position.y > 1);
        // After landing, the roll halves the hit collider height from 1.8 to 0.9 and leaves 2/3 of
        // the energy; half a second later the collider is full height again and the roll has
        // carried the player from 1 to 3.
        Run("wait 0.5", "press LeftShift");
        Assert.Equal(0f, Player.transform.position.y, 0.01f);
        Assert.True(Controller.isRolling);
        Assert.Equal(0.9f, Player.hitCollider.size.y);
        Assert.Equal(2 / 3f, Player.energy, 0.01f);
        Run("wait 0.5");
        Assert.Equal(1.8f, Player.hitCollider.size.y);
        Assert.Equal(3f, Player.transform.position.x, 0.1f);
        float door = Find<BoxCollider2D>("Door").bounds.min.x;
        Place(door - 3);
        // Walking into the door stops the player 0.3 short of its left edge; with the mouse at x 0
        // behind him he turns round, and the skeleton is mirrored with ScaleX -1.
        Run("hold D 60", "mouse 0 1");
        Assert.Equal(door - 0.3f, Player.transform.position.x, 0.01f);
        Assert.Equal(-1, Controller.faceDir);
        Assert.Equal(-1, Skeleton.ScaleX);
    }

    [Fact]
    public void TheRampCarriesThePlayerUpAlongItsSlopeAndDownItWithoutLeavingIt()
    {
        StartNewGame();
        Run("mouse -10 1", "hold A 1");
        // One flat step is read as the negated x, so this reading holds only if the player starts
        // at x 0.
        float flatStep = -Player.transform.position.x;
        Run("hold A 59", "wait 0.5");
        var position = Player.transform.position;
        Assert.True(position.x > -2.9f);
        // his front foot meets the 30 degree ramp at x -1.24
        Assert.Equal((-1.24f - position.x) * Mathf.Tan(30 * Mathf.Deg2Rad), position.y, 0.02f);
        // A second later y has not changed, so the player stands on the slope without sliding.
        Run("wait 1");
        Assert.Equal(position.y, Player.transform.position.y, 0.001f);
        // a step up the slope goes as far along it as a step on the flat
        Run("hold A 1");
        Assert.Equal(flatStep * Mathf.Cos(30 * Mathf.Deg2Rad), position.x - Player.transform.position.x, 0.002f);

        // Console output is captured during the walk back down so the test can check that nothing
        // containing Gap was logged; the original writer is restored before the asserts, and y 0
        // at the end shows the player reached the flat floor.
        var console = System.Console.Out;
        var log = new StringWriter();
        System.Console.SetOut(log);
        Run("mouse 10 1", "hold D 60");
        System.Console.SetOut(console);
        Assert.DoesNotContain("Gap", log.ToString());
        Assert.Equal(0f, Player.transform.position.y, 0.001f);
    }

    [Fact]
    public void APlayerSunkIntoTheFloorWalksOutOfIt()
    {
        StartNewGame();
        Place(10, -0.3f);
        Run("mouse 20 1", "hold D 30");
        Assert.True(Player.transform.position.x > 11);
    }

    [Fact]
    public void ARollIsRefusedAtNoEnergyUntilItComesBack()
    {
        StartNewGame();
        Run("mouse 10 1");
        // Rolls until energy reaches 0, with 6 tries as a cap; the next roll is refused, and a
        // second later there is energy for one more.
        for (int i = 0; i < 6 && Player.energy > 0; i++)
            Run("press LeftShift", "wait 0.3");
        Run("press LeftShift");
        Assert.False(Controller.isRolling);
        Run("wait 1", "press LeftShift");
        Assert.True(Controller.isRolling);
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(3, false)]
    public void AJumpIsAllowedForCoyoteFramesAfterLeavingALedge(int framesOff, bool jumps)
    {
        StartNewGame();
        Place(Find<BoxCollider2D>("Ledge").bounds.max.x - 1, 6);
        Run("mouse 50 6", "down D");
        // Steps to the first frame off the ledge, then framesOff - 1 more, so framesOff counts
        // airborne frames before Space: 1 is inside the coyote window and 3 is past it; upward
        // velocity right after the press shows the jump was taken.
        while (Controller.IsGrounded())
            Host.Step();
        for (int i = 1; i < framesOff; i++)
            Host.Step();
        Run("press Space");
        Assert.Equal(jumps, Controller.velocity.y > 0);
    }

    [Theory]
    [InlineData(5, true)]
    [InlineData(15, false)]
    public void AJumpPressedBeforeLandingIsBufferedForTenFrames(int framesBefore, bool jumps)
    {
        StartNewGame();
        Place(20, 2);
        // Falling velocity is negative, so the loop stops once the height projected framesBefore
        // frames ahead, at 60 steps a second, reaches 0; at -6 units/s and 5 frames it stops when
        // y ≤ 0.5. Any upward velocity in the next 20 steps counts as the buffered jump.
        while (Player.transform.position.y + Controller.velocity.y * framesBefore / 60f > 0)
            Host.Step();
        Run("press Space");
        bool jumped = false;
        for (int i = 0; i < 20; i++)
        {
            Host.Step();
            jumped |= Controller.velocity.y > 0;
        }
        Assert.Equal(jumps, jumped);
    }

    /// <summary>
    /// Rows fit no damage at 4.5 m and a linear loss up to all 10 HP at 10 m: 7.5 m is halfway and
    /// leaves 5, while 12 m leaves 0 and sets dead.
    /// </summary>
    [Theory]
    [InlineData(4.5f, 10f)]
    [InlineData(7.5f, 5f)]
    [InlineData(12f, 0f)]
    public void AFallHurtsFromFiveMetresAndKillsFromTen(float height, float hpLeft)
    {
        StartNewGame();
        Place(10, height);
        Run("wait 2");
        Assert.Equal(hpLeft, Hp(), 1);
        Assert.Equal(hpLeft == 0, Player.dead);
    }

    [Fact]
    public void AnAimedShotHitsAMonsterAndDropsTheClip()
    {
        StartNewGame();
        Place(65);
        Run("mouse 80 1.3", "down Mouse1", "wait 0.3");
        Assert.Equal("AimingCrosshair", Find<Image>("Crosshair").sprite.name);
        Run("down Mouse0");
        Assert.Single(Object.FindObjectsOfType<Bullet>());
        Assert.Single(Object.FindObjectsOfType<BulletTracer>());
        Assert.Equal(0.7f, Find<M1>("M1").GetHpPercent(), 3);
        // One aimed shot takes 30% of M1's HP and one bullet from the clip, while LeftBullets
        // stays at 180.
        Assert.Equal("11", Text("ClipBullets"));
        Assert.Equal("180", Text("LeftBullets"));
    }

    [Theory]
    [InlineData(false, "11")]
    [InlineData(true, "15")]
    public void AHeldTriggerRepeatsOnlyAGunThatCanRepeat(bool rifle, string clipLeft)
    {
        StartNewGame();
        Run("mouse 10 1.3");
        // Picking up the rifle selects it; under the held trigger the rifle drains its clip, while
        // the pistol fires once and goes from 12 to 11.
        if (rifle)
            Run("hold D 50", "press E", "wait 0.5");
        Run("down Mouse1", "wait 0.3", "hold Mouse0 120");
        Assert.Equal(clipLeft, Text("ClipBullets"));
    }

    [Fact]
    public void AShotFacingLeftGoesDownToWhereTheMouseAims()
    {
        StartNewGame();
        Place(10);
        // The mouse starts left of the player so he faces left, then moves to (6, 0) once aiming;
        // the tracer ends near the floor between x 5 and 7.
        Run("mouse 0 1.3", "down Mouse1", "wait 0.3", "mouse 6 0", "down Mouse0");
        var tracer = Find<BulletTracer>().transform;
        Run("wait 0.2");
        Assert.Equal(0f, tracer.position.y, 0.05f);
        Assert.InRange(tracer.position.x, 5f, 7f);
    }

    [Fact]
    public void AWallStopsAShot()
    {
        StartNewGame();
        float door = Find<BoxCollider2D>("Door").bounds.min.x;
        var monster = Find<M1>("M1");
        // The monster stands 1.5 past the door and the player 3 before it, so the door lies
        // between them; the bullet is spent, yet M1 keeps full HP.
        monster.transform.position = new Vector3(door + 1.5f, 0);
        Place(door - 3);
        Run("mouse 40 1.3");
        Shoot();
        Assert.Equal("11", Text("ClipBullets"));
        Assert.Equal(1f, monster.GetHpPercent());
    }

    [Fact]
    public void AnEmptyClipFiresNothingWithAutoReloadOff()
    {
        StartNewGame();
        Interactive.Set("autoReload", false);
        Inventory.gunClipBulletCountDictionary[(GunSO)Item(ItemUniqueType.Gun_Pistol)] = 0;
        Run("mouse 10 1.3");
        Shoot();
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        Assert.False(Plays(Animator, "Reload"));
    }

    [Fact]
    public void AnEmptyClipReloadsByItself()
    {
        StartNewGame();
        Run("mouse 10 1.3");
        // Twelve shots empty the clip and the thirteenth starts a reload instead; afterwards 168
        // is the 180 left after twelve shots less the 12 loaded.
        for (int i = 0; i < 12; i++)
            Shoot();
        Assert.Equal("0", Text("ClipBullets"));
        Shoot();
        Assert.True(Plays(Animator, "Reload"));
        Run("wait 1");
        Assert.Equal("12", Text("ClipBullets"));
        Assert.Equal("168", Text("LeftBullets"));
    }

    /// <summary>
    /// Rows: a full clip of 12 is refused; 5 in the clip with a total of 5 leaves nothing outside
    /// the clip to load, so it is refused too; 5 with 100 reloads.
    /// </summary>
    [Theory]
    [InlineData(12, 192, false)]
    [InlineData(5, 5, false)]
    [InlineData(5, 100, true)]
    public void AReloadIsRefusedWithAFullClipOrNoBulletsLeft(int clip, int bullets, bool reloads)
    {
        StartNewGame();
        Inventory.gunClipBulletCountDictionary[(GunSO)Item(ItemUniqueType.Gun_Pistol)] = clip;
        Inventory.bulletCountDictionary[(BulletSO)Item(ItemUniqueType.Bullet_Pistol)] = bullets;
        Run("press R");
        Assert.Equal(reloads, Plays(Animator, "Reload"));
    }

    [Fact]
    public void ReloadSwitchInjectionFlashlightAndZoomDoTheirWork()
    {
        StartNewGame();
        Run("mouse 10 1.3");
        Shoot();
        Run("press R", "wait 1");
        Assert.Equal("12", Text("ClipBullets"));
        Assert.Equal("179", Text("LeftBullets"));

        Run("hold D 50", "press E", "wait 0.5", "press Alpha1", "wait 1");
        Assert.Equal(ItemUniqueType.Gun_Pistol, Interactive.selectedGun.uniqueType);
        // After Alpha1 selects the pistol, SecondaryMark rests at height 20 and MainMark at 0; the
        // hard-landing test expects the reverse pair after Alpha2.
        Assert.Equal(20f, MarkHeight("SecondaryMark"), 0.01f);
        Assert.Equal(0f, MarkHeight("MainMark"), 0.01f);

        Place(10, 8);
        Run("wait 2", "press F", "wait 1");
        Assert.Equal(7f, Hp(), 1);
        Assert.Equal("2", Text("Medicines"));

        var flashlight = Player.transform.Find("Flashlight").GetComponent<Light>();
        Run("press T", "wait 0.3");
        Assert.Equal(0.8f, flashlight.intensity, 0.01f);
        Run("press T", "wait 0.3");
        Assert.False(flashlight.gameObject.activeSelf);

        Run("down Q", "wait 1");
        Assert.Equal(1f, Camera.main.orthographicSize, 0.01f);
        Assert.Equal(Player.transform.position.x, Camera.main.transform.position.x, 0.1f);
    }

    [Fact]
    public void ASwitchCutShortByAHardLandingLeavesTheWeaponMarksWhereTheyRest()
    {
        StartNewGame();
        Run("mouse 10 1.3", "hold D 50", "press E", "wait 1");
        Place(10, 7);
        // Steps until landing is about 10 frames away, so the Alpha1 switch starts during the
        // fall; Alpha2 after the switch ends must still leave the marks at their resting heights.
        while (Player.transform.position.y + Controller.velocity.y * 10 / 60f > 0)
            Host.Step();
        Run("press Alpha1");
        while (Interactive.isSwitchingWeapon)
            Host.Step();
        Run("press Alpha2", "wait 1");
        Assert.Equal(0f, MarkHeight("SecondaryMark"), 0.01f);
        Assert.Equal(20f, MarkHeight("MainMark"), 0.01f);
    }

    [Fact]
    public void TheKnifeHitsAndInjuresEachMonsterInItsAreaOnceASwingAndCostsEnergy()
    {
        StartNewGame();
        var m1 = Find<M1>("M1");
        var m2 = Find<M2>("M2");
        m2.transform.position = new Vector3(70.3f, 0);
        Place(69);
        Run("mouse 80 1", "press Mouse0");
        // The swing costs energy at once, leaving 0.75; after 0.3 s both monsters in reach have
        // lost 30%, and a second swing takes each to 0.4, one hit per swing.
        Assert.Equal(0.75f, Player.energy, 0.01f);
        Run("wait 0.3");
        Assert.Equal(0.7f, m1.GetHpPercent(), 3);
        Assert.Equal(0.7f, m2.GetHpPercent(), 3);
        Assert.True(Plays(AnimatorOf(m1), "Injured"));

        Run("wait 0.3", "press Mouse0", "wait 0.6");
        Assert.Equal(0.4f, m1.GetHpPercent(), 3);
        Assert.Equal(0.4f, m2.GetHpPercent(), 3);
    }

    [Fact]
    public void HurtChangesTheHpSpriteAndSkinAndDeathShowsTheKillCardUntilRRestarts()
    {
        StartNewGame();
        Run("mouse 10 1", "hold D 50", "press E");
        Place(10, 8);
        Run("wait 2");
        Assert.Equal("Hp25", HpSprite);
        Assert.Equal("Damaged", Skeleton.Skin.Name);
        Place(10, 9);
        Run("wait 3");
        Assert.Equal("Dead", HpSprite);
        Assert.Equal(GameUI.Pages.KillDisplay, GameUI.Instance.uiState);
        Assert.Equal("FallDeadCard", Find<Image>("KillCard").sprite.name);
        Assert.Equal(1f, Find<CanvasGroup>("Restart").alpha);
        // R restarts with full HP of 10 and keeps the rifle that was picked up before the death in
        // gun slot 1.
        Run("press R", "wait 1");
        Assert.Equal(GameUI.Pages.None, GameUI.Instance.uiState);
        Assert.Equal(10f, Hp());
        Assert.Equal("Hp75", HpSprite);
        Assert.Equal(ItemUniqueType.Gun_Rifle, Inventory.gunSlots[1].uniqueType);
    }

    [Fact]
    public void BodyFluidFillsOverTimeAndGivesAMedicineWhenFull()
    {
        StartNewGame();
        // Three injections use up the 3 medicines a new game starts with.
        for (int i = 0; i < 3; i++)
            Run("press F", "wait 1");
        Assert.Equal("0", Text("Medicines"));
        // With the fill time set to 2 s, 0.5 s adds 0.5 / 2 = 0.25 to the shader's _Percent; after
        // 2.1 s in all the bar has filled, a medicine is added and the fluid starts again near 0.
        Player.bodyFluidIncreaseToFullTime = 2;
        float start = Player.bodyFluid;
        Run("wait 0.5");
        Assert.Equal(start + 0.25f, Find<RawImage>("BodyFluid").material.GetFloat("_Percent"), 0.01f);
        Run("wait 1.6");
        Assert.Equal("1", Text("Medicines"));
        Assert.True(Player.bodyFluid < 0.1f);
    }

    [Fact]
    public void PickupsGoIntoTheInventoryAndAreRecordedAsCollected()
    {
        StartNewGame();
        Run("mouse 30 1", "hold D 50", "press E");
        Assert.Equal(ItemUniqueType.Gun_Rifle, Inventory.gunSlots[1].uniqueType);
        Assert.Equal(ItemUniqueType.Gun_Rifle, Interactive.selectedGun.uniqueType);
        Assert.Equal(150, Inventory.GetCount(Item(ItemUniqueType.Bullet_Rifle)));
        Assert.Equal("Gun_Rifle", Text("PickupDisplay.nameText"));
        Assert.False(Find<WorldItem>("Rifle").visualRnder.gameObject.activeSelf);

        Place(19);
        Run("press E", "press Tab", "wait 0.5");
        Assert.Equal("x1", Text("PickupDisplay.countText"));
        Assert.Contains(Object.FindObjectsOfType<UI_IconDisplay>(), icon => icon.name == "ACard");
        Run("press Tab", "wait 0.5");

        Place(21);
        Run("press E", "wait 0.5");
        Assert.Equal(GameUI.Pages.ItemDisplay, GameUI.Instance.uiState);
        Assert.Equal("ID Card 01", Text("ItemName"));
        Assert.True(Inventory.Has((ValuableSO)Item(ItemUniqueType.ID_Card01)));

        // By the time it is read, the save file under dataPath holds each pickup as an item line
        // with a collected count of 1.
        string save = File.ReadAllText(Path.Combine(dataPath, "saves", "save0.sav"));
        Assert.Contains("item,lab.rifle,1", save);
        Assert.Contains("item,lab.acard,1", save);
        Assert.Contains("item,lab.idcard,1", save);
    }

    [Fact]
    public void TheSupplyBoxRefillsEveryHeldGunThenRefusesForAWhile()
    {
        StartNewGame();
        Run("mouse 10 1.3");
        Shoot();
        Run("hold D 50", "press E", "wait 0.5");
        Shoot();
        Place(5);
        Run("press E");
        // The box refills the pistol to 192 and the rifle to 150, the totals each had before its
        // one shot.
        Assert.Equal(192, Inventory.GetCount(Item(ItemUniqueType.Bullet_Pistol)));
        Assert.Equal(150, Inventory.GetCount(Item(ItemUniqueType.Bullet_Rifle)));
        Assert.Equal("Refill Bullets", Text("MessageDisplay.messageText"));
        // A rifle shot then drops it to 149 and E at the box is refused; 2.5 s later the box
        // refills it again.
        Shoot();
        Run("press E");
        Assert.Equal(149, Inventory.GetCount(Item(ItemUniqueType.Bullet_Rifle)));
        Run("wait 2.5", "press E");
        Assert.Equal(150, Inventory.GetCount(Item(ItemUniqueType.Bullet_Rifle)));
    }

    [Fact]
    public void TheInventoryCapsMedicineAndRefillsAGunPickedUpAgain()
    {
        StartNewGame();
        var rifle = (GunSO)Item(ItemUniqueType.Gun_Rifle);
        // After one pickup and 20 spent, the rifle's own count is 10 and its bullets 130; picking
        // it up again restores the bullets to 150 and leaves the count at 10.
        Inventory.Add(rifle);
        Inventory.CostBullet(rifle, 20);
        Assert.Equal(10, Inventory.GetCount(rifle));
        Assert.Equal(130, Inventory.GetCount(rifle.bulletSO));
        Inventory.Add(rifle);
        Assert.Equal(10, Inventory.GetCount(rifle));
        Assert.Equal(150, Inventory.GetCount(rifle.bulletSO));
        // A new game holds 3 medicines, so adding 4 would make 7; the count stops at 5.
        Inventory.Add(Item(ItemUniqueType.Medicine0), 4);
        Assert.Equal(5, Inventory.GetCount(Item(ItemUniqueType.Medicine0)));
    }
}
