/*
 * Holds the player's vital stats and reacts to damage, healing and save data, keeping a UI panel
 * in step. Each frame, Update refills energy and body fluid by elapsed time. A full body-fluid bar
 * resets to zero and adds a medicine item to the inventory. TakeDamage lowers hp, plays hit or
 * death feedback, and switches the combat skin once hp is at half or below. EnterExecute handles a
 * scripted kill. Load sets hp, fluid and equipped slots from a save, and Start fetches the screen
 * effect that TakeDamage calls on every hit.
 */
using Spine.Unity;
using UnityEngine;
using System;

[SelectionBase]
[RequireComponent(typeof(CharacterCollision), typeof(PlayerController))]
public class Player : MonoBehaviour, IDamageable
{
    public PlayerType playerType;
    public SkinType homeSkinType;
    public SkinType combatSkinType;
    public static event Action<ItemSO, int> onPickup;
    public const float HEIGHT = 1.8f;

    [SerializeField] private MedicineSO bodyFluidMedicine;
    public int faceDir => playerController.faceDir;
    public bool isDying;

    [Header("Input")]
    [SerializeField] private KeyCode aimKey = KeyCode.Mouse1;
    [SerializeField] private KeyCode shootKey = KeyCode.Mouse0;
    [SerializeField] private KeyCode openFlashlight = KeyCode.T;

    [Header("Be Attack")]
    [SerializeField] private float beAttackedFreezeTime = 0.3f;
    public float maxHp = 10f;
    public float energyStartUpTime = 0.18f;
    [Range(1, 2)] public float undamageableTime = 5f;
    private float nextDamageableTime = -1;
    /// <summary>
    /// IsBeAttacked compares this against Time.time, so the state lasts until the stored time
    /// passes.
    /// </summary>
    [HideInInspector] public float nextBeAttackedCancelTime = -1;

    public void InjuredFinish()
    {
    }

    public const string combatR18SKin = "Damaged";
    public const string combatNormalSKin = "Normal";
    public const string homeR18Skin = "PH2";
    public const string homeNormalSkin = "PH1";

    #region internal component reference

    [SerializeField] private GameObject combatVisual;
    [SerializeField] private GameObject homeVisual;
    [SerializeField] private GameObject flashlight;
    [SerializeField] private PlayerInteractive playerInteractive;
    [SerializeField] private PlayerController playerController;
    [SerializeField] private CharacterCollision collision;
    [SerializeField] private WorldAudio audio;
    [SerializeField] private PlayerUI ui;
    [SerializeField] private Inventory inventory;
    private ScreenEffect screenEffect;

    public BoxCollider2D hitCollider;

    [Space(10)]
    [SerializeField] private Animator animator;

    [SerializeField] private SkeletonMecanim skeletonMecanim;
    /// <summary>
    /// Hashed once so SetTrigger avoids a string lookup on every hit.
    /// </summary>
    private static readonly int anpropInjured = Animator.StringToHash("Injured");
    private static readonly int anpropKilled = Animator.StringToHash("Killed");

    #endregion internal component reference

    #region settings

    [Space(10)]
    [Header("State")]
    public bool dead;

    private float hp;
    public float energy;
    public float san;
    public float madness;
    public float bodyFluid;

    [Space(10)]
    [Header("Settings")]
    public float energyIncreaseToFullTime;

    public float bodyFluidIncreaseToFullTime;
    public float sanDropDownTime;
    public Sprite fallDeadKillCard;

    #endregion settings

    #region event function

    private void OnEnable()
    {
        // Registers itself as the global player each time it is enabled, so the most recently
        // enabled instance wins.
        Engine.player = this;
    }

    private void Awake()
    {
    }

    private void Start()
    {
        screenEffect = Engine.gameCamera.GetComponent<ScreenEffect>();
    }

    private void Update()
    {
        UpdatePlayerPanel();
    }

    #endregion event function

    public void Save(ref PlayerSave playerSave, bool saveState = true, bool saveInventory = true)
    {
        // hp is written only when nonzero, so saving a dead player leaves whatever hp playerSave
        // already held.
        if (saveState)
        {
            if (hp != 0)
                playerSave.hp = hp;
            playerSave.bodyFluid = bodyFluid;
        }

        if (saveInventory)
        {
            inventory.Save(ref playerSave);
        }
    }

    public void Load(Saves saves, PlayerSave playerSave)
    {
        hp = playerSave.hp;
        bodyFluid = playerSave.bodyFluid;

        // Inventory loads before the equip calls, so the saved slot indices refer to the restored
        // items.
        inventory.Load(saves, playerSave);
        playerInteractive.EquipGun(playerSave.gunSlotIndex, true);
        playerInteractive.EquipMedicine(playerSave.medicineSlotIndex);

        ui.UpdatePlayerInfoPanel(-1, bodyFluid, Mathf.Clamp01(hp / maxHp));
        ui.UpdateWeaponMarkEnable();
    }

    #region interface member

    public bool IsUndamageable()
    {
        // Rolling and being dead both block damage.
        return playerController.isRolling || dead;
    }

    public bool CanBeHitBy(Collider2D coll)
    {
        // A collider counts as a hit only while it is touching hitCollider.
        return coll.IsTouching(hitCollider);
    }

