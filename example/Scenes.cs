/*
 * Builds every scene of the game in code rather than loading authored scene files. Register maps
 * each SingleSceneIndex to a builder. Each builder creates GameObjects, adds components, and wires
 * their fields through chained Set calls and plain assignments. It also gives each animated object
 * a RuntimeAnimatorController assembled from states, triggers and events. The gameplay and map
 * builders read items through Saves.Instance, so they depend on the Saves that BuildEngine fills
 * with one ItemSO per ItemUniqueType. The layer constants and the helpers in the last region are
 * shared by every builder, so positions and collision masks in different scenes agree.
 */
using System;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's scenes as data: one builder per SingleSceneIndex makes the objects the scene holds, with their
/// serialized fields set, and calls the set-up methods the editor would have called. Sprites and clips are
/// blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers turn into masks as 1 &lt;&lt; layer. For example, PlayerLayer 7 gives 128,
    /// MonsterLayer 8 gives 256, and their union (1 &lt;&lt; PlayerLayer) | (1 &lt;&lt;
    /// MonsterLayer) is 384, the mask used by doors, the elevator and its platform.
    /// </summary>
    public const int TerrainLayer = 6, PlayerLayer = 7, MonsterLayer = 8, TriggerLayer = 9, CameraAreaLayer = 10, DamageAreaLayer = 11;

    /// <summary>
    /// Registers exactly seven builders, one per SingleSceneIndex member named here; a scene index
    /// not listed gets no builder from this class.
    /// </summary>
    public static void Register()
    {
        Register(SingleSceneIndex.Engine, BuildEngine);
        Register(SingleSceneIndex.MainMenu, BuildMainMenu);
        Register(SingleSceneIndex.GamePlay, BuildGamePlay);
        Register(SingleSceneIndex.OriginalLab0, BuildOriginalLab0);
        Register(SingleSceneIndex.OriginalLab1, BuildOriginalLab1);
        Register(SingleSceneIndex.Home0, BuildHome0);
        Register(SingleSceneIndex.Home1, BuildHome1);
    }

    /// <summary>
    /// The enum value is passed both as its int and as its member name, so the builder for
    /// SingleSceneIndex.Home0 is registered under the name "Home0".
    /// </summary>
    private static void Register(SingleSceneIndex index, Action build) => SceneManager.RegisterBuilder((int)index, index.ToString(), build);

    #region Engine

    /// <summary>
    /// Only the two names ending in "BGM" become looping music in BuildEngine; every other name
    /// becomes a one-shot sound effect.
    /// </summary>
    private static readonly string[] uiSoundNames =
    {
        "button", "mainMenuBGM", "originalLabBGM", "pcStart", "pcEnd", "saveMachine0", "saveMachine1", "supplyBox",
        "elevatorPanel", "cameraZoomIn", "cameraZoomOut", "itemDisplay", "openInventory", "closeInventory"
    };

    /// <summary>
    /// Creates the objects every other scene relies on: Engine, Saves, GameAudio, the game UI and
    /// ExecuteRoom. It then links them to each other, so Engine, Saves and GameAudio each hold
    /// references to their peers.
    /// </summary>
    private static void BuildEngine()
    {
        var engineObj = Obj("Engine");
        var engine = engineObj.AddComponent<Engine>();
        var saves = engineObj.AddComponent<Saves>();
        var audio = Obj("GameAudio").AddComponent<GameAudio>();
        var mixer = new AudioMixer { name = "Master" };
        // One ItemSO per ItemUniqueType member, in the enum's declaration order. This must run
        // before the gun loop below and before BuildGameUI, because both look items up through
        // saves.GetItemSO.
        saves.allItems = Enum.GetValues<ItemUniqueType>().Select(Item).ToArray();
        foreach (var gun in saves.allItems.OfType<GunSO>())
            gun.bulletSO = (BulletSO)saves.GetItemSO(Enum.Parse<ItemUniqueType>(gun.name.Replace("Gun_", "Bullet_")));
        // Built after allItems is filled, because the door-card icons in the inventory page take
        // their sprites from the card items.
        var ui = BuildGameUI(engine, audio, saves, mixer);
        Obj("ExecuteRoom").AddComponent<ExecuteRoom>();

        // The intro dialog has two sentences, each given in English, Simplified Chinese, Japanese
        // and Traditional Chinese, in the tuple order Dialog expects.
        engine.Set("saves", saves).Set("ui", ui).Set("audio", audio)
            .Set("introDialog", Dialog(("The lab is quiet.", "实验室很安静。", "研究所は静かだ。", "實驗室很安靜。"),
                ("Find a way out.", "找到出口。", "出口を探せ。", "找到出口。")));
        saves.Set("engine", engine).Set("ui", ui).Set("audio", audio);

        audio.Set("saves", saves);
        // isMusic and loop both come from the "BGM" suffix. So "mainMenuBGM" is looping music and
        // "button" is a non-looping effect; every clip is a placeholder named after its sound.
        audio.uiSounds = uiSoundNames.Select(n => new UISound { clipName = n, clip = Clip(n), isMusic = n.EndsWith("BGM"), loop = n.EndsWith("BGM") }).ToArray();
        audio.masterMixer = mixer;
        audio.sfxGroup = new AudioMixerGroup { name = "Sfx" };
        audio.musicGroup = new AudioMixerGroup { name = "Music" };
        // The prefab carries both an AudioSource and a Volume2D on one object. The next line
        // points the Volume2D at that same object's AudioSource before the prefab is handed to
        // GameAudio.
        var volume2D = Host.Prefab("Volume2D", typeof(AudioSource), typeof(Volume2D));
        volume2D.GetComponent<Volume2D>().source = volume2D.GetComponent<AudioSource>();
        audio.volume2DPrefab = volume2D.GetComponent<Volume2D>();
    }

    /// <summary>
    /// Picks the ScriptableObject subclass from the member name. A "Bullet_" prefix gives a
    /// BulletSO and a "Gun_" prefix gives a GunSO. The exact member Medicine0 gives a MedicineSO,
    /// and every other member falls through to a ValuableSO. The shared fields are then set at the
    /// end.
    /// </summary>
    private static ItemSO Item(ItemUniqueType type)
    {
        string n = type.ToString();
        ItemSO item;
        if (n.StartsWith("Bullet_"))
        {
            var bullet = ScriptableObject.CreateInstance<BulletSO>();
            // Mg, Rifle and Mp have their own bullet types. Any other Bullet_ member,
            // Bullet_Pistol included, takes the default ForPistol.
            bullet.bulletType = type switch
            {
                ItemUniqueType.Bullet_Mg => BulletType.ForMg,
                ItemUniqueType.Bullet_Rifle => BulletType.ForRRifle,
                ItemUniqueType.Bullet_Mp => BulletType.ForMp,
                _ => BulletType.ForPistol
            };
            // Only Bullet_Pistol gets the smaller clip: 12 per clip and 192 in reserve, against 30
            // and 150 for every other bullet.
            bullet.maxCountInClip = type == ItemUniqueType.Bullet_Pistol ? 12 : 30;
            bullet.maxCountInGun = type == ItemUniqueType.Bullet_Pistol ? 192 : 150;
            bullet.type = ItemType.Bullet;
            item = bullet;
        }
        else if (n.StartsWith("Gun_"))
        {
            var gun = ScriptableObject.CreateInstance<GunSO>();
            // Mirrors the bullet mapping: unlisted Gun_ members, Gun_Pistol included, default to
            // GunType.Pistol.
            gun.gunType = type switch
            {
                ItemUniqueType.Gun_Mg => GunType.Mg,
                ItemUniqueType.Gun_Rifle => GunType.RRifle,
                ItemUniqueType.Gun_Mp => GunType.Mp,
                _ => GunType.Pistol
            };
            // Pistol maps to the Seconary level, Mg to Special, and Rifle and Mp both to Main. For
            // example, Gun_Mp gives GunType.Mp, Main, canRepeat true, a 0.12 shoot cooldown and 2
            // damage.
            gun.weaponLevel = gun.gunType == GunType.Pistol ? WeaponLevel.Seconary : gun.gunType == GunType.Mg ? WeaponLevel.Special : WeaponLevel.Main;
            gun.canReload = true;
            // Repeat fire also decides the cooldown and damage below, so a pistol fires one shot
            // per 0.3 with 3 damage, and every other gun fires every 0.12 with 2 damage.
            gun.canRepeat = gun.gunType != GunType.Pistol;
            gun.shootCD = gun.canRepeat ? 0.12f : 0.3f;
            gun.damage = gun.canRepeat ? 2f : 3f;
            gun.slowDownProbability = 0.3f;
            gun.type = ItemType.Gun;
            item = gun;
        }
        else if (type == ItemUniqueType.Medicine0)
        {
            var medicine = ScriptableObject.CreateInstance<MedicineSO>();
            medicine.addHP = 3;
            medicine.maxCount = 5;
            medicine.type = ItemType.Medicine;
            item = medicine;
        }
        else
        {
            var valuable = ScriptableObject.CreateInstance<ValuableSO>();
            // Only Npc1_Brain counts as a Special valuable; every other fall-through member is
            // filed as an ID_Card valuable.
            valuable.valuableType = type == ItemUniqueType.Npc1_Brain ? ValuableType.Special : ValuableType.ID_Card;
            valuable.type = ItemType.Valuables;
            // Names ending in "_Card" are hidden from the inventory. A_Card is hidden, but
            // ID_Card01 ends in "01" and stays visible.
            valuable.showInInventory = !n.EndsWith("_Card");
            item = valuable;
        }
        item.name = n;
        item.uniqueType = type;
        // The localization key is the member name with an "ITEM_" prefix, for example
        // "ITEM_Gun_Rifle". The icon is a placeholder sprite with the bare member name.
        item.itemNameKey = "ITEM_" + n;
        item.mutiLanguage = true;
        item.icon = Sprite(n);
        return item;
    }

    /// <summary>
    /// Builds the in-game UI under one canvas. It makes one CanvasGroup per page, fills each page
    /// with its controls, and returns the GameUI with every page component and shared reference
    /// set.
    /// </summary>
    private static GameUI BuildGameUI(Engine engine, GameAudio audio, Saves saves, AudioMixer mixer)
    {
        var canvas = Ui("GameCanvas", null);
        canvas.AddComponent<Canvas>();
        var ui = canvas.AddComponent<GameUI>();
        // One CanvasGroup per GameUI.Pages member except None, in enum order. Page below reads
        // pages[(int)page], which finds the right group only while each member's int value equals
        // its position in this filtered list.
        var pages = Enum.GetValues<GameUI.Pages>().Where(p => p != GameUI.Pages.None).Select(p => Group(p.ToString(), canvas.transform)).ToArray();
        Transform Page(GameUI.Pages page) => pages[(int)page].transform;

        var killCard = Group("KillCard", Page(GameUI.Pages.KillDisplay));
        var restart = Group("Restart", Page(GameUI.Pages.KillDisplay));
        Text("RestartText", restart.transform, "Press R to restart");
        // The kill page's card image sits on its own CanvasGroup, and the restart prompt sits on a
        // separate group, so the page can show them independently.
        var killPage = Page(GameUI.Pages.KillDisplay).gameObject.AddComponent<UI_KillDisplayPage>()
            .Set("killCard", killCard.gameObject.AddComponent<Image>()).Set("killCardGroup", killCard).Set("restartText", restart);

        Text("QuitAskText", Page(GameUI.Pages.QuitToMainMenuAsk), "Quit to the main menu?");
        // The ask pages, the game menu and a canvas-level back button are created here and only
        // stored on GameUI; their click handlers are not attached in this file.
        ui.Set("quitToMenuYesBtn", Btn("QuitYes", Page(GameUI.Pages.QuitToMainMenuAsk)))
            .Set("quitToMenuNoBtn", Btn("QuitNo", Page(GameUI.Pages.QuitToMainMenuAsk)))
            .Set("optionBtn", Btn("MenuOption", Page(GameUI.Pages.GameMenu)))
            .Set("quitToMenuBtn", Btn("QuitToMenu", Page(GameUI.Pages.GameMenu)))
            .Set("backBtn", Btn("Back", canvas.transform));
        Text("ExitAskText", Page(GameUI.Pages.ExitAsk), "Exit the game?");
        ui.Set("exitYesBtn", Btn("ExitYes", Page(GameUI.Pages.ExitAsk))).Set("exitNoBtn", Btn("ExitNo", Page(GameUI.Pages.ExitAsk)));

        var option = Page(GameUI.Pages.Option);
        var language = Ui("Language", option).AddComponent<TMP_Dropdown>();
        // The four language options follow the same order as the four sentence fields a Dialog
        // carries: English, Simplified Chinese, Japanese, Traditional Chinese.
        language.AddOptions(new[] { "English", "简体中文", "日本語", "繁體中文" }.ToList());
        ui.Set("masterSlider", Ui("Master", option).AddComponent<Slider>()).Set("sfxSlider", Ui("Sfx", option).AddComponent<Slider>())
            .Set("musicSlider", Ui("Music", option).AddComponent<Slider>())
            .Set("fullScreenToggle", Ui("FullScreen", option).AddComponent<Toggle>())
            .Set("disableExecuteAnimationToggle", Ui("DisableExecuteAnimation", option).AddComponent<Toggle>())
            .Set("resolutionDropdown", Ui("Resolution", option).AddComponent<TMP_Dropdown>()).Set("languageDropdown", language);
        // OptionBack is not stored on GameUI; its only wiring is this listener, which pops the
        // current page.
        Btn("OptionBack", option).onClick.AddListener(ui.PopPage);

        var inventory = Page(GameUI.Pages.Inventory);
        var itemsPage = Ui("ItemsPage", inventory);
        var valuablesPage = Ui("ValuablesPage", inventory);
        // A single icon prefab whose UI_IconDisplay points at an Image on the same object; the
        // inventory page receives it as iconPrefab.
        var iconPrefab = Host.Prefab("Icon", typeof(RectTransform));
        iconPrefab.AddComponent<UI_IconDisplay>().Set("icon", iconPrefab.AddComponent<Image>());
        // The two tab buttons pair with the two tab pages by index. The valuable buttons and pages
        // are both built from Enum.GetNames<ValuableType>(), so there is exactly one button per
        // valuable page, in the same order.
        var inventoryPage = inventory.gameObject.AddComponent<UI_InventoryPage>()
            .Set("tabBtns", new[] { Ui("ItemsTab", inventory).AddComponent<UI_TabBtn>(), Ui("ValuablesTab", inventory).AddComponent<UI_TabBtn>() })
            .Set("tabPages", new[] { itemsPage, valuablesPage })
            .Set("valuablePageBtns", Enum.GetNames<ValuableType>().Select(n => Ui(n + "Tab", valuablesPage.transform).AddComponent<UI_ValuablePageBtn>()).ToArray())
            .Set("valuablePages", Enum.GetNames<ValuableType>().Select(n => Ui(n, valuablesPage.transform)).ToArray())
            .Set("iconPrefab", iconPrefab.GetComponent<UI_IconDisplay>())
            .Set("doorCards", Enum.GetNames<DoorType>().Select(n => DoorCardIcon(n + "Card", itemsPage.transform, saves, n)).ToArray());

        // Three save slots, each with its own text, localization event, clear button and a yes/no
        // pair.
        var slots = new UI_SaveSlot[3];
        for (int i = 0; i < slots.Length; i++)
        {
            var slot = Ui("Slot" + i, Page(GameUI.Pages.GameSaveSlot));
            var slotText = Text("Slot" + i + "Text", slot.transform);
            var stringEvent = slot.AddComponent<LocalizeStringEvent>();
            // The localization event writes each updated string straight into the slot's
            // TextMeshPro text through SetText.
            stringEvent.OnUpdateString.AddListener(slotText.SetText);
            slots[i] = slot.AddComponent<UI_SaveSlot>().Set("stringEvent", stringEvent)
                .Set("text", slotText).Set("clearBtn", Btn("Slot" + i + "Clear", slot.transform))
                .Set("yesBtn", Btn("Slot" + i + "Yes", slot.transform, false)).Set("noBtn", Btn("Slot" + i + "No", slot.transform, false));
        }
        Btn("SlotBack", Page(GameUI.Pages.GameSaveSlot)).onClick.AddListener(ui.PopPage);

        var dialog = Page(GameUI.Pages.Dialog);
        var dialogPage = dialog.gameObject.AddComponent<UI_DialogPage>().Set("text", Text("DialogText", dialog))
            .Set("source", dialog.gameObject.AddComponent<AudioSource>()).Set("icon", Ui("DialogIcon", dialog).AddComponent<Image>());

        var itemDisplay = Page(GameUI.Pages.ItemDisplay);
        var clickable = Group("ClickToClose", itemDisplay);
        Text("ClickToCloseText", clickable.transform, "Click to close");
        // The pickup page's canvasGroup is the ItemDisplay page's own group from the pages array,
        // while the click-to-close icon gets the separate group created just above.
        var pickupPage = itemDisplay.gameObject.AddComponent<UI_PickupPage>().Set("canvasGroup", pages[(int)GameUI.Pages.ItemDisplay])
            .Set("text", Text("ItemName", itemDisplay)).Set("icon", Ui("ItemIcon", itemDisplay).AddComponent<Image>())
            .Set("clickableIcon", clickable.gameObject.AddComponent<UI_ClickableIcon>().Set("canvasGroup", clickable));

        var eventDisplay = Page(GameUI.Pages.EventDisplay);
        var eventPage = eventDisplay.gameObject.AddComponent<UI_EventDisplayPage>().Set("text", Text("EventText", eventDisplay))
            .Set("source", eventDisplay.gameObject.AddComponent<AudioSource>());
        Text("ExecuteRoomText", Page(GameUI.Pages.ExecuteDisplay), "Execute Room");

        // The boss HP bar sits directly on the canvas rather than on a page, so it is not tied to
        // any page's CanvasGroup.
        var bossHp = Ui("BossHp", canvas.transform).AddComponent<RawImage>();
        // Final wiring of GameUI. texts holds exactly two groups, the skip text and the restart
        // hint, in that order.
        return ui.Set("engine", engine).Set("audio", audio).Set("saves", saves).Set("masterMixer", mixer).Set("bossHp", bossHp)
            .Set("pureBlackBG", Group("PureBlack", canvas.transform)).Set("transparentBlackBG", Group("TransparentBlack", canvas.transform))
            .Set("pages", pages).Set("texts", new[] { Group("SkipText", canvas.transform), Group("RestartHint", canvas.transform) })
            .Set("inventoryPage", inventoryPage).Set("dialogPage", dialogPage).Set("pickupPage", pickupPage)
            .Set("killDisplayPage", killPage).Set("eventDisplayPage", eventPage).Set("saveSlots", slots);
    }

    /// <summary>
    /// Creates an inactive icon whose sprite is the icon of the item named doorType + "_Card", for
    /// example "B" gives B_Card. Enum.Parse throws if a DoorType member has no matching card item.
    /// </summary>
    private static UI_IconDisplay DoorCardIcon(string name, Transform parent, Saves saves, string doorType)
    {
        var card = Ui(name, parent, false);
        var image = card.AddComponent<Image>();
        image.sprite = saves.GetItemSO(Enum.Parse<ItemUniqueType>(doorType + "_Card")).icon;
        return card.AddComponent<UI_IconDisplay>().Set("icon", image);
    }

    #endregion

    /// <summary>
    /// Builds the main menu on one canvas. Every button and group is a direct child of the canvas,
    /// and all of them are handed to UI_MainMenu.
    /// </summary>
    private static void BuildMainMenu()
    {
        var canvas = Ui("MainMenuCanvas", null);
        var logo = Group("Logo", canvas.transform);
        Text("LogoText", logo.transform, "No Corpse Please");
        var warning = Group("Warning", canvas.transform);
        Text("WarningText", warning.transform, "This game contains violent and disturbing scenes.");
        canvas.AddComponent<UI_MainMenu>().Set("startBtn", Btn("Start", canvas.transform)).Set("optionBtn", Btn("Option", canvas.transform))
            .Set("exitBtn", Btn("Exit", canvas.transform)).Set("cienBtn", Btn("Cien", canvas.transform))
            .Set("twitterBtn", Btn("Twitter", canvas.transform)).Set("logo", logo).Set("warning", warning)
            .Set("maskBG", Group("MaskBG", canvas.transform)).Set("blackBG", Group("BlackBG", canvas.transform));
    }

    #region GamePlay

    /// <summary>
    /// Player sound names; each becomes a WorldSound with a clip of the same name on the player's
    /// WorldAudio.
    /// </summary>
    private static readonly string[] playerSoundNames =
    {
        "roll", "pickup", "flashlight", "injection", "switchWeapon", "closeCombat", "shootPistol", "shootRifle", "shootMg",
        "shootMp5", "reloadPistol", "reloadRifle", "reloadMg", "jumpUp", "jumpDown", "killed0", "killed1", "injured0",
        "injured1", "toilet", "eat", "changeCloth", "shower", "combatStep0", "combatStep1", "combatStep2", "combatStep3",
        "combatStep4", "homeStep0", "homeStep1", "homeStep2"
    };

    /// <summary>
    /// Builds the player with its collision, controller, interaction, inventory, audio and pooler
    /// components. It also builds the two Spine visuals with their animators, the player HUD, the
    /// bullet and shell prefabs, and the main camera, then cross-wires them all.
    /// </summary>
    private static void BuildGamePlay()
    {
        var obj = Obj("Player", 0, 0, null, PlayerLayer);
        obj.tag = "Player";
        // A 0.6 by 1.8 box offset up by 0.9 puts its bottom edge at 0.9 − 1.8/2 = 0, so the
        // player's origin is at its feet.
        var box = Box(obj, 0.6f, 1.8f, 0, 0.9f);
        // Collision masks 1 << 6 = 64 for terrain and 1 << 8 = 256 for monsters, cast with 4
        // horizontal and 3 vertical rays.
        var collision = obj.AddComponent<CharacterCollision>().Set("terrainLayer", 1 << TerrainLayer)
            .Set("characterLayer", 1 << MonsterLayer).Set("horizontalRayCount", 4).Set("verticalRayCount", 3);
        var player = obj.AddComponent<Player>();
        var controller = obj.AddComponent<PlayerController>();
        var interactive = obj.AddComponent<PlayerInteractive>();
        var inventory = obj.AddComponent<Inventory>();
        var audio = Audio(obj, playerSoundNames);
        var pooler = obj.AddComponent<PlayerPooler>();

        var combat = Obj("CombatVisual", 0, 0, obj.transform);
        var combatAnimator = Animated(combat, CombatController());
        var combatSM = combat.AddComponent<SkeletonMecanim>();
        combat.AddComponent<CombatAnimationEvents>().Set("playerInteractive", interactive).Set("audio", audio);
        // Places the aim-target and bullet-fall bones at local (0.5, 1.3) and aimBase at (0.2,
        // 1.3). The muzzle light below uses the same (0.5, 1.3) offset.
        foreach (var bone in new[] { "pistolAimTarget", "rifleAimTarget", "mgAimTarget", "mp5AimTarget", "bulletFall", "aimBase" })
            combatSM.Skeleton.FindBone(bone).SetLocalPosition(new Vector2(bone == "aimBase" ? 0.2f : 0.5f, 1.3f));
        // The IK constraint is built from the aimBase and aimTarget bones. aimTarget itself is
        // only looked up here; it is not moved by the loop above.
        combatSM.Skeleton.AddIkConstraint(new Spine.IkConstraint(combatSM.Skeleton.FindBone("aimBase"), combatSM.Skeleton.FindBone("aimTarget")));
        var home = Obj("HomeVisual", 0, 0, obj.transform);
        // The home visual starts inactive, so the combat visual is the one shown when the scene is
        // built.
        home.SetActive(false);
        var homeAnimator = Animated(home, HomeController());
        var homeSM = home.AddComponent<SkeletonMecanim>();
        home.AddComponent<HomeAnimationEvents>().Set("audio", audio);
        var executeLight = Obj("ExecuteFlashlight", 0, 1, obj.transform);
        executeLight.SetActive(false);
        executeLight.AddComponent<Flashlight>().Set("spotLight", executeLight.AddComponent<Light>());
        var ui = BuildPlayerUI(inventory);

        // Reads Saves.Instance, so this builder relies on a Saves already existing with its items
        // filled, as BuildEngine leaves it. Player's animator and skeletonMecanim are the combat
        // ones, not the home ones.
        player.Set("bodyFluidMedicine", Saves.Instance.GetItemSO(ItemUniqueType.Medicine0)).Set("combatVisual", combat)
            .Set("homeVisual", home).Set("flashlight", executeLight).Set("playerInteractive", interactive)
            .Set("playerController", controller).Set("collision", collision).Set("audio", audio).Set("ui", ui)
            .Set("inventory", inventory).Set("animator", combatAnimator).Set("skeletonMecanim", combatSM);
        player.hitCollider = box;
        // Energy starts at 1, and the two timings are the values the Player uses to refill energy
        // and body fluid: 3 and 120.
        player.energy = 1;
        player.energyIncreaseToFullTime = 3;
        player.bodyFluidIncreaseToFullTime = 120;
        player.fallDeadKillCard = Sprite("FallDeadCard");

        controller.Set("player", player).Set("ui", ui).Set("playerInteractive", interactive).Set("audio", audio)
            .Set("collision", collision).Set("boxCollider", box).Set("combatAnimator", combatAnimator).Set("homeAnimator", homeAnimator)
            .Set("combatSM", combatSM).Set("homeSM", homeSM).Set("maxJumpHeight", 1.2f).Set("jumpTime", 0.35f);
        // The player starts with faceDir 1, while every monster built by Monster starts with
        // faceDir -1.
        controller.faceDir = 1;
        controller.maxRollTimes = 3;

        var muzzleLight = Obj("MuzzleLight", 0.5f, 1.3f, obj.transform).AddComponent<Light>();
        // The bone names passed here match the bones positioned above. The hit area is a trigger
        // box 1 wide and 1.6 tall, offset up by 0.8 so it spans y 0 to 1.6, on a child at x 0.7 in
        // front of the player.
        interactive.Set("player", player).Set("playerController", controller).Set("audio", audio).Set("playerPooler", pooler)
            .Set("ui", ui).Set("combatVisualRnder", combat.AddComponent<MeshRenderer>()).Set("homeVisualRnder", home.AddComponent<MeshRenderer>())
            .Set("combatSM", combatSM).Set("homeSM", homeSM).Set("targetBoneName", "aimTarget").Set("rifleAimTargetBoneName", "rifleAimTarget")
            .Set("leftHandBoneName", "leftHand").Set("aimBaseBoneName", "aimBase").Set("bulletFallBoneName", "bulletFall")
            .Set("pistolAimTargetBoneName", "pistolAimTarget").Set("mgAimTargetBoneName", "mgAimTarget").Set("mp5AimTargetBoneName", "mp5AimTarget")
            .Set("grenadeOrigin", Obj("GrenadeOrigin", 0.3f, 1.3f, obj.transform).transform)
            .Set("hitArea", Box(Obj("HitArea", 0.7f, 0, obj.transform), 1f, 1.6f, 0, 0.8f, true))
            .Set("closeCombatDamage", 3f).Set("maxCombatTimes", 4f).Set("muzzleLight", muzzleLight).Set("muzzleLightIntensityTarget", 1f)
            .Set("pistolMuzzleFire", Obj("PistolMuzzleFire", 0, 0, obj.transform).transform)
            .Set("rifleMuzzleFire", Obj("RifleMuzzleFire", 0, 0, obj.transform).transform)
            .Set("mgMuzzleFire", Obj("MgMuzzleFire", 0, 0, obj.transform).transform)
            .Set("flashLight", InactiveLight("Flashlight", obj.transform)).Set("headFlashlight", InactiveLight("HeadFlashlight", obj.transform));
        interactive.inventory = inventory;
        interactive.combatAnimator = combatAnimator;
        interactive.homeAnimator = homeAnimator;
        // 1 << 6 gives 64 and 1 << 11 gives 2048, so hitLayer is 2112: shots register on terrain
        // and on monster damage areas.
        interactive.hitLayer = (1 << TerrainLayer) | (1 << DamageAreaLayer);
        inventory.Set("playerInteractive", interactive).Set("ui", ui);

        // Shell prefabs get a Rigidbody2D and an empty "visual" child. The pistol shell keeps its
        // Bullet's default bulletType, while the rifle shell is set to ForRRifle.
        var shell = Host.Prefab("Shell", typeof(Rigidbody2D));
        Obj("visual", 0, 0, shell.transform);
        var rifleShell = Host.Prefab("RifleShell", typeof(Rigidbody2D));
        Obj("visual", 0, 0, rifleShell.transform);
        var tracer = Host.Prefab("BulletTracer");
        pooler.Set("bulletPoolerAmount", 20).Set("bulletTracerAmount", 4)
            .Set("bulletPistolPrefab", shell.AddComponent<Bullet>())
            .Set("bulletRiflePrefab", rifleShell.AddComponent<Bullet>().Set("bulletType", BulletType.ForRRifle))
            .Set("bulletTracerPrefab", tracer.AddComponent<BulletTracer>());

        var cameraObj = Obj("Main Camera", 0, 1.5f, null);
        cameraObj.tag = "MainCamera";
        // Obj has already put the camera at local (0, 1.5, 0); this line sets its world position
        // to z = -10 so it sits in front of the 2D scene.
        cameraObj.transform.position = new Vector3(0, 1.5f, -10);
        var cam = cameraObj.AddComponent<Camera>();
        // The camera is given the interactive component to follow and the CameraAreaLayer mask 1
        // << 10 = 1024 to find camera areas.
        cameraObj.AddComponent<GameCamera>().Set("playerInteractive", interactive).Set("cam", cam).Set("cameraAreaLayer", 1 << CameraAreaLayer);
        cameraObj.AddComponent<ScreenEffect>();
    }

    /// <summary>
    /// Creates a light at (0, 1.3) under the player with zero intensity and its object inactive, so
    /// it neither shows nor lights until turned on elsewhere.
    /// </summary>
    private static Light InactiveLight(string name, Transform parent)
    {
        var light = Obj(name, 0, 1.3f, parent).AddComponent<Light>();
        light.intensity = 0;
        light.gameObject.SetActive(false);
        return light;
    }

    /// <summary>
    /// Builds the player HUD under its own root, with a child canvas holding the crosshair, the
    /// weapon panel and the player panel. It returns the PlayerUI with its texts, HP sprites,
    /// displays and weapon marks set.
    /// </summary>
    private static PlayerUI BuildPlayerUI(Inventory inventory)
    {
        var root = Ui("PlayerUI", null);
        var canvasObj = Ui("PlayerCanvas", root.transform);
        var canvas = canvasObj.AddComponent<Canvas>();
        var crosshairObj = Ui("Crosshair", canvasObj.transform);
        var crosshair = crosshairObj.AddComponent<Crosshair>().Set("rectTransform", crosshairObj.transform).Set("canvas", canvas)
            .Set("normalCrosshair", Sprite("Crosshair")).Set("aimingCrosshair", Sprite("AimingCrosshair"))
            .Set("image", crosshairObj.AddComponent<Image>());
        var weaponPanel = Ui("WeaponPanel", canvasObj.transform);
        var playerPanel = Ui("PlayerPanel", canvasObj.transform);
        // Five HP sprites are set: 75, 50, 25 and 0 percent, plus a separate dead sprite.
        return root.AddComponent<PlayerUI>().Set("inventory", inventory).Set("canvas", canvas)
            .Set("clipBulletCountText", Text("ClipBullets", weaponPanel.transform)).Set("leftBulletCountText", Text("LeftBullets", weaponPanel.transform))
            .Set("medicineCountText", Text("Medicines", weaponPanel.transform))
            .Set("_75HpSprite", Sprite("Hp75")).Set("_50HpSprite", Sprite("Hp50")).Set("_25HpSprite", Sprite("Hp25"))
            .Set("_0HpSprite", Sprite("Hp0")).Set("deadSprite", Sprite("Dead"))
            .Set("playerHpImage", Ui("Hp", playerPanel.transform).AddComponent<Image>())
            .Set("energyImage", Ui("Energy", playerPanel.transform).AddComponent<RawImage>())
            .Set("bodyFluidImage", Ui("BodyFluid", playerPanel.transform).AddComponent<RawImage>())
            .Set("crosshair", crosshair).Set("pickupDisplay", Display<UI_PickupDisplay>("PickupDisplay", canvasObj.transform, "nameText", "countText"))
            .Set("messageDisplay", Display<UI_MessageDisplay>("MessageDisplay", canvasObj.transform, "messageText"))
            .Set("weaponPanelObj", weaponPanel).Set("playerPanelObj", playerPanel)
            .Set("mainWeaponMark", Mark("MainMark", weaponPanel.transform)).Set("secondaryWeaponMark", Mark("SecondaryMark", weaponPanel.transform))
            .Set("specialWeaponMark", Mark("SpecialMark", weaponPanel.transform));
    }

    /// <summary>
    /// Every display gets its rectTransform, a new CanvasGroup and a yOffset of 20. Each name in
    /// texts is used both as the field to set and in the child's name, so "nameText" on
    /// PickupDisplay becomes a child called "PickupDisplay.nameText".
    /// </summary>
    private static T Display<T>(string name, Transform parent, params string[] texts) where T : MonoBehaviour
    {
        var obj = Ui(name, parent);
        var display = obj.AddComponent<T>().Set("rectTransform", obj.transform).Set("canvasGroup", obj.AddComponent<CanvasGroup>()).Set("yOffset", 20f);
        foreach (var text in texts) display.Set(text, Text(name + "." + text, obj.transform));
        return display;
    }

    /// <summary>
    /// A weapon mark is a UI object with a CanvasGroup; the returned value is its RectTransform,
    /// read from the object's transform.
    /// </summary>
    private static RectTransform Mark(string name, Transform parent)
    {
        var mark = Ui(name, parent);
        mark.AddComponent<CanvasGroup>();
        return (RectTransform)mark.transform;
    }

    #endregion

    #region Maps

    /// <summary>
    /// Lays out the first lab map. It places the ground, a west wall, a ledge with a ramp, pickups,
    /// talkers and valuables, an auto door with its switch, two machines and an elevator. The card
    /// and machine items are resolved through Saves.Instance.
    /// </summary>
    private static void BuildOriginalLab0()
    {
        // The ground's top surface is at y 0 from x -10 to 100, and the west wall stands at x -10,
        // at its left end.
        Ground("Ground0", -10, 100);
        Wall("WestWall", -10);
        // The ledge box is 5 wide and 2 tall with offset -1 under its origin at (-7.5, 2). It
        // spans x -10 to -5 and y 0 to 2, and its right top corner is (-5, 2).
        Box(Obj("RampLedge", -7.5f, 2, null, TerrainLayer), 5, 2, 0, -1);
        var ramp = Obj("Ramp", -5, 2, null, TerrainLayer); // from the ledge's edge down to the ground, 30 degrees
        ramp.transform.eulerAngles = new Vector3(0, 0, -30);
        // The box offset (2.25, -0.25) puts the box's top-left corner on the ramp's pivot. Its top
        // edge then runs 4.5 along the -30 degree slope, about 3.9 right and 2.25 down, ending
        // near x -1.1 just below ground level at y -0.25.
        Box(ramp, 4.5f, 0.5f, 2.25f, -0.25f);
        var items = Saves.Instance;

        var rifle = Trigger<WorldItem>("Rifle", 3, 0, TriggerType.Item);
        // Pickups that are wired to a GUID use the trigger's own BoxCollider2D from Trigger as
        // their boxCollider, and each is given its own "lab." id.
        rifle.Set("boxCollider", rifle.GetComponent<BoxCollider2D>()).Set("guid", Guid(rifle, "lab.rifle"));
        rifle.visualRnder = Obj("visual", 0, 0.5f, rifle.transform).AddComponent<SpriteRenderer>();
        rifle.itemInfo = new ItemInfo { itemSO = items.GetItemSO(ItemUniqueType.Gun_Rifle), count = 1 };
        Trigger<SupplyBox>("SupplyBox", 5, 0, TriggerType.SupplyBox);

        var pc = Trigger<Pc>("Pc", 7, 0, TriggerType.Talker);
        pc.dialogIcon = Sprite("PcIcon");
        // Talker dialogs use Dialog's four-language tuples, English first; each sentence gets a
        // placeholder "voice" clip.
        pc.dialog = Dialog(("Hello.", "你好。", "こんにちは。", "你好。"), ("Stay alive.", "活下去。", "生き延びて。", "活下去。"));
        var npc1 = Trigger<Npc1>("Npc1", 9, 0, TriggerType.Talker);
        npc1.dialogIcon = Sprite("Npc1Icon");
        npc1.dialog = Dialog(("Take it.", "拿去吧。", "持っていけ。", "拿去吧。"));
        // Npc1 holds the Npc1_Brain item, a Valuable of Special type in Item, and a BehindWall
        // child offset 0.5 to its right.
        npc1.Set("guid", Guid(npc1, "lab.npc1")).Set("animator", Animated(Obj("visual", 0, 0, npc1.transform), Npc1Controller()))
            .Set("itemSO", items.GetItemSO(ItemUniqueType.Npc1_Brain)).Set("source", npc1.gameObject.AddComponent<AudioSource>())
            .Set("behindWallObj", Obj("BehindWall", 0.5f, 0, npc1.transform));
        var npc2 = Trigger<Npc2>("Npc2", 11, 0, TriggerType.Talker);
        npc2.Set("animator", SpineHandler(Obj("visual", 0, 0, npc2.transform)));
        var recording = Trigger<Recording>("Recording", 13, 0, TriggerType.Recording);
        recording.dialogSO = Dialog(("Day 12. It is still here.", "第12天。它还在这里。", "12日目。まだここにいる。", "第12天。它還在這裡。"));
        Trigger<MirrorTrigger>("Mirror", 15, 0, TriggerType.Item).sprite = Sprite("MirrorPicture");
        Trigger<MouseTrigger>("Mouse", 17, 0, TriggerType.Item).sprite = Sprite("MousePicture");

        var card = Trigger<DoorCard>("ACard", 19, 0, TriggerType.Item);
        // The door card is both an item pickup, holding the A_Card item, and tagged with
        // DoorType.A.
        card.Set("boxCollider", card.GetComponent<BoxCollider2D>()).Set("guid", Guid(card, "lab.acard"));
        card.itemInfo = new ItemInfo { itemSO = items.GetItemSO(ItemUniqueType.A_Card), count = 1 };
        card.type = DoorType.A;
        var valuable = Trigger<ValuableWorldItem>("IdCard", 21, 0, TriggerType.Item);
        valuable.Set("boxCollider", valuable.GetComponent<BoxCollider2D>()).Set("guid", Guid(valuable, "lab.idcard"));
        // The cast holds because Item builds a ValuableSO for ID_Card01, which matches neither
        // prefix nor Medicine0.
        valuable.valuableSO = (ValuableSO)items.GetItemSO(ItemUniqueType.ID_Card01);

        var door = Obj("AutoDoor", 26, 0);
        var autoDoor = door.AddComponent<AutoDoor>();
        var doorBody = Obj("Door", 0, 0, door.transform, TerrainLayer);
        // The door body's box is 0.5 by 3 with offset 1.5, so it spans y 0 to 3 and blocks the
        // corridor on the terrain layer.
        Box(doorBody, 0.5f, 3, 0, 1.5f);
        autoDoor.Set("guid", Guid(autoDoor, "lab.door")).Set("audio", Audio(door, "card", "open", "close"))
            .Set("underCheckCollider", Box(Obj("UnderCheck", 0, 0, door.transform, TriggerLayer), 1, 1.8f, 0, 0.9f, true));
        // The A_Card item is the card this door checks. openHeight 2.5 is set below, and the
        // under-check trigger is the same size as the player's body box.
        autoDoor.cardTypeSO = (ValuableSO)items.GetItemSO(ItemUniqueType.A_Card);
        autoDoor.door = doorBody.transform;
        autoDoor.smallRotator = Obj("SmallRotator", 0, 3, door.transform).transform;
        autoDoor.bigRotator = Obj("BigRotator", 0, 3, door.transform).transform;
        autoDoor.triggersHolder = Obj("Triggers", 0, 0, door.transform).transform;
        autoDoor.characterLayers = (1 << PlayerLayer) | (1 << MonsterLayer);
        autoDoor.openHeight = 2.5f;
        // The switch is parented to the door's Triggers child at local x -2, so it ends up at
        // world x 24, two units before the door. Setup then links it to the door.
        Trigger<AutoDoorSwitch>("DoorSwitch", -2, 0, TriggerType.Switch, autoDoor.triggersHolder).Setup(autoDoor);

        Machine<SaveMachine>("SaveMachine", 30, "Save", Behaviour<SaveMachine_AnimStateSave>());
        // The transport machine uses the state name "Save1" and its own finishing behaviour, and
        // sends the player to SceneIndex.Home.
        Machine<TransportMachine>("TransportMachine", 34, "Save1", Behaviour<TransportMachineAnimStateSave1>()).transportSceneIndex = SceneIndex.Home;
        BuildElevator(42);
    }

    /// <summary>
    /// Save and transport machines are built the same way: a trigger of the SaveMachine type, a
    /// visual with SkeletonMecanim, and an animator whose use state is named by useState and
    /// finished by useFinish.
    /// </summary>
    private static T Machine<T>(string name, float x, string useState, StateMachineBehaviour useFinish) where T : Machine
    {
        var machine = Trigger<T>(name, x, 0, TriggerType.SaveMachine);
        var visual = Obj("visual", 0, 0, machine.transform);
        return machine.Set("skeletonMecanim", visual.AddComponent<SkeletonMecanim>()).Set("animator", Animated(visual, MachineController(useState, useFinish)))
            .Set("playerBoneName", "player");
    }

    /// <summary>
    /// Builds a two-level elevator at x. Both ledges and the raised level have their tops at y 6,
    /// and the platform spans x − 1 to x + 1 between them. For x = 42, the left ledge spans 34.9 to
    /// 40.9 and the right ledge spans 43.1 to 49.1, leaving the platform at 41 to 43.
    /// </summary>
    private static void BuildElevator(float x)
    {
        // Ledge top = 5.5 + 0.25 offset + 0.25 half-height = 6, matching the upper level position
        // (0, 6) below.
        Box(Obj("Ledge", x - 6, 5.5f, null, TerrainLayer), 6, 0.5f, 1.9f, 0.25f);
        Box(Obj("RightLedge", x + 4.1f, 5.5f, null, TerrainLayer), 6, 0.5f, 0, 0.25f);
        // Trap1 stands at (x + 5, 6) on the right ledge, with its trap check turned on.
        Trap<Trap1>("Trap1", x + 5, 6).doTrapCheck = true;
        var obj = Obj("Elevator", x, 0);
        var elevator = obj.AddComponent<Elevator>();
        var platform = Obj("Platform", 0, 0, obj.transform, TerrainLayer);
        // The platform box's top edge lies on the platform's origin, because the offset −0.1
        // equals minus half of the 0.2 height.
        Box(platform, 2, 0.2f, 0, -0.1f);
        var platformController = platform.AddComponent<PlatformController>().Set("horizontalRayCount", 3).Set("verticalRayCount", 5);
        platformController.elevator = elevator;
        platformController.passengerMask = (1 << PlayerLayer) | (1 << MonsterLayer);
        var area = Obj("ElevatorArea", 0, 0, obj.transform, TriggerLayer);
        // The elevator area is a 1.6 by 8 trigger covering y 0 to 8 above the platform's starting
        // point, which spans both levels.
        Box(area, 1.6f, 8, 0, 4, true);
        area.AddComponent<ElevatorArea>().elevator = elevator;
        elevator.Set("guid", Guid(elevator, "lab.elevator")).Set("rotator", Obj("Rotator", 0, 6, obj.transform).transform)
            .Set("platform", platformController).Set("elevatorArea", area.GetComponent<ElevatorArea>())
            .Set("wDisplayRnder", Obj("W", -0.5f, 2, obj.transform).AddComponent<SpriteRenderer>())
            .Set("sDisplayRnder", Obj("S", 0.5f, 2, obj.transform).AddComponent<SpriteRenderer>())
            .Set("displayDisableColor", new Color(0.3f, 0.3f, 0.3f));
        elevator.audio = Audio(obj, "panel", "start", "running", "arrive", "elevatorSwitch");
        elevator.characterLayer = (1 << PlayerLayer) | (1 << MonsterLayer);
        // The under-check sits on the platform at local y −0.2 with offset −0.9, so it covers the
        // 1.8 tall space from 0.2 to 2.0 below the platform and moves with it.
        elevator.underCheckCollider = Box(Obj("UnderCheck", 0, -0.2f, platform.transform, TriggerLayer), 1.8f, 1.8f, 0, -0.9f, true);
        // Level 0 is the floor and level 1 is six units up. levelIndex on each panel indexes this
        // array.
        elevator.levelPositions = new[] { Vector2.zero, new Vector2(0, 6) };
        for (int level = 0; level < 2; level++)
            Trigger<ElevatorPanel>("ElevatorPanel" + level, -2, level * 6, TriggerType.Elevator, obj.transform).levelIndex = level;
    }

    /// <summary>
    /// Lays out the second lab map. It places the monsters along the ground, a Trap2, and an arena
    /// walled at x 165 and 190 with a camera area, M5 and a Terminal that receives the walls, M5
    /// and the camera area.
    /// </summary>
    private static void BuildOriginalLab1()
    {
        Ground("Ground1", 60, 260);
        Monster<M1>("M1", 70, MonsterType.M1, MonsterState.Idle);
        Monster<M2>("M2", 85, MonsterType.M2, MonsterState.Idle);
        Monster<M3>("M3", 100, MonsterType.M3, MonsterState.Idle);
        // M6 additionally gets the names of its body and attack bones.
        Monster<M6>("M6", 115, MonsterType.M6, MonsterState.Idle).Set("bodyBoneName", "body").Set("attackBoneName", "attack");
        var m4 = Monster<M4>("M4", 130, MonsterType.M4, MonsterState.Idle);
        var m4Check = m4.GetComponent<BoxCollider2D>();
        m4Check.isTrigger = true; // its own box is its check, so a dead M4 loaded from a save checks nothing
        m4.Set("checkCollider", m4Check);
        m4.gameObject.layer = 0; // it never moves: its body does not block the corridor once it is dead
        var trap2 = Trap<Trap2>("Trap2", 150).Set("hitBoneName", "hit");
        // The animation events live on the trap's visual, next to its SkeletonMecanim, and reuse
        // the WorldAudio that Trap added to the trap's root.
        trap2.skeletonMecanim.gameObject.AddComponent<TrapAnimationEvents>().Set("trap", trap2).Set("audio", trap2.GetComponent<WorldAudio>());

        var leftWall = Wall("LeftWall", 165);
        var rightWall = Wall("RightWall", 190);
        // The camera area's center 177.5 is the midpoint of the two walls, and its width 25 makes
        // it span exactly x 165 to 190.
        var bossArea = Obj("BossArea", 177.5f, 0, null, CameraAreaLayer).AddComponent<CameraArea>();
        bossArea.boxCollider = Box(bossArea.gameObject, 25, 8, 0, 4, true);
        bossArea.focusInfo = new CameraFocusInfo { zoomSize = 4, levelHeight = 1.5f };
        // M5 is built with three attacks and the Sleep state. Its maxHp of 30 overrides the
        // default 10 on its own setting asset, which Monster creates per monster, so no other
        // monster changes.
        var m5 = Monster<M5>("M5", 180, MonsterType.M5, MonsterState.Sleep, 3);
        m5.leftCollider = leftWall;
        m5.rightCollider = rightWall;
        m5.monsterSetting.maxHp = 30;
        Trigger<Terminal>("Terminal", 170, 0, TriggerType.Terminal).Set("m5", m5).Set("leftWall", leftWall)
            .Set("rightWall", rightWall).Set("bossArea", bossArea);
    }

    /// <summary>
    /// A terrain wall 0.5 wide from y 0 to 6, the 6 tall box sitting on the origin through its
    /// offset of 3.
    /// </summary>
    private static GameObject Wall(string name, float x)
    {
        var wall = Obj(name, x, 0, null, TerrainLayer);
        Box(wall, 0.5f, 6, 0, 3);
        return wall;
    }

    /// <summary>
    /// Builds a monster of type T with a per-monster MonsterSettingSO. It adds two damage areas,
    /// one attack collider per attack, and an animator from MonsterController. It also adds the
    /// state, injury flag, step events and collision that apply only when T is a SimpleMonster.
    /// </summary>
    private static T Monster<T>(string name, float x, MonsterType type, MonsterState state, int attacks = 1) where T : MonsterBase
    {
        var obj = Obj(name, x, 0, null, MonsterLayer);
        var box = Box(obj, 0.8f, 1.8f, 0, 0.9f);
        var monster = obj.AddComponent<T>();
        var visual = Obj("visual", 0, 0, obj.transform);
        var setting = ScriptableObject.CreateInstance<MonsterSettingSO>();
        setting.damage = 4;
        setting.maxHp = 10;
        setting.viewDst = 6;
        setting.hearDst = 3;
        setting.moveSpeed = 2;
        setting.accTime = 0.2f;
        // The GUID id is "lab." plus the name, so M3 becomes "lab.M3". Every id set in this file
        // is distinct.
        monster.Set("animator", Animated(visual, MonsterController(monster, attacks))).Set("guid", Guid(monster, "lab." + name))
            .Set("skeletonMecanim", visual.AddComponent<SkeletonMecanim>()).Set("boxCollider", box)
            .Set("audioPlayer", Audio(obj, "attack0", "attack1", "attack2", "dead0", "dead1", "execute", "down", "step0", "step1"));
        monster.monsterSetting = setting;
        // Kill-card sprites are named after the monster, for example "M2Card".
        monster.killCardSprite = Sprite(name + "Card");
        monster.faceDir = -1;
        monster.monsterType = type;
        monster.characterState = CharacterState.Idle;
        monster.playerLayer = 1 << PlayerLayer;
        monster.terrainLayer = 1 << TerrainLayer;
        // The body area spans y 0 to 1.4 and the head spans 1.4 to 1.8, so together they fill the
        // monster's 1.8 tall box. A head hit uses a damage percent of 2 against the body's 1.
        var body = DamageAreaOf(monster, "Body", BodyParts.Body, 1f, 0.8f, 1.4f, 0.7f);
        var head = DamageAreaOf(monster, "Head", BodyParts.Head, 2f, 0.6f, 0.4f, 1.6f);
        monster.Set("damageAreas", new[] { body, head });
        // One attack collider per attack, each a trigger child "Attack0", "Attack1" and so on at x
        // 0.8. The damage is copied from setting.damage, 4, when the info is built, so later edits
        // to the setting do not reach it.
        monster.Set("attackInfos", Enumerable.Range(0, attacks).Select(i => new MonsterAttackInfo
        {
            collider = Box(Obj("Attack" + i, 0.8f, 0, obj.transform), 1, 1.6f, 0, 0.8f, true),
            damage = setting.damage, attackRadius = 1.5f, attackCd = 1, stopWhenAttack = true
        }).ToArray());
        // The state argument is applied only here, so a monster that is not a SimpleMonster
        // ignores it. The step event count 2 matches the two step sounds, step0 and step1.
        if (monster is SimpleMonster simple)
        {
            simple.state = state;
            simple.canInjured = true;
            visual.AddComponent<MonsterAnimEvents>().Set("stepAudioCount", 2);
            simple.Set("collision", obj.AddComponent<CharacterCollision>().Set("terrainLayer", 1 << TerrainLayer)
                .Set("characterLayer", 0).Set("horizontalRayCount", 4).Set("verticalRayCount", 3));
        }
        return monster;
    }

    /// <summary>
    /// Each area is a trigger box on DamageAreaLayer, centred on its child at height y, and Setup
    /// ties it to its monster.
    /// </summary>
    private static DamageArea DamageAreaOf(MonsterBase monster, string name, BodyParts part, float percent, float w, float h, float y)
    {
        var obj = Obj(name, 0, y, monster.transform, DamageAreaLayer);
        var area = obj.AddComponent<DamageArea>().Set("boxCollider", Box(obj, w, h, 0, 0, true));
        area.damageInfo = new BodyAreaDamageInfo { part = part, damagePercent = percent };
        area.Setup(monster);
        return area;
    }

    /// <summary>
    /// TrapController gets the timed attack events only for Trap2. Every trap gets a 1 by 1.5 hit
    /// trigger on TriggerLayer spanning y 0 to 1.5, and a kill card named name + "Card".
    /// </summary>
    private static T Trap<T>(string name, float x, float y = 0) where T : Trap
    {
        var obj = Obj(name, x, y);
        var trap = obj.AddComponent<T>();
        var visual = Obj("visual", 0, 0, obj.transform);
        trap.Set("animator", Animated(visual, TrapController(trap is Trap2))).Set("audioPlayer", Audio(obj, "execute", "idle0", "idle1"));
        trap.killcard = Sprite(name + "Card");
        trap.skeletonMecanim = visual.AddComponent<SkeletonMecanim>();
        trap.hitCollider = Box(Obj("HitBox", 0, 0, obj.transform, TriggerLayer), 1, 1.5f, 0, 0.75f, true);
        return trap;
    }

    /// <summary>
    /// Drives Npc2 through a SkeletonAnimationHandler. The handler maps the Mecanim state names
    /// "Idle" and "Change" to Spine animation assets, with an idle_to_change transition between
    /// them. The state names must match those in Npc2Controller.
    /// </summary>
    private static Animator SpineHandler(GameObject visual)
    {
        var animator = Animated(visual, Npc2Controller());
        var skeletonAnimation = visual.AddComponent<SkeletonAnimation>();
        var handler = visual.AddComponent<SkeletonAnimationHandler>().Set("skeletonAnimation", skeletonAnimation)
            .Set("mecanim", visual.AddComponent<SkeletonMecanim>());
        var idle = SpineAnimation("idle");
        var change = SpineAnimation("change");
        handler.animationAssetsList.Add(new SpineAnimationAsset { stateName = "Idle", animationAsset = idle });
        handler.animationAssetsList.Add(new SpineAnimationAsset { stateName = "Change", animationAsset = change });
        handler.animationTransitionsList.Add(new SpineAnimationTransition { from = idle, to = change, transition = SpineAnimation("idle_to_change") });
        return animator;
    }

    /// <summary>
    /// A reference asset that holds only the Spine animation name.
    /// </summary>
    private static AnimationReferenceAsset SpineAnimation(string name)
    {
        var asset = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
        asset.animationName = name;
        return asset;
    }

    /// <summary>
    /// Home ground spans x −10 to 30, and the eat, toilet and change-cloth triggers stand on it.
    /// </summary>
    private static void BuildHome0()
    {
        Ground("HomeGround", -10, 30);
        Trigger<HomeEatTrigger>("Eat", 2, 0, TriggerType.Item);
        Trigger<ToiletTrigger>("Toilet", 5.5f, 0, TriggerType.Item);
        Trigger<ChangeClothTrigger>("ChangeCloth", 10, 0, TriggerType.Item);
    }

    /// <summary>
    /// Builds the second home scene. It creates no ground of its own, and its rain is a looping
    /// AudioSource handed to HomeRainAudio with its two bound vectors.
    /// </summary>
    private static void BuildHome1()
    {
        Trigger<ShowerTrigger>("Shower", 8, 0, TriggerType.Item);
        Trigger<SleepTrigger>("Sleep", 12.3f, 0, TriggerType.Item);
        var rain = Obj("Rain", 20, 0);
        var rainSource = rain.AddComponent<AudioSource>();
        rainSource.clip = Clip("rain");
        rainSource.loop = true;
        rain.AddComponent<HomeRainAudio>().Set("minBound", new Vector2(-12, 12)).Set("maxBound", new Vector2(-2, 2)).source = rainSource;
    }

    /// <summary>
    /// Centres a 1 tall terrain box between from and to with its top at y 0. For (−10, 30) that
    /// gives x 10 and a width of 40.
    /// </summary>
    private static void Ground(string name, float from, float to) => Box(Obj(name, (from + to) / 2, 0, null, TerrainLayer), to - from, 1, 0, -0.5f);

    #endregion

    #region Animator controllers

    /// <summary>
    /// Adds an Animator running the given controller and returns it, so builders can pass it
    /// straight into Set.
    /// </summary>
    private static Animator Animated(GameObject obj, RuntimeAnimatorController controller)
    {
        var animator = obj.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    /// <summary>
    /// Each call creates a new instance, so states never share a behaviour; HomeController relies
    /// on this to give each finish behaviour its own type.
    /// </summary>
    private static T Behaviour<T>() where T : StateMachineBehaviour => ScriptableObject.CreateInstance<T>();

    /// <summary>A state that any state enters on the trigger, and that goes back to Idle at its end.</summary>
    private static AnimatorState Action(RuntimeAnimatorController controller, string name, float length, string trigger, params StateMachineBehaviour[] behaviours)
    {
        controller.AddTransition(null, name, trigger);
        // Returns the new state, so callers can chain Event calls on it.
        return controller.AddState(name, length, behaviours).Then("Idle");
    }

    /// <summary>A state that any state enters on the trigger of its name, and that stays at its end.</summary>
    private static void Last(RuntimeAnimatorController controller, string name, float length, params StateMachineBehaviour[] behaviours)
    {
        // The trigger has the same name as the state, for example "Killed" enters Killed.
        controller.AddTransition(null, name, name);
        controller.AddState(name, length, behaviours);
    }

    /// <summary>Idle and a looping move with its footsteps, one way on Speed above zero and back at zero.</summary>
    private static void Locomotion(RuntimeAnimatorController controller, string move, float length)
    {
        // The 0.01 threshold in both directions means a Speed of 0.01 or more leaves Idle, and a
        // Speed under 0.01 returns to it. For Run at 0.6, footsteps fire at 0 and 0.3.
        controller.AddState("Idle", 1).Loop();
        controller.AddState(move, length).Loop().Event(0, "Footsteps").Event(length / 2, "Footsteps");
        controller.AddTransition("Idle", move, "Speed", AnimatorConditionMode.Greater, 0.01f);
        controller.AddTransition(move, "Idle", "Speed", AnimatorConditionMode.Less, 0.01f);
    }

    /// <summary>
    /// Builds the combat animator. Idle and Run can start a jump when VelocityY exceeds 0.1, or
    /// start a fall when not grounded. Jump lands through JumpDown, while Fall goes straight to
    /// Idle. Action states for shooting, reloading, melee, injection, throwing and injury are
    /// entered from any state, and Killed is final.
    /// </summary>
    private static RuntimeAnimatorController CombatController()
    {
        var controller = new RuntimeAnimatorController();
        Locomotion(controller, "Run", 0.6f);
        controller.AddState("Jump", 0.5f).Loop();
        controller.AddState("Fall", 0.5f, Behaviour<AnimStateJumpDownImmdiately>()).Loop();
        controller.AddState("JumpDown", 0.2f, Behaviour<AnimStateJumpDown>()).Then("Idle");
        foreach (var from in new[] { "Idle", "Run" })
        {
            controller.AddTransition(from, "Jump", "VelocityY", AnimatorConditionMode.Greater, 0.1f);
            controller.AddTransition(from, "Fall", "IsGrounded", AnimatorConditionMode.IfNot);
        }
        controller.AddTransition("Jump", "JumpDown", "IsGrounded", AnimatorConditionMode.If);
        controller.AddTransition("Fall", "Idle", "IsGrounded", AnimatorConditionMode.If);

        Action(controller, "Shoot", 0.1f, "Shoot", Behaviour<AnimStateShoot>());
        // The Reload state is entered by the "Reloading" trigger, not by its own name, and raises
        // Reload0 at 0.6 of its 1 length.
        Action(controller, "Reload", 1, "Reloading", Behaviour<AnimStateReload>()).Event(0.6f, "Reload0");
        // Close combat raises its event twice, at 0.2 and 0.3.
        Action(controller, "CloseCombat", 0.5f, "CloseCombat", Behaviour<AnimStateCloseCombat>()).Event(0.2f, "CloseCombat").Event(0.3f, "CloseCombat");
        Action(controller, "Injection", 1, "Injecting0", Behaviour<AnimStateInjection>()).Event(0.5f, "Injection");
        // Injection has a second entry trigger, so both "Injecting0" and "Injecting1" start the
        // same state.
        controller.AddTransition(null, "Injection", "Injecting1");
        controller.AddState("SwitchWeapon", 0.4f, Behaviour<AnimStateSwitchWeapon>()).Then("Idle");
        // Eight triggers lead to SwitchWeapon: SwitchTo and Using for each of Pistol, Rifle, Mg
        // and Mp5.
        foreach (var gun in new[] { "Pistol", "Rifle", "Mg", "Mp5" })
        {
            controller.AddTransition(null, "SwitchWeapon", "SwitchTo" + gun);
            controller.AddTransition(null, "SwitchWeapon", "Using" + gun);
        }
        Action(controller, "Throw", 0.6f, "Throwing", Behaviour<AnimStateThrow>());
        Action(controller, "Injured", 0.3f, "Injured", Behaviour<AnimStateInjured>());
        Last(controller, "Killed", 1, Behaviour<AnimStateKilled>());
        return controller;
    }

    /// <summary>
    /// One action per HomeInteractives member, named and triggered by that member. ChangeCloth
    /// lasts 2 and every other member lasts 3, and each has its own finish behaviour carrying its
    /// type.
    /// </summary>
    private static RuntimeAnimatorController HomeController()
    {
        var controller = new RuntimeAnimatorController();
        Locomotion(controller, "Walk", 0.8f);
        foreach (var type in Enum.GetValues<PlayerInteractive.HomeInteractives>())
        {
            var finish = Behaviour<AnimStateHomeFinish>();
            finish.type = type;
            Action(controller, type.ToString(), type == PlayerInteractive.HomeInteractives.ChangeCloth ? 2 : 3, type.ToString(), finish);
        }
        return controller;
    }

    /// <summary>
    /// Closed and Opened loop. Up leads to Opened, and Down leads to Closed. The "Use" trigger runs
    /// Save0, then the use state, then Opened, so a SaveMachine plays Save0, Save, Opened.
    /// </summary>
    private static RuntimeAnimatorController MachineController(string useState, StateMachineBehaviour useFinish)
    {
        var controller = new RuntimeAnimatorController();
        controller.AddState("Closed", 1).Loop();
        controller.AddState("Up", 1, Behaviour<MachineAnimStateUp>()).Then("Opened");
        controller.AddState("Opened", 1).Loop();
        controller.AddState("Down", 1, Behaviour<MachineAnimStateDown>()).Then("Closed");
        controller.AddState("Save0", 1, Behaviour<MachineAnimStateSave0>()).Then(useState);
        controller.AddState(useState, 1, useFinish).Then("Opened");
        controller.AddTransition(null, "Up", "Up");
        controller.AddTransition(null, "Down", "Down");
        controller.AddTransition(null, "Save0", "Use");
        return controller;
    }

    /// <summary>
    /// Every monster controller gets Idle, Walk, Injured, two death states and Execute. M5 also
    /// gets a looping Sleep, a Down action and an any-state "Idle" trigger. Attack states are added
    /// only for a SimpleMonster.
    /// </summary>
    private static RuntimeAnimatorController MonsterController(MonsterBase monster, int attacks)
    {
        var controller = new RuntimeAnimatorController();
        bool simple = monster is SimpleMonster;
        if (monster is M5)
        {
            controller.AddState("Sleep", 1).Loop();
            Action(controller, "Down", 1.5f, "Down", Behaviour<M5AnimStateDown>());
            controller.AddTransition(null, "Idle", "Idle");
        }
        Locomotion(controller, "Walk", 0.8f);
        for (int i = 0; simple && i < attacks; i++)
        {
            // Attack 2 lasts 1.4, with events at 0 and 1.2; every other attack lasts 0.8, with
            // events at 0.3 and 0.5. So Attack0 raises Attack0Begin at 0.3 and Attack0End at 0.5.
            Action(controller, "Attack" + i, i == 2 ? 1.4f : 0.8f, "Attack" + i, Behaviour<MonsterAnimStateAttack>())
                .Event(i == 2 ? 0 : 0.3f, $"Attack{i}Begin").Event(i == 2 ? 1.2f : 0.5f, $"Attack{i}End");
        }
        // The Injured state always exists, but it carries MonsterAnimStateInjured only for a
        // SimpleMonster.
        Action(controller, "Injured", 0.4f, "Injured", simple ? new StateMachineBehaviour[] { Behaviour<MonsterAnimStateInjured>() } : new StateMachineBehaviour[0]);
        Last(controller, "Dead0", 1);
        Last(controller, "Dead1", 1);
        Last(controller, "Execute", 2, Behaviour<AnimStateExecute>());
        return controller;
    }

    /// <summary>
    /// Idle loops every 4. With attackWindow set, its six events fire at 0, 1, 1.4, 2, 3 and 3.4
    /// within each loop. Execute is final.
    /// </summary>
    private static RuntimeAnimatorController TrapController(bool attackWindow)
    {
        var controller = new RuntimeAnimatorController();
        var idle = controller.AddState("Idle", 4).Loop();
        if (attackWindow)
        {
            idle.Event(0, "Idle0Begin").Event(1, "Attack0Begin").Event(1.4f, "Attack0End")
                .Event(2, "Idle1Begin").Event(3, "Attack1Begin").Event(3.4f, "Attack2End");
        }
        Last(controller, "Execute", 2, Behaviour<AnimStateExecute>());
        return controller;
    }

    private static RuntimeAnimatorController Npc1Controller()
    {
        var controller = new RuntimeAnimatorController();
        controller.AddState("Idle", 1).Loop();
        Action(controller, "Look", 1, "Look");
        // Brain's Action state chains a further Then("Dead"), and Dead is final.
        Action(controller, "Brain", 2, "Brain", Behaviour<Npc1AnimStateBrain>()).Then("Dead");
        Last(controller, "Dead", 1);
        return controller;
    }

    private static RuntimeAnimatorController Npc2Controller()
    {
        var controller = new RuntimeAnimatorController();
        // Both states carry a MecanimToAnimationHandler, so the Spine handler built in
        // SpineHandler hears of each state; Change returns to Idle.
        controller.AddState("Idle", 1, Behaviour<MecanimToAnimationHandler>()).Loop();
        Action(controller, "Change", 2, "Change", Behaviour<MecanimToAnimationHandler>(), Behaviour<Npc2AnimStateChange>());
        return controller;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Position is local and z is 0. The parent is set with worldPositionStays false, so x and y
    /// are measured from the parent's origin.
    /// </summary>
    private static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null, int layer = 0)
    {
        var obj = new GameObject(name) { layer = layer };
        if (parent != null) obj.transform.SetParent(parent, false);
        obj.transform.localPosition = new Vector3(x, y);
        return obj;
    }

    /// <summary>
    /// UI objects get a RectTransform but no position. When active is false, the object starts
    /// hidden.
    /// </summary>
    private static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var obj = new GameObject(name, typeof(RectTransform));
        if (parent != null) obj.transform.SetParent(parent, false);
        obj.SetActive(active);
        return obj;
    }

    private static CanvasGroup Group(string name, Transform parent) => Ui(name, parent).AddComponent<CanvasGroup>();

    private static Button Btn(string name, Transform parent, bool active = true) => Ui(name, parent, active).AddComponent<Button>();

    private static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The box spans offsetX ± width/2 and offsetY ± height/2 around the object's origin. It blocks
    /// movement unless trigger is true.
    /// </summary>
    private static BoxCollider2D Box(GameObject obj, float width, float height, float offsetX, float offsetY, bool trigger = false)
    {
        var box = obj.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.offset = new Vector2(offsetX, offsetY);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Every trigger sits on TriggerLayer with a 1 by 2 trigger box spanning y 0 to 2. Its
    /// interactive icon floats just above, at 2.3, with enable and disable sprites.
    /// </summary>
    private static T Trigger<T>(string name, float x, float y, TriggerType type, Transform parent = null) where T : WorldTrigger
    {
        var obj = Obj(name, x, y, parent, TriggerLayer);
        Box(obj, 1, 2, 0, 1, true);
        var trigger = obj.AddComponent<T>();
        trigger.triggerType = type;
        var icon = Obj("Icon", 0, 2.3f, obj.transform);
        trigger.interactiveIcon = icon.AddComponent<InteractiveIcon>().Set("visualRnder", icon.AddComponent<SpriteRenderer>())
            .Set("enableSprite", Sprite("IconEnable")).Set("disableSprite", Sprite("IconDisable"));
        return trigger;
    }

    /// <summary>
    /// Adds a GUID component to the owner's object and gives it the id string.
    /// </summary>
    private static GUID Guid(Component owner, string id)
    {
        var guid = owner.gameObject.AddComponent<GUID>();
        guid.id = id;
        return guid;
    }

    /// <summary>
    /// One WorldSound per name, each with a placeholder clip of the same name.
    /// </summary>
    private static WorldAudio Audio(GameObject obj, params string[] names)
    {
        var audio = obj.AddComponent<WorldAudio>();
        audio.worldSounds = names.Select(n => new WorldSound { clipName = n, clip = Clip(n) }).ToArray();
        return audio;
    }

    /// <summary>
    /// Each tuple becomes one sentence with its four languages, and every sentence shares a
    /// placeholder clip named "voice".
    /// </summary>
    private static DialogSO Dialog(params (string en, string sc, string jp, string tc)[] sentences)
    {
        var dialog = ScriptableObject.CreateInstance<DialogSO>();
        dialog.sentences = sentences.Select(s => new DialogSentence { enSentence = s.en, scSentence = s.sc, jpSentence = s.jp, tcSentence = s.tc, clip = Clip("voice") }).ToArray();
        return dialog;
    }

    /// <summary>
    /// Only the name is set, so sprites are told apart by name alone.
    /// </summary>
    private static Sprite Sprite(string name) => new Sprite { name = name };

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    #endregion
}
