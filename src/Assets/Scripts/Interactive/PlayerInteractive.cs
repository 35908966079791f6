/*
 * Runs the player's per-frame input and combat behaviour: aiming, shooting, reloading, weapon
 * switching, injections, close combat, the flashlight, trigger and elevator interaction, plus
 * home-scene activities. Update first steps the aim weight, then (with no menu open and no
 * new-game flag) reads input, moves the aim target bone to the mouse, fades the flashlight and
 * repositions muzzle effects. Most actions start in a Try method that checks busy flags, sets its
 * own flag and fires an animator trigger. Public methods such as ReloadFinish, ShootFinish,
 * SwitchWeaponFinish, InjectionFinish and CloseCombatFinish are called from outside this class to
 * clear those flags, and the player stays blocked until they are. Transport, save and home
 * interactions hide the player or lock input and lock the camera, then undo this in a matching
 * Finish call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Spine;
using Spine.Unity;
using Random = UnityEngine.Random;

public class PlayerInteractive : MonoBehaviour
{
    /// <summary>
    /// Passed to each pooled tracer's Init in TryShoot, along with the muzzle point and the point
    /// where the shot stops.
    /// </summary>
    [SerializeField] private float bulletTracerSpeed = 30f;

    /// <summary>
    /// The interact key picks one trigger from activeTriggersList. The two elevator keys are read
    /// only while an elevator area is set, and that case takes precedence over triggers.
    /// </summary>
    [Space(10)]
    public KeyCode interactiveKey = KeyCode.E;
    public KeyCode goDownElevatorKey = KeyCode.S;
    public KeyCode goUpElevatorKey = KeyCode.W;

    /// <summary>
    /// When true, CanShoot starts a reload the moment it finds the selected gun's count at zero, so
    /// holding fire on an empty gun reloads it.
    /// </summary>
    [SerializeField] private bool autoReload = true;

    [Header("Aim")]
    [Space(10)]
    [SerializeField, Range(90, 180)] private float maxAimHalfAngle = 90f;
    [SerializeField, Range(2.5f, 5f)] private float resetAimTime = 3f;
    /// <summary>
    /// Seconds for UpdateWeight to move aimWeight across the whole 0 to 1 range. Raising uses
    /// raiseUpTime and lowering uses dropDownTime. For example, 0.2 at 60 fps gives a step of about
    /// 0.083 per frame, reaching 1 in about 12 frames.
    /// </summary>
    [SerializeField] private float raiseUpTime = 0.2f;
    [SerializeField] private float fastAimRaiseUpTime = 0.1f;
    [SerializeField] private float dropDownTime = 0.1f;
    /// <summary>
    /// Flight time used in Awake. Together with throwDst and throwVelocityY it fixes the grenade
    /// launch velocity and gravity.
    /// </summary>
    [SerializeField] private float arriveTime = 0.2f;
    [SerializeField, Range(64, 256)] private float resolution = 128f;

    [SerializeField, Range(0.5f, 2f)] private float throwCD = 2f;
    [SerializeField, Range(0.1f, 2f)] private float interactiveRadius = 1f;

    /// <summary>
    /// Intensity units removed per second from muzzleLightIntensity. For example, a target of 2 at
    /// speed 30 fades out in about 0.067 s.
    /// </summary>
    [SerializeField] private float muzzleLightFadeSpeed = 30f;

    public float rollIncreaseToFullTime;

    private float flashLightTurnOnCD = 0.5f;
    private float nextFlashlightTurnOnTime = -1f;

    /// <summary>
    /// Filled by AddTrigger and emptied by RemoveTrigger. As a List it keeps duplicates, and Remove
    /// takes out only the first match.
    /// </summary>
    private List<WorldTrigger> activeTriggersList = new();

    /// <summary>
    /// Layers the shooting raycast in TryShoot can hit. Anything outside this mask is passed
    /// through.
    /// </summary>
    [Space(10), SerializeField] public LayerMask hitLayer;

    [SerializeField] private Player player;
    [SerializeField] private PlayerController playerController;
    [SerializeField] private WorldAudio audio;
    [SerializeField] private PlayerPooler playerPooler;
    public Inventory inventory;
    [SerializeField] private PlayerUI ui;

    /// <summary>
    /// Only the renderer that matches player.playerType is toggled by HideVisual and ShowVisual.
    /// </summary>
    [SerializeField] private MeshRenderer combatVisualRnder;
    [SerializeField] private MeshRenderer homeVisualRnder;
    public Animator combatAnimator;
    public Animator homeAnimator;
    /// <summary>
    /// All bones below are looked up on this skeleton. Its transform converts bone positions to
    /// world space and converts mouse points to skeleton space.
    /// </summary>
    [SerializeField] private SkeletonMecanim combatSM;
    [SerializeField] private SkeletonMecanim homeSM;

    [SerializeField] private BulletTracer bulletTracerPrefab;

    private GameCamera gameCamera;
    private ScreenEffect screenEffect;

    /// <summary>
    /// Each bone name is resolved once in Awake through Skeleton.FindBone. A name with no match
    /// leaves the Bone field null. targetBone is the point HandleAim moves to the mouse.
    /// </summary>
    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string targetBoneName;
    private Bone targetBone;

    /// <summary>
    /// Muzzle bone for rifles. It is both the raycast origin and the muzzle-fire position when a
    /// rifle is selected.
    /// </summary>
    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string rifleAimTargetBoneName;
    private Bone rifleAimTargetBone;

    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string leftHandBoneName;
    private Bone leftHandBone;

    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string aimBaseBoneName;
    /// <summary>
    /// Its world rotation gives the shot direction. Its distance to the muzzle bone is added to the
    /// raycast length.
    /// </summary>
    private Bone aimBaseBone;

    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string bulletFallBoneName;
    /// <summary>
    /// The pose of this bone (position and rotation) is where each shot's pooled bullet object is
    /// initialised.
    /// </summary>
    private Bone bulletFallBone;

    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string pistolAimTargetBoneName;
    private Bone pistolAimTargetBone;

    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string mgAimTargetBoneName;
    private Bone mgAimTargetBone;

    [SpineBone(dataField: "skeletonAnimation"), SerializeField]
    private string mp5AimTargetBoneName;
    private Bone mp5AimTargetBone;

    /// <summary>
    /// Grenade launch parameters. grenadeVelocity and grenadeGravity are derived from them once in
    /// Awake.
    /// </summary>
    [Space(10), Header("Grenades")] [SerializeField]
    private float throwVelocityY;
    [SerializeField] private float throwDst;
    [SerializeField] private Grenade grenadePrefab;
    [SerializeField] private Transform grenadeOrigin;
    private Vector2 grenadeVelocity;
    private float grenadeGravity;

    [Space(10), Header("Close Combat")]
    [SerializeField] private Collider2D hitArea;
    /// <summary>
    /// Damage dealt to each monster at most once per swing.
    /// </summary>
    [SerializeField, Range(0f, 10f)] private float closeCombatDamage;
    /// <summary>
    /// Swings a full energy bar allows. Awake turns this into eachCombatCost = 1 / maxCombatTimes,
    /// so 4 costs 0.25 energy per swing, and 0 makes the cost infinite.
    /// </summary>
    [SerializeField] private float maxCombatTimes;
    private float eachCombatCost;

    [Space(10), Header("Interactive")]
    [SerializeField] private LayerMask interactiveMask;

    [Space(10), Header("Light")]
    [SerializeField] private Light muzzleLight;
    [SerializeField] private Transform pistolMuzzleFire;
    [SerializeField] private Transform rifleMuzzleFire;
    [SerializeField] private Transform mgMuzzleFire;
    [SerializeField, Range(0.5f, 3)] private float muzzleLightIntensityTarget;

    /// <summary>
    /// flashLight follows the mouse. Both lights get the same intensity from HandleFlashlight.
    /// </summary>
    [SerializeField] private Light flashLight;
    [SerializeField] private Light headFlashlight;

    /// <summary>
    /// Current muzzle-light intensity. While it is above zero, the selected gun's muzzle-fire
    /// object stays visible.
    /// </summary>
    private float muzzleLightIntensity;

    /// <summary>
    /// Set by SetElevatorArea. While it is non-null, interaction input only drives the elevator.
    /// </summary>
    private ElevatorArea activeElevatorArea;

    // State
    [Space(10), Header("State")]
    public bool isAiming;
    public bool isSwitchingWeapon;
    /// <summary>
    /// Set by SwitchWeaponFinish when a switch ends while aiming. UpdateWeight clears it, together
    /// with isSwitchingWeapon, once the aim weight reaches its target. RollFinish also clears it.
    /// </summary>
    [SerializeField] private bool isFastAimAfterSwitchWeapon;
    [SerializeField] private bool isReloading;
    [SerializeField] private bool isThrowing;
    [SerializeField] private bool isInjecting;
    [SerializeField] private bool isShooting;
    public bool disableInput;
    public bool isHiding;
    public bool isCloseCombating;

    /// <summary>
    /// While true, CanShoot refuses, so a left button held from before cannot fire. StopAim sets it
    /// when the button is down and TryCloseCombat sets it on a swing. Releasing the button, or
    /// finishing a transport or save, clears it.
    /// </summary>
    [SerializeField] private bool needToCancelAttackHelding;

    public GunSO selectedGun;
    public MedicineSO selectedMedicine;
    public ThrowingSO selectedThrowing;

    /// <summary>
    /// Latched by each shot and cleared on button release or StopAim. For a gun with canRepeat
    /// false this allows one shot per press.
    /// </summary>
    private bool alreadyShoot;
    private float throwCDLeft;

    /// <summary>
    /// Animator parameter hashes are computed once, so the per-frame SetTrigger, SetBool and
    /// SetFloat calls avoid string lookups.
    /// </summary>
    private static int anpropReloading = Animator.StringToHash("Reloading");
    private static int anpropUsingPistol = Animator.StringToHash("UsingPistol");
    private static int anpropUsingRifle = Animator.StringToHash("UsingRifle");
    private static int anpropUsingMg = Animator.StringToHash("UsingMg");
    private static int anpropUsingMp5 = Animator.StringToHash("UsingMp5");
    private static int anpropAimWeight = Animator.StringToHash("AimWeight");
    private static int anpropThrowing = Animator.StringToHash("Throwing");
    private static int anpropInjecting0 = Animator.StringToHash("Injecting0");
    private static int anpropInjecting1 = Animator.StringToHash("Injecting1");
    private static int anpropEquipPistol = Animator.StringToHash("EquipPistol");
    private static int anpropEquipRifle = Animator.StringToHash("EquipRifle");
    private static int anpropEquipMg = Animator.StringToHash("EquipMg");
    private static int anpropEquipMp5 = Animator.StringToHash("EquipMp5");
    private static int anpropCloseCombat = Animator.StringToHash("CloseCombat");
    private static int anpropSwitchToRifle = Animator.StringToHash("SwitchToRifle");
    private static int anpropSwitchToPistol = Animator.StringToHash("SwitchToPistol");
    private static int anpropSwitchToMg = Animator.StringToHash("SwitchToMg");
    private static int anpropSwitchToMp5 = Animator.StringToHash("SwitchToMp5");
    private static int anpropStopAim = Animator.StringToHash("StopAim");
    private static int anpropShoot = Animator.StringToHash("Shoot");
    private static int anpropShower = Animator.StringToHash("Shower");

    private static int anpropEat = Animator.StringToHash("Eat");
    private static int anpropChangeCloth = Animator.StringToHash("ChangeCloth");
    private static int anpropToilet = Animator.StringToHash("Toilet");
    private static int anpropSleep = Animator.StringToHash("Sleep");

    /// <summary>
    /// Animator layer indices. Layer 1 is zeroed while rolling. Layer 2 carries the aim pose and
    /// follows aimWeight.
    /// </summary>
    private const int weaponLayerIndex = 1;
    private const int aimLayerIndex = 2;
    /// <summary>
    /// aimWeight is the value applied to the aim layer. aimWeightTarget is where UpdateWeight moves
    /// it. SetAimWeight with immdiately true sets both at once.
    /// </summary>
    private float aimWeight;
    private float aimWeightTarget;


    /// <summary>
    /// flashLightTarget is -1 when no fade is running, otherwise 0 or 1. Both fields start at 0, so
    /// the first HandleFlashlight call sees a finished fade to 0 and switches both light objects
    /// off.
    /// </summary>
    private float flashLightTarget;
    private float flashLightFactor;

    /// <summary>
    /// Time.time before which CanShoot fails. Each shot sets it to Time.time plus the gun's
    /// shootCD.
    /// </summary>
    private float nextShootTime = -1f;
    /// <summary>
    /// Aim target saved by TryReload for ReloadFinish to restore. -1 means nothing to restore, and
    /// StopAim resets it to -1.
    /// </summary>
    private float prevAimWeight = -1f;

    /// <summary>
    /// Monsters already damaged in the current swing. It is cleared by TryCloseCombat, so a monster
    /// with several DamageArea colliders is hit only once per swing.
    /// </summary>
    private HashSet<MonsterBase> hittedMonsters = new();

    /// <summary>
    /// Trigger that started the running home interaction. HomeInteractiveFinish releases it and
    /// clears this field.
    /// </summary>
    private WorldTrigger interactiveTrigger;

    /// <summary>
    /// The value chosen here is passed again to HomeInteractiveFinish to pick the matching
    /// clean-up.
    /// </summary>
    public enum HomeInteractives {
        Toilet = 0, Eat = 1, ChangeCloth = 2, Sleep = 3, Shower = 4
    }
    /// <summary>
    /// Disables only the renderer for the current player type. isHiding then makes HandleInput,
    /// HandleAim and TryStartAim return early until ShowVisual clears it.
    /// </summary>
    public void HideVisual()
    {
        if (player.playerType == PlayerType.Combat)
            combatVisualRnder.enabled = false;
        else
            homeVisualRnder.enabled = false;
        isHiding = true;
    }

    public void ShowVisual()
    {
        if (player.playerType == PlayerType.Combat)
            combatVisualRnder.enabled = true;
        else
            homeVisualRnder.enabled = true;
        isHiding = false;
    }

    /// <summary>
    /// Talking is blocked while shooting or rolling. Aiming or hiding does not block it, unlike
    /// CanUseMachine.
    /// </summary>
    public bool CanTalkWithNpc()
    {
        if (isShooting)
            return false;
        if (playerController.isRolling)
            return false;
        return true;
    }

    public bool CanUseMachine()
    {
        if (isAiming)
            return false;
        if (isShooting)
            return false;
        if (playerController.isRolling)
            return false;
        if (isHiding)
            return false;
        return true;
    }

    /// <summary>
    /// First half of a transport, paired with TransportFinish. It hides the player, drops aim,
    /// fixes the camera on the machine and turns the player to face the machine direction.
    /// </summary>
    public void TransportStart(TransportMachine machine)
    {
        HideVisual();
        StopAim();
        gameCamera.LockOn(machine.transform.position);
        playerController.FlipTo(true);
    }
    public void TransportFinish(TransportMachine machine, Vector3 pos)
    {
        transform.position = pos;
        ShowVisual();

        // Clears the hold block, so a left button press from before the transport does not keep
        // shooting blocked.
        needToCancelAttackHelding = false;
        gameCamera.Unlock();
    }

    public void SaveGameStart(SaveMachine machine)
    {
        HideVisual();
        StopAim();
        gameCamera.LockOn(machine.transform.position);
        playerController.FlipTo(true);
    }
    public void SaveGameFinish(SaveMachine machine, Vector3 playerPos)
    {
        transform.position = playerPos;
        ShowVisual();

        needToCancelAttackHelding = false;
        gameCamera.Unlock();

        // The flags are combined with a bitwise OR, so one call saves player state, inventory and
        // map together.
        Saves.Instance.Save(Saves.SaveFlag.PLAYER_STATE | Saves.SaveFlag.INVENTORY | Saves.SaveFlag.MAP, null);
    }

    /// <summary>
    /// Snaps the aim weight and the weapon layer to zero. UpdateWeight skips frames while rolling,
    /// so these values hold until RollFinish.
    /// </summary>
    public void RollStart()
    {
        isShooting = false;

        SetAimWeight(0, true);
        combatAnimator.SetLayerWeight(weaponLayerIndex, 0f);
        audio.Play("roll");
    }
    public void RollFinish()
    {
        // If aim is still held after a roll, full aim comes back at once instead of ramping. Any
        // pending post-switch state is dropped and the weapon layer is restored.
        if (isAiming)
        {
            SetAimWeight(1, true);
            combatAnimator.SetLayerWeight(aimLayerIndex, 1f);
            combatAnimator.SetFloat(anpropAimWeight, 1f);
        }

        isFastAimAfterSwitchWeapon = false;
        isSwitchingWeapon = false;
        combatAnimator.SetLayerWeight(weaponLayerIndex, 1f);
    }

    private void Awake()
    {
        // Bone Init
        targetBone = combatSM.Skeleton.FindBone(targetBoneName);
        rifleAimTargetBone = combatSM.Skeleton.FindBone(rifleAimTargetBoneName);
        leftHandBone = combatSM.Skeleton.FindBone(leftHandBoneName);
        aimBaseBone = combatSM.Skeleton.FindBone(aimBaseBoneName);
        bulletFallBone = combatSM.Skeleton.FindBone(bulletFallBoneName);
        pistolAimTargetBone = combatSM.Skeleton.FindBone(pistolAimTargetBoneName);
        mgAimTargetBone = combatSM.Skeleton.FindBone(mgAimTargetBoneName);
        mp5AimTargetBone = combatSM.Skeleton.FindBone(mp5AimTargetBoneName);

        // Horizontal speed covers throwDst in arriveTime. Gravity solves y(t) = vy·t + g·t²/2 for
        // landing back at the player's y. For example, an origin 1 above the player, vy 5 and t
        // 0.2 give g = 2·(−1 − 1)/0.04 = −100.
        grenadeVelocity = new Vector2(throwDst / arriveTime, throwVelocityY);
        grenadeGravity =
            ((-(grenadeOrigin.position.y - transform.position.y) - throwVelocityY * arriveTime) * 2) /
            (arriveTime * arriveTime);

        eachCombatCost = 1 / maxCombatTimes;
    }

    /// <summary>
    /// StopAim is subscribed to both static open events and removed again in OnDisable, so a
    /// disabled component does not react to menus opening.
    /// </summary>
    private void OnEnable()
    {
        GameUI.onOpen += StopAim;
        PlayerUI.onOpen += StopAim;
    }

    private void OnDisable()
    {
        GameUI.onOpen -= StopAim;
        PlayerUI.onOpen -= StopAim;
    }

    /// <summary>
    /// The aim layer starts at weight 0, matching aimWeight's default of 0.
    /// </summary>
    private void Start()
    {
        gameCamera = Engine.gameCamera;
        screenEffect = gameCamera.GetComponent<ScreenEffect>();

        ui.UpdateWeaponMarkEnable();
        ui.UpdateWeaponPanel(selectedGun, selectedMedicine, selectedThrowing);

        combatAnimator.SetLayerWeight(aimLayerIndex, 0f);
    }

    private void Update()
    {
        // Runs before the menu and new-game checks, so an aim ramp already under way keeps
        // updating while a menu is open.
        UpdateWeight();

        if (GameUI.Instance.usingMenu)
            return;

        if (Engine.Instance.newGameFlag)
            return;

        HandleInput();
        HandleAim();
        HandleFlashlight();
        UpdateAboutWeapon();
    }

    /// <summary>
    /// Mirrors the hit area's local x to the side faceDir points to. For example, faceDir −1 with x
    /// 0.8 has sign 1, so x becomes −0.8. Mathf.Sign(0) is 1, so x 0 stays 0.
    /// </summary>
    public void CheckFlipHitArea(int faceDir)
    {
        Vector3 localPos = hitArea.transform.localPosition;
        if (faceDir != Mathf.Sign(localPos.x))
            localPos.x *= -1;
        hitArea.transform.localPosition = localPos;
    }

    /// <summary>
    /// World position of a combat-skeleton bone, through the skeleton object's transform.
    /// </summary>
    private Vector3 GetBoneWorldPos(Bone bone)
    {
        return bone.GetWorldPosition(combatSM.transform);
    }
    /// <summary>
    /// Returns the bone's Spine world rotation value in degrees. Callers use it as a z angle, and
    /// TryShoot turns it into radians.
    /// </summary>
    private float GetBoneWorldRotationZ(Bone bone)
    {
        return bone.WorldRotationX;
    }
    
    public void AddTrigger(WorldTrigger trigger) {
        activeTriggersList.Add(trigger);
    }

    public void RemoveTrigger(WorldTrigger trigger) {
        activeTriggersList.Remove(trigger);
    }

    public void SetElevatorArea(ElevatorArea area) {
        activeElevatorArea = area;
    }

    /// <summary>
    /// Inside an elevator area, W and S call the elevator with a direction of +1 or −1. The method
    /// then returns whether or not a key was pressed, so triggers are ignored there.
    /// </summary>
    private void HandleInteractiveInput() {
        if (activeElevatorArea != null) {
            bool down = Input.GetKeyDown(goDownElevatorKey);
            bool up = Input.GetKeyDown(goUpElevatorKey);
            Elevator e = activeElevatorArea.elevator;
            if (down) {
                e.Call(-1, -1);
            } else if (up) {
                e.Call(-1, +1);
            }
            return;
        }

        if (activeTriggersList.Count == 0)
            return;

        // Priority
        if (Input.GetKeyDown(interactiveKey)) {
            // Picks the trigger with the lowest TriggerType value, starting from Recording. Ties
            // go to the later entry, because the comparison uses <=.
            WorldTrigger selectedTrigger = null;
            TriggerType selectedTriggerType = TriggerType.Recording;
            foreach (WorldTrigger trigger in activeTriggersList) {
                if (trigger.triggerType <= selectedTriggerType) {
                    selectedTrigger = trigger;
                    selectedTriggerType = trigger.triggerType;
                }
            }

            // Rolling blocks only save machines and talkers. Other trigger types fire even
            // mid-roll.
            bool CanTrigger(TriggerType type) {
                if (type == TriggerType.SaveMachine && playerController.isRolling)
                    return false;
                if (type == TriggerType.Talker && playerController.isRolling)
                    return false;
                return true;
            }

            if (CanTrigger(selectedTriggerType))
                selectedTrigger.InteractiveWithPlayer(this);
        }
    }

    /// <summary>
    /// Adds the item to the inventory and shows the pickup display. A gun goes into the slot given
    /// by its weaponLevel, and a normal switch to it is attempted, which CanSwitchWeapon rejects
    /// when no gun is selected yet or the player is busy.
    /// </summary>
    public void Pickup(ItemInfo info) {
        audio.Play("pickup");
        print("pick up");

        inventory.Add(info.itemSO, info.count);
        ui.pickupDisplay.StartDisplay(info);

        if (info.itemSO.type == ItemType.Gun) {
            GunSO gun = info.itemSO as GunSO;
            inventory.gunSlots[(int)gun.weaponLevel] = gun;
            ui.UpdateWeaponPanel(selectedGun, null, null);
            ui.UpdateWeaponMarkEnable();
            EquipGun((int)gun.weaponLevel, false);
        }
        else if (info.itemSO.type == ItemType.Valuables) {
            GameUI.Instance.GetItem(info.itemSO);
        }
    }

    /// <summary>
    /// Wraps a single valuable as an ItemInfo with count 1, so it follows the same inventory,
    /// display and GameUI path.
    /// </summary>
    public void Pickup(ValuableSO valuableSO) {
        Pickup(new ItemInfo() {
            itemSO = valuableSO,
            count = 1
        });
    }

    /// <summary>
    /// Nothing is read while hiding, dead, input-disabled, in a menu or during a fade. Otherwise
    /// zoom, interaction, flashlight and combat input are handled in that order.
    /// </summary>
    private void HandleInput()
    {
        if (isHiding || player.dead || disableInput)
            return;

        if (GameUI.Instance.usingMenu)
            return;

        if (GameUI.Instance.isFading)
            return;

        HandleCameraZoom();

        HandleInteractiveInput();

        HandleFlashlightInput();

        HandleCombatInput();
    }

    /// <summary>
    /// Combat keys work only for the combat player type. Keys 1 to 3 map to gun slots 0 to 2
    /// through EquipGun's normal switch path.
    /// </summary>
    void HandleCombatInput() {
        if (player.playerType != PlayerType.Combat)
            return;

        if (Input.GetKeyDown(KeyCode.R)) {
            TryReload();
        }
        
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            EquipGun(0, false);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            EquipGun(1, false);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            EquipGun(2, false);
        }

        if(Input.GetKeyDown(KeyCode.F)) {
            TryInjection();
        }

        // Aim
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButton(1)) {
            TryStartAim();
        }
        if (Input.GetMouseButtonUp(1)) {
            StopAim();
        }

        // Close Combat
        if (Input.GetMouseButtonDown(0) && !isAiming) {
            TryCloseCombat();
        }

        // Shoot
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0)) {
            if (isAiming)
                TryShoot();
        }

        // Releasing the left button lifts the hold block and the single-shot latch, so the next
        // press can fire.
        if (Input.GetMouseButtonUp(0)) {
            needToCancelAttackHelding = false;
            alreadyShoot = false;
        }
    }

    /// <summary>
    /// Zoom lasts only while Q is held: zoom in on press and zoom out on release.
    /// </summary>
    void HandleCameraZoom() {
        if (Input.GetKeyDown(KeyCode.Q)) {
            gameCamera.PlayerZoomIn();
        } else if (Input.GetKeyUp(KeyCode.Q)) {
            gameCamera.PlayerZoomOut();
        }
    }

    /// <summary>
    /// Aim is refused while hiding, swinging, reloading or injecting. On success only the target is
    /// set to 1, and UpdateWeight raises the weight over raiseUpTime.
    /// </summary>
    void TryStartAim() {
        if (isHiding)
            return;

        if (isCloseCombating || isReloading || isInjecting)
            return;

        if (isAiming)
            return;

        isAiming = true;
        ui.crosshair.UpdateSprite(true);

        SetAimWeight(1, false);
    }

    /// <summary>
    /// Ignored during a close-combat swing. If the left button is down, the hold block is set so
    /// re-aiming with the button still held cannot fire until it is released. The weight snaps to 0
    /// only while rolling, otherwise it drops over dropDownTime.
    /// </summary>
    public void StopAim() {
        if (isCloseCombating)
            return;

        if (Input.GetMouseButton(0))
        {
            needToCancelAttackHelding = true;
            combatAnimator.SetTrigger(anpropStopAim);
        }
        else
        {
            needToCancelAttackHelding = false;
        }
        isAiming = false;
        alreadyShoot = false;
        prevAimWeight = -1f;

        SetAimWeight(0, playerController.isRolling);
        rifleMuzzleFire.gameObject.SetActive(false);
        pistolMuzzleFire.gameObject.SetActive(false);
        ui.crosshair.UpdateSprite(false);

        if (playerController.isRolling)
        {
            combatAnimator.SetLayerWeight(aimLayerIndex, 0f);
            combatAnimator.SetFloat(anpropAimWeight, 0);
        }
    }

    /// <summary>
    /// Moves flashLightFactor toward its target at 1/duration per second. A full turn-on takes 0.15
    /// s and a turn-off 0.1 s. Both lights get factor × 0.8, so full brightness is 0.8.
    /// </summary>
    private void HandleFlashlight() {
        if (flashLightTarget == -1)
            return;

        float duration;
        if (flashLightTarget > 0.5f)
            duration = 0.15f;
        else
            duration = 0.1f;

        flashLightFactor = Mathf.MoveTowards(flashLightFactor, flashLightTarget, Time.deltaTime / duration);

        flashLight.intensity = flashLightFactor * 0.8f;
        headFlashlight.intensity = flashLightFactor * 0.8f;

        // A fade that ends at 1 just stops. A fade that ends at 0 also deactivates both light
        // objects, which HandleFlashlightInput turns back on.
        if (flashLightFactor == flashLightTarget) {
            if (flashLightFactor == 1) {
                flashLightTarget = -1f;
            }
            else if (flashLightFactor == 0f) {
                flashLight.gameObject.SetActive(false);
                headFlashlight.gameObject.SetActive(false);
                flashLightTarget = -1f;
            }
        }
    }
    /// <summary>
    /// T is accepted only when the factor is exactly 0 or 1, so presses during a fade are ignored.
    /// Turning on activates the objects first, so the fade is visible.
    /// </summary>
    private void HandleFlashlightInput() {
        if (Input.GetKeyDown(KeyCode.T)) {
            if (flashLightFactor == 0) {
                flashLight.gameObject.SetActive(true);
                headFlashlight.gameObject.SetActive(true);
                flashLightTarget = 1f;
                audio.Play("flashlight");
            }
            else if (flashLightFactor == 1) {
                flashLightTarget = 0;
                audio.Play("flashlight");
            }
        }
    }

    /// <summary>
    /// Injection needs ground contact, no roll, a selected medicine with count above zero and no
    /// other busy action. One of two injection triggers is chosen at random. The aim layer is
    /// zeroed without changing aimWeight, and InjectionFinish restores it.
    /// </summary>
    void TryInjection()
    {
        bool CanInjection() {
            if (playerController.isRolling)
                return false;
            if (!playerController.IsGrounded())
                return false;
            if (selectedMedicine == null)
                return false;
            if (isInjecting || isReloading || isThrowing || isSwitchingWeapon)
                return false;
            if (inventory.GetCount(selectedMedicine) == 0)
                return false;
            return true;
        }

        if (!CanInjection())
            return;

        isInjecting = true;
        isShooting = false;

        if (Helper.RandHalf())
            combatAnimator.SetTrigger(anpropInjecting0);
        else
            combatAnimator.SetTrigger(anpropInjecting1);

        combatAnimator.SetLayerWeight(aimLayerIndex, 0);

        audio.Play("injection");
    }

    /// <summary>
    /// Ignores empty slots and the medicine already selected. Otherwise it selects the medicine and
    /// refreshes the panel.
    /// </summary>
    public void EquipMedicine(int index) {
        MedicineSO medicine = inventory.GetMedicine(index);

        if (medicine == null || medicine == selectedMedicine)
            return;

        selectedMedicine = medicine;
        ui.UpdateWeaponPanel(null, selectedMedicine, null);
    }

    /// <summary>
    /// EquipGun has two paths. With equipImmdiately, it sets the animation flags, fires the
    /// matching Using trigger and selects the gun without any checks or busy flag. Otherwise it
    /// goes through CanSwitchWeapon and leaves isSwitchingWeapon set until SwitchWeaponFinish.
    /// </summary>
    public void EquipGun(int index, bool equipImmdiately = false) {
        GunSO gun = inventory.GetWeapon(index);

        // Sets exactly one Equip bool for the four listed gun types. Other types, such as SSRifle,
        // change no animator parameter, but the gun is still selected.
        void SetAnimationFlag() {
            switch (gun.gunType) {
                case GunType.Pistol:
                    print("Pistol");
                    combatAnimator.SetBool(anpropEquipPistol, true);
                    combatAnimator.SetBool(anpropEquipRifle, false);
                    combatAnimator.SetBool(anpropEquipMg, false);
                    combatAnimator.SetBool(anpropEquipMp5, false);
                    combatAnimator.SetTrigger(equipImmdiately ? anpropUsingPistol : anpropSwitchToPistol);
                    break;
                case GunType.RRifle:
                    combatAnimator.SetBool(anpropEquipRifle, true);
                    combatAnimator.SetBool(anpropEquipMg, false);
                    combatAnimator.SetBool(anpropEquipPistol, false);
                    combatAnimator.SetBool(anpropEquipMp5, false);
                    combatAnimator.SetTrigger(equipImmdiately ? anpropUsingRifle : anpropSwitchToRifle);
                    break;
                case GunType.Mg:
                    combatAnimator.SetBool(anpropEquipMg, true);
                    combatAnimator.SetBool(anpropEquipRifle, false);
                    combatAnimator.SetBool(anpropEquipPistol, false);
                    combatAnimator.SetBool(anpropEquipMp5, false);
                    combatAnimator.SetTrigger(equipImmdiately ? anpropUsingMg : anpropSwitchToMg);
                    break;
                case GunType.Mp:
                    combatAnimator.SetBool(anpropEquipMp5, true);
                    combatAnimator.SetBool(anpropEquipMg, false);
                    combatAnimator.SetBool(anpropEquipRifle, false);
                    combatAnimator.SetBool(anpropEquipPistol, false);
                    combatAnimator.SetTrigger(equipImmdiately ? anpropUsingMp5 : anpropSwitchToMp5);
                    break;
            }
        }

        bool CanSwitchWeapon() {
            if (isShooting)
                return false;
            if (gun == null || gun == selectedGun)
                return false;
            if (isCloseCombating)
                return false;
            if (playerController.isRolling)
                return false;
            if (isInjecting || isReloading || isThrowing || isSwitchingWeapon)
                return false;
            // With nothing selected a normal switch is refused, so the first gun has to arrive
            // through the immediate path.
            if (selectedGun == null)
                return false;
            return true;
        }

        if (gun == null) {
            print("gun is null");
            return;
        }

        if (equipImmdiately) {
            ui.UpdateWeaponMark(gun, selectedGun, true);
            SetAnimationFlag();
            selectedGun = gun;
            ui.UpdateWeaponPanel(selectedGun, null, null);
            return;
        }

        if (CanSwitchWeapon()) {
            // Aim drops to zero at once for the switch animation. SwitchWeaponFinish later sets
            // the target back to 1 if the player is still aiming.
            aimWeightTarget = aimWeight = 0;
            combatAnimator.SetFloat(anpropAimWeight, 0);

            audio.Play("switchWeapon");

            ui.UpdateWeaponMark(gun, selectedGun, false);
            SetAnimationFlag();
            isSwitchingWeapon = true;

            selectedGun = gun;
            ui.UpdateWeaponPanel(selectedGun, null, null);
        }
    }

    /// <summary>
    /// Movement pauses while rolling or shooting, so the weight holds mid-ramp. MoveTowards lands
    /// exactly on the target, which lets CanShoot test aimWeight == 1.
    /// </summary>
    private void UpdateWeight() {
        if (aimWeight == aimWeightTarget || playerController.isRolling || isShooting)
            return;

        float speed;
        if (aimWeightTarget > 0.5f)
            speed = Time.deltaTime / raiseUpTime;
        else speed = Time.deltaTime / dropDownTime;

        aimWeight = Mathf.MoveTowards(aimWeight, aimWeightTarget, speed);
        // When the ramp after a weapon switch completes, both switch flags clear. CanShoot then
        // passes its switching check and its full-weight check.
        if (aimWeightTarget == aimWeight && isFastAimAfterSwitchWeapon)
        {
            isFastAimAfterSwitchWeapon = false;
            isSwitchingWeapon = false;
        }
        combatAnimator.SetLayerWeight(aimLayerIndex, aimWeight);

        combatAnimator.SetFloat(anpropAimWeight, aimWeight);
    }
    /// <summary>
    /// Without immdiately, only the target changes and UpdateWeight does the ramp. With it, the
    /// weight, the aim layer and the AimWeight parameter are set in one step.
    /// </summary>
    void SetAimWeight(float value, bool immdiately = false) {
        aimWeightTarget = value;
        if (immdiately) {
            aimWeight = value;
            combatAnimator.SetLayerWeight(aimLayerIndex, value);
            combatAnimator.SetFloat(anpropAimWeight, value);
        }
    }

    /// <summary>
    /// A swing needs energy above zero and no other action running. It puts the aim layer at 1
    /// while the AimWeight parameter is 0, spends eachCombatCost energy and empties the per-swing
    /// hit set.
    /// </summary>
    void TryCloseCombat() {
        bool CanCloseCombat() {
            if (isShooting)
                return false;
            if (isAiming)
                return false;
            if (isCloseCombating)
                return false;
            if (playerController.isRolling)
                return false;
            if (player.energy <= 0f)
                return false;
            if (isInjecting || isThrowing || isSwitchingWeapon)
                return false;
            return true;
        }

        if (!CanCloseCombat())
            return;

        isCloseCombating = true;
        needToCancelAttackHelding = true;
        
        SetAimWeight(1, true);
        combatAnimator.SetFloat(anpropAimWeight, 0);
        combatAnimator.SetTrigger(anpropCloseCombat);

        audio.Play("closeCombat");

        player.CostEnergy(eachCombatCost);

        hittedMonsters.Clear();
    }
    /// <summary>
    /// Collects every collider overlapping the hit area, with no filter. Each DamageArea whose
    /// monster has not been hit this swing takes closeCombatDamage, so repeated calls within one
    /// swing do not hit a monster twice.
    /// </summary>
    public void CloseCombat() {
        print("Do Close Combat");
        List<Collider2D> results = new();
        hitArea.OverlapCollider(new ContactFilter2D().NoFilter(), results);

        if (results.Count > 0) {
            foreach (Collider2D col in results) {
                if (col.TryGetComponent(out DamageArea area) && !hittedMonsters.Contains(area.monster)) {
                    area.TakeDamage(DamageType.BeAttacked, closeCombatDamage, AttackType.Knife, null);
                    hittedMonsters.Add(area.monster);
                }
            }
        }
    }
    /// <summary>
    /// Ends the swing, snaps the aim weight back to 0 and allows aiming and shooting again.
    /// </summary>
    public void CloseCombatFinish() {
        isCloseCombating = false;

        SetAimWeight(0, true);
    }

    /// <summary>
    /// The flashlight follows the mouse at a fixed z of −5 unless the player is dead or dying. All
    /// muzzle-fire objects are turned off each frame. Then only the selected gun's muzzle fire is
    /// moved to its muzzle bone and shown while the muzzle light is still above zero.
    /// </summary>
    void UpdateAboutWeapon() {
        if (!player.dead && !player.isDying) {
            Vector3 mousePos = Helper.GetWorldMousePos();
            mousePos.z = -5f;

            flashLight.transform.position = mousePos;
        }

        pistolMuzzleFire.gameObject.SetActive(false);
        rifleMuzzleFire.gameObject.SetActive(false);
        mgMuzzleFire.gameObject.SetActive(false);

        muzzleLightIntensity = Mathf.MoveTowards(muzzleLightIntensity, 0, muzzleLightFadeSpeed * Time.deltaTime);
        muzzleLight.intensity = muzzleLightIntensity;

        if (selectedGun != null) {
            Transform tempMuzzleFire = null;
            switch (selectedGun.gunType) {
                // Pistol, SSRifle, Mp and any unlisted type share the pistol muzzle-fire object.
                // Mp positions it at the mp5 bone.
                case GunType.Pistol:
                default:
                    tempMuzzleFire = pistolMuzzleFire;
                    tempMuzzleFire.position = GetBoneWorldPos(pistolAimTargetBone);
                    tempMuzzleFire.localEulerAngles = new Vector3(0, 0, GetBoneWorldRotationZ(pistolAimTargetBone));
                    break;
                case GunType.RRifle:
                    tempMuzzleFire = rifleMuzzleFire;
                    tempMuzzleFire.position = GetBoneWorldPos(rifleAimTargetBone);
                    tempMuzzleFire.localEulerAngles = new Vector3(0, 0, GetBoneWorldRotationZ(rifleAimTargetBone));
                    break;
                case GunType.SSRifle:
                    tempMuzzleFire = pistolMuzzleFire;
                    tempMuzzleFire.position = GetBoneWorldPos(pistolAimTargetBone);
                    tempMuzzleFire.localEulerAngles = new Vector3(0, 0, GetBoneWorldRotationZ(pistolAimTargetBone));
                    break;
                case GunType.Mg:
                    tempMuzzleFire = mgMuzzleFire;
                    tempMuzzleFire.position = GetBoneWorldPos(mgAimTargetBone);
                    tempMuzzleFire.localEulerAngles = new Vector3(0, 0, GetBoneWorldRotationZ(mgAimTargetBone));
                    break;
                case GunType.Mp:
                    tempMuzzleFire = pistolMuzzleFire;
                    tempMuzzleFire.position = GetBoneWorldPos(mp5AimTargetBone);
                    tempMuzzleFire.localEulerAngles = new Vector3(0, 0, GetBoneWorldRotationZ(mp5AimTargetBone));
                    break;
            }

            tempMuzzleFire.gameObject.SetActive(muzzleLightIntensity != 0);
        }
    }

    void TryShoot()
    {
        // The muzzle bone depends on gun type, with the pistol bone for SSRifle and as the
        // default. The shot direction comes from the aim base bone's rotation.
        if (!CanShoot())
            return;

        Vector3 aimPointStart;

        switch (selectedGun.gunType) {
            case GunType.Pistol:
                aimPointStart = GetBoneWorldPos(pistolAimTargetBone);
                break;
            case GunType.RRifle:
                aimPointStart = GetBoneWorldPos(rifleAimTargetBone);
                break;
            case GunType.SSRifle:
                aimPointStart = GetBoneWorldPos(pistolAimTargetBone);
                break;
            case GunType.Mg:
                aimPointStart = GetBoneWorldPos(mgAimTargetBone);
                break;
            case GunType.Mp:
                aimPointStart = GetBoneWorldPos(mp5AimTargetBone);
                break;
            default:
                aimPointStart = GetBoneWorldPos(pistolAimTargetBone);
                break;
        }

        Vector3 direction;
        float angle = GetBoneWorldRotationZ(aimBaseBone) * Mathf.Deg2Rad;
        direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

        Vector2 cameraPos = Camera.main.transform.position;
        // Shoot a ray to walls
        float k = direction.y / direction.x;

        float diffX = Mathf.Sign(direction.x) * Camera.main.orthographicSize * Camera.main.aspect + cameraPos.x - aimPointStart.x;
        float diffY = Mathf.Sign(direction.y) * Camera.main.orthographicSize + cameraPos.y - aimPointStart.y;
        // diffBase is the rise at the vertical edge. If it reaches diffY, the shot leaves through
        // the top or bottom edge instead. For example, with camera and muzzle at the origin,
        // orthographicSize 5, aspect 16/9 and 45°, diffX is 8.89 and diffY is 5, so the point is
        // (5, 5).
        float diffBase = k * diffX;
        // 方程组求交点坐标
        if (Mathf.Abs(diffBase) >= Mathf.Abs(diffY))
            diffBase = diffY;
        diffBase = Mathf.Abs(diffBase) < Mathf.Abs(diffY) ? diffBase : diffY;
        // With k 0 the point is straight across at (diffX, 0), avoiding the division by k.
        Vector2 cameraBorderPoint = new Vector2(k == 0 ? diffX : diffBase / k, diffBase) + (Vector2)aimPointStart;

        // Ray length is the distance from the muzzle to the view edge plus the distance from the
        // aim base to the muzzle bone.
        float distanceCameraToPoint = (cameraBorderPoint - (Vector2)aimPointStart).magnitude
            + (GetBoneWorldPos(aimBaseBone) - aimPointStart).magnitude;

        RaycastHit2D hit = Physics2D.Raycast(aimPointStart, direction, distanceCameraToPoint, hitLayer);

        Vector2 shootPoint;
        // Anything IDamageable on the hit collider takes the gun's damage. Either way, the tracer
        // stops at the hit point, and with no hit it runs to the view edge.
        if (hit) {
            if (hit.collider.TryGetComponent(out IDamageable damageable)) {
                damageable.TakeDamage(DamageType.BeAttacked, selectedGun.damage, AttackType.Gun, selectedGun);
            } else {
                /* Collide to wall or others */
                print("Hit wall!");
            }

            shootPoint = aimPointStart + direction * hit.distance;
        } else {
            shootPoint = cameraBorderPoint;
        }
        rifleMuzzleFire.gameObject.SetActive(true);
        muzzleLightIntensity = muzzleLightIntensityTarget;
        muzzleLight.gameObject.SetActive(true);

        // Tracer
        playerPooler.GetBullet(selectedGun.bulletSO.bulletType)
            .Init(new Pose(GetBoneWorldPos(bulletFallBone), bulletFallBone.GetQuaternion()), playerController.faceDir);
        playerPooler.GetBulletTracer().Init(aimPointStart, shootPoint, bulletTracerSpeed);

        // Sets the fire rate. For example, a shootCD of 0.1 allows at most 10 shots per second
        // while the button is held.
        nextShootTime = Time.time + selectedGun.shootCD;

        alreadyShoot = true;
        // Spends one round and plays the per-type shot sound. isShooting stays set until
        // ShootFinish, which pauses UpdateWeight and blocks switching, swings and machine use.
        inventory.CostBullet(selectedGun, 1);
        ui.UpdateWeaponPanel(selectedGun, null, null);
        if (selectedGun.gunType == GunType.Pistol)
            audio.Play("shootPistol", true);
        else if (selectedGun.gunType == GunType.RRifle)
            audio.Play("shootRifle", true);
        else if (selectedGun.gunType == GunType.Mg)
            audio.Play("shootMg", true);
        else if (selectedGun.gunType == GunType.Mp)
            audio.Play("shootMp5", true);

        combatAnimator.SetTrigger(anpropShoot);
        isShooting = true;
    }

    /// <summary>
    /// Checks run in order: aiming, the hold block, full aim weight, cooldown, rolling, busy
    /// states, a selected gun and the single-shot latch. The empty-gun check comes last and may
    /// start an automatic reload as a side effect.
    /// </summary>
    bool CanShoot()
    {
        if (!isAiming)
            return false;
        if (needToCancelAttackHelding)
            return false;
        if (aimWeight != 1)
            return false;
        if (Time.time < nextShootTime)
            return false;
        if (playerController.isRolling)
            return false;
        if (isInjecting || isReloading || isThrowing || isSwitchingWeapon || isCloseCombating)
            return false;
        if (selectedGun == null)
            return false;
        if (alreadyShoot && !selectedGun.canRepeat)
            return false;
        if (inventory.GetCount(selectedGun) == 0) {
            if (autoReload)
                TryReload();
            return false;
        }
        return true;
    }

    public void ShootFinish()
    {
        isShooting = false;
    }

    /// <summary>
    /// Reload is refused while dead, rolling or busy, for guns that cannot reload, and when the
    /// inventory cannot reload. The clip count is set to zero at the start. Reload later refills it
    /// through DoReload. The aim target is saved and the aim drops at once.
    /// </summary>
    void TryReload() {
        if (!CanReload())
            return;

        isShooting = false;
        isReloading = true;
        inventory.gunClipBulletCountDictionary[selectedGun] = 0;
        ui.UpdateWeaponPanel(selectedGun, null, null);

        if (selectedGun.gunType == GunType.Pistol)
            audio.Play("reloadPistol");
        else if (selectedGun.gunType == GunType.RRifle || selectedGun.gunType == GunType.Mp)
            audio.Play("reloadRifle");
        else if (selectedGun.gunType == GunType.Mg)
            audio.Play("reloadMg");

        combatAnimator.SetTrigger(anpropReloading);
        prevAimWeight = aimWeightTarget;
        SetAimWeight(0, true);
    }

    public void ReloadFinish() {
        isReloading = false;
        // The saved aim comes back only if it was above zero. A StopAim during the reload resets
        // prevAimWeight to −1, so the player stays lowered.
        if (prevAimWeight > 0f)
        {
            SetAimWeight(prevAimWeight, true);
            prevAimWeight = -1f;
        }
        if (selectedGun.gunType == GunType.RRifle || selectedGun.gunType == GunType.Mp)
            audio.Stop("reloadRifle");
        else if (selectedGun.gunType == GunType.Pistol)
            audio.Stop("reloadPistol");
        else if (selectedGun.gunType == GunType.Mg)
            audio.Stop("reloadMg");
    }

    /// <summary>
    /// Called separately from ReloadFinish. Rounds are added here, so the clip shows zero between
    /// TryReload and this call.
    /// </summary>
    public void Reload() {
        inventory.DoReload(selectedGun);
        ui.UpdateWeaponPanel(selectedGun, null, null);
    }

    /// <summary>
    /// If the player is still aiming, the target is set to 1 and the fast-aim flag is set, so the
    /// aim ramps up again through UpdateWeight.
    /// </summary>
    public void SwitchWeaponFinish() {
        isSwitchingWeapon = false;
        audio.Stop("switchWeapon");
        if (isAiming)
        {
            isFastAimAfterSwitchWeapon = true;
            aimWeightTarget = 1;
        }
        ui.UpdateWeaponPanel(selectedGun, null, null);
    }

    /// <summary>
    /// Plays the heal screen effect, restores the medicine's addHP, spends one unit and refreshes
    /// the medicine panel.
    /// </summary>
    public void Injection() {
        screenEffect.DoPlayerHeal();
        player.RecoverHP(selectedMedicine.addHP);
        inventory.CostMedicine(selectedMedicine);
        ui.UpdateWeaponPanel(null, selectedMedicine, null);
    }

    /// <summary>
    /// Clears the injection flag, stops its sound and snaps full aim back if aim is still held.
    /// </summary>
    public void InjectionFinish() {
        isInjecting = false;
        audio.Stop("injection");
        if (isAiming)
            SetAimWeight(1, true);
    }

    public void ThrowFinish() {
        isThrowing = false;
        // The aim layer is turned off only when not aiming, so a held aim pose survives the
        // throw's end.
        if (!isAiming)
            combatAnimator.SetLayerWeight(aimLayerIndex, 0);
    }

    /// <summary>
    /// While aiming, the target bone is placed at the mouse each frame, converted into skeleton
    /// space.
    /// </summary>
    void HandleAim()
    {
        if (isHiding)
            return;

        if (isAiming)
        {
            Vector3 mousePos = Helper.GetWorldMousePos();
            targetBone.SetLocalPosition(GetSkeletonSpacePoint(mousePos));
        }
    }

    /// <summary>
    /// Converts to the skeleton object's local space and then multiplies by the skeleton scale. For
    /// example, a ScaleX of −1 maps a local x of 2 to −2.
    /// </summary>
    private Vector3 GetSkeletonSpacePoint(Vector3 worldPos)
    {
        Vector3 skeletonSpacePoint = combatSM.transform.InverseTransformPoint(worldPos);
        skeletonSpacePoint.x *= combatSM.Skeleton.ScaleX;
        skeletonSpacePoint.y *= combatSM.Skeleton.ScaleY;
        return skeletonSpacePoint;
    }

    /// <summary>
    /// Called by TryReload to decide whether a reload may start.
    /// </summary>
    bool CanReload() {
        if (player.dead)
            return false;

        if (playerController.isRolling) 
            return false;

        if (isInjecting || isReloading || isThrowing || isSwitchingWeapon)
            return false;

        if (selectedGun == null)
            return false;

        if (!selectedGun.canReload)
            return false;

        // If inventory does not have bullet used by selectedGun
        if (!inventory.CanReload(selectedGun))
            return false;
        return true;
    }

    /// <summary>
    /// Locks input and fixes the camera on the given transform. Within this class, only
    /// HomeInteractiveFinish clears disableInput again.
    /// </summary>
    public void SetTalk(Transform trans) {
        disableInput = true;
        gameCamera.LockOn(trans.position);
    }

    /// <summary>
    /// Each type fires its home animation and may move the player to a set x. ChangeCloth with a
    /// non-Normal skin switches straight back to Normal, releases the trigger and returns early,
    /// skipping the input lock and camera lock. Every other path locks input and the camera and
    /// stores the trigger for HomeInteractiveFinish.
    /// </summary>
    public void HomeInteractive(HomeInteractives type, WorldTrigger trigger) {
        switch (type) {
            case HomeInteractives.Toilet:
                homeAnimator.SetTrigger(anpropToilet);
                transform.position = new Vector3(5.53f, transform.position.y);
                audio.Play("toilet");
                break;
            case HomeInteractives.Eat:
                homeAnimator.SetTrigger(anpropEat);
                audio.Play("eat");
                // Eat only clamps the player's x to at most 2.5. Positions left of that are kept.
                if (transform.position.x > 2.5f)
                    transform.position = new Vector3(2.5f, transform.position.y);
                break;
            case HomeInteractives.ChangeCloth:
                if (player.homeSkinType == SkinType.Normal) {
                    homeAnimator.SetTrigger(anpropChangeCloth);
                    audio.Play("changeCloth");
                } else {
                    player.homeSkinType = SkinType.Normal;
                    homeSM.Skeleton.SetSkin("PH1");
                    trigger.usingTrigger = false;
                    print("Set Normal");
                    return;
                }
                break;
            case HomeInteractives.Sleep:
                homeAnimator.SetTrigger(anpropSleep);
                transform.position = new Vector3(12.3f, transform.position.y);

                // Resets the once-only guard, so this sleep's SleepFinish call can open the room.
                sleepFinished = false;
                break;
            case HomeInteractives.Shower:
                // Shower moves the player to a fixed point and pushes the animator child forward
                // on z. HomeInteractiveFinish puts the child back at its local origin.
                transform.position = new Vector3(8, 0, 0);
                homeAnimator.transform.localPosition = new Vector3(0, 0, 2.5f);
                homeAnimator.SetTrigger(anpropShower);
                audio.Play("shower");
                break;
        }
        playerController.FlipTo(true);
        disableInput = true;
        interactiveTrigger = trigger;
        gameCamera.LockOn(transform.position);
        print("sleep");
    }

    /// <summary>
    /// SleepFinish can be called more than once, but only the first call per sleep opens
    /// executeRoom. HomeInteractive and HomeInteractiveFinish both reset the guard.
    /// </summary>
    private bool sleepFinished;
    public void SleepFinish() {
        if (sleepFinished)
            return;
        sleepFinished = true;
        Engine.executeRoom.Open(this, null);
    }

    /// <summary>
    /// Undoes the lock from HomeInteractive and releases the stored trigger, so it needs a prior
    /// HomeInteractive call that did not return early. For ChangeCloth from the Normal skin, the
    /// new skin type and skin are applied only here, at the end of the animation.
    /// </summary>
    public void HomeInteractiveFinish(HomeInteractives type) {
        homeAnimator.transform.localPosition = Vector3.zero;
        gameCamera.Unlock();
        disableInput = false;
        interactiveTrigger.usingTrigger = false;
        interactiveTrigger = null;

        switch (type) {
            case HomeInteractives.ChangeCloth:
                if (player.homeSkinType == SkinType.Normal) {
                    player.homeSkinType = SkinType.R18;
                    homeSM.Skeleton.SetSkin("PH2");
                }
                break;
            case HomeInteractives.Sleep:
                sleepFinished = false;
                break;
        }
    }
}