    public void SetDead()
    {
        ui.Hide();
    }

    #endregion interface member

    #region local member function

    public void ChangeType(PlayerType type)
    {
        playerType = type;
        switch (playerType)
        {
            case PlayerType.Combat:
                combatVisual.gameObject.SetActive(true);
                homeVisual.gameObject.SetActive(false);
                ui.SetActiveUI(true);
                break;
            case PlayerType.Home:
                combatVisual.gameObject.SetActive(false);
                homeVisual.gameObject.SetActive(true);
                ui.SetActiveUI(false);
                break;
        }
    }

    public void UpdatePlayerPanel()
    {
        // Energy regen pauses while rolling or in close combat. With energyIncreaseToFullTime 2,
        // it goes from 0 to 1 in 2 seconds.
        if (!playerController.isRolling && !playerInteractive.isCloseCombating)
        {
            energy += Time.deltaTime / energyIncreaseToFullTime;
            energy = Mathf.Min(energy, 1);
        }

        bodyFluid += Time.deltaTime / bodyFluidIncreaseToFullTime;
        bodyFluid = Mathf.Min(bodyFluid, 1);
        // Exact equality is reliable here because Min clamps the value to exactly 1.
        if (bodyFluid == 1)
        {
            GetNewBodyFluidMedicine();
        }

        ui.UpdatePlayerInfoPanel(energy, bodyFluid, -1);
    }

    public void CostEnergy(float amount)
    {
        energy -= amount;
        // Emptying energy pushes it below zero as a start-up delay. With energyStartUpTime 0.18
        // and a 2 second fill time, regen takes 0.36 s just to get back to 0.
        if (energy <= 0)
            energy = -energyStartUpTime;
    }

    private void GetNewBodyFluidMedicine()
    {
        bodyFluid = 0;
        inventory.Add(bodyFluidMedicine);
    }

    public bool IsBeAttacked()
    {
        return nextBeAttackedCancelTime > Time.time;
    }

    public void TakeDamage(DamageType type, float damage, AttackType attackType = AttackType.None, GunSO gun = null)
    {
        // Once dead, further hits are ignored, including after EnterExecute.
        if (dead)
            return;

        // Clamped at zero so the hp == 0 death check below matches exactly.
        hp = Mathf.Max(hp - damage, 0);
        screenEffect.DoPlayerHit();

        if (hp == 0)
        {
            dead = true;
            isDying = true;
            audio.PlayRand("killed", 2);
            animator.SetTrigger(anpropKilled);
            playerInteractive.StopAim();
            // Only fall deaths lock the camera and show the fall kill card here.
            if (type == DamageType.Fall)
            {
                Engine.gameCamera.LockOn(transform.position, HEIGHT, false, true);
                KillDisplayInfo info = new KillDisplayInfo()
                {
                    killCard = fallDeadKillCard,
                    damageType = DamageType.Fall
                };
                GameUI.Instance.StartKillDisplay(info);
            }
        }
        else
        {
            // Stops both injured clips first, so a rapid hit does not layer a new clip over one
            // still playing.
            audio.Stop("injured0");
            audio.Stop("injured1");
            audio.PlayRand("injured", 2);
            animator.SetTrigger(anpropInjured);
        }

        // With maxHp 10, hp 5 gives ratio 0.5 and switches to the damaged skin. Nothing in this
        // class switches it back.
        var ratio = hp / maxHp;
        if (ratio <= 0.5f)
        {
            combatSkinType = SkinType.R18;
            skeletonMecanim.skeleton.SetSkin(combatR18SKin);
        }

        print(ratio);
        ui.UpdatePlayerInfoPanel(-1, -1, ratio);
    }

    public void RecoverHP(float amount)
    {
        hp = Mathf.Min(hp + amount, maxHp);
        // Healing is capped at maxHp, and the ratio sent to the UI is clamped to 0..1.
        ui.UpdatePlayerInfoPanel(-1, -1, Mathf.Clamp01(hp / maxHp));
    }

    public void KilledFinish()
    {
        print("killed finish");
        // Clears the dying flag that TakeDamage set when hp reached zero.
        isDying = false;
    }

    public void EnterExecute(Sprite killCardSprite = null)
    {
        // Leaves any roll first, since rolling would otherwise still count as undamageable.
        if (playerController.isRolling)
        {
            playerController.ExitRoll();
        }

        ui.Hide();
        // Marking dead makes TakeDamage ignore later hits and IsUndamageable return true.
        dead = true;

        KillDisplayInfo info = new KillDisplayInfo
        {
            killCard = killCardSprite,
            damageType = DamageType.BeAttacked
        };
        GameUI.Instance.StartKillDisplay(info);
        combatVisual.gameObject.SetActive(false);
        flashlight.gameObject.SetActive(true);
        // Places the flashlight 0.6 units above the player while keeping its own z depth.
        var flashlightPos = transform.position;
        flashlightPos.y += 0.6f;
        flashlightPos.z = flashlight.transform.position.z;
        flashlight.transform.position = flashlightPos;
        playerInteractive.StopAim();
    }

    #endregion local member function

    private void OnValidate()
    {
        // Reapplies the visual and UI state whenever playerType is edited in the inspector.
        ChangeType(playerType);
    }
}
