/*
 * Base for monsters. It holds hit points, animator parameter hashes and the flags used by attack
 * and damage code, and saves each monster's state per map. While enabled it is registered with
 * Saves, which stores its position, facing and state under its GUID. On load those values are
 * restored and a matching death animation is replayed, without going through the damage path.
 * Subclasses override TakeDamage and SetDead; the base versions do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(GUID))]
public abstract class MonsterBase : Entity, IDataSaver
{
    public static float gravity = -18;
    [Header("Unique ID")]
    [SerializeField] protected GUID guid;

    /// <summary>
    /// Hashes are computed once, so animator calls skip string lookups.
    /// </summary>
    protected static int anpropInjured = Animator.StringToHash("Injured");
    protected static int anpropExecute = Animator.StringToHash("Execute");
    protected static int shpropPercent = Shader.PropertyToID("_Percent");
    protected static int anpropSpeed = Animator.StringToHash("Speed");
    protected static int anpropAttack0 = Animator.StringToHash("Attack0");
    protected static int anpropAttack1 = Animator.StringToHash("Attack1");
    protected static int anpropHeadAttack = Animator.StringToHash("HeadAttack");
    protected static int anpropBodyAttack = Animator.StringToHash("BodyAttack");
    [SerializeField] protected Spine.Unity.SkeletonMecanim skeletonMecanim;
    [SerializeField] protected CharacterCollision collision;
    [SerializeField] protected BoxCollider2D boxCollider;
    public MonsterSettingSO monsterSetting;
    public Sprite killCardSprite;
    public int faceDir;
    public bool freeze;
    public bool isDead;
    public bool showDebugRay;
    public MonsterType monsterType;
    public CharacterState characterState;
    public LayerMask playerLayer, terrainLayer;
    [SerializeField] protected MonsterAttackInfo[] attackInfos;
    [SerializeField] protected DamageArea[] damageAreas;
    /// <summary>
    /// Starts at monsterSetting.maxHp in Awake and is read as a fraction by GetHpPercent.
    /// </summary>
    protected float hp;
    /// <summary>
    /// Set by animation events when an attack window opens, and cleared together with
    /// hasAttackedPlayer when it closes.
    /// </summary>
    [HideInInspector] public bool doAttackCheck;
    [HideInInspector] public bool hasAttackedPlayer;

    /// <summary>
    /// Registration follows the enable state: the monster joins Saves each time it is enabled and
    /// leaves when disabled.
    /// </summary>
    protected virtual void OnEnable()
    {
        Saves.AddSaver(this);
    }

    protected virtual void OnDisable()
    {
        Saves.RemoveSaver(this);
    }

    protected virtual void Awake()
    {
        // Without a setting, hp keeps its default of 0.
        if (monsterSetting == null) { return; }
        hp = monsterSetting.maxHp;
    }

    public virtual void TakeDamage(DamageArea area, float damage, AttackType attackType, GunSO gun = null)
    {

    }

    public virtual void SetDead(DamageArea area = null)
    {
        
    }

    public float GetHpPercent()
    {
        // Clamped to 0..1; for example, hp 25 with maxHp 100 gives 0.25. Needs monsterSetting to
        // be assigned.
        return Mathf.Clamp01(hp / monsterSetting.maxHp);
    }

    #region IDataSaver

    public void Save(ref GameSave gameData, MapSave mapData = null)
    {
        // Overwrites any earlier entry for the same GUID, so only the latest snapshot is kept. A
        // map save must be supplied here.
        mapData.enemyDictionary[guid.id] = new EnemyInfo { state = characterState, faceDir = faceDir, position = transform.position };
    }

    public void Load(GameSave gameData, MapSave mapSave = null)
    {
        // A monster with no saved entry keeps its scene setup.
        if (!mapSave.enemyDictionary.TryGetValue(guid.id, out EnemyInfo info)) { return; }
        transform.position = info.position;
        // Flip runs only for SimpleMonsters whose saved facing differs; other monsters just take
        // the stored faceDir.
        if (info.faceDir != faceDir && this is SimpleMonster simpleMonster) { simpleMonster.Flip(); }
        faceDir = info.faceDir;
        LoadState(info.state);
    }

    public void LoadState(CharacterState state)
    {
        // Idle and NpcDead leave the monster untouched. Any other state counts as dead, which
        // deactivates its damage areas and collider so it can no longer be hit.
        if (state == CharacterState.Idle) { return; }
        if (state == CharacterState.NpcDead) { return; }
        isDead = true;
        foreach (DamageArea area in damageAreas)
        {
            area.gameObject.SetActive(false);
        }
        boxCollider.enabled = false;
        // Only the two kill states replay a death trigger and update characterState; any other
        // dead state stays disabled with no animation.
        switch (state)
        {
            case CharacterState.KilledByBodyShot:
                animator.SetTrigger("Dead0");
                this.characterState = CharacterState.KilledByBodyShot;
                break;
            case CharacterState.KilledByHeadShot:
                animator.SetTrigger("Dead1");
                this.characterState = CharacterState.KilledByHeadShot;
                break;
        }
    }
    #endregion
}
