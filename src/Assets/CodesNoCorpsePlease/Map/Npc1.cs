/*
 * NPC that, when talked to, plays a look animation and opens a dialog after a fixed real-time
 * delay. When the dialog finishes, it hides the player, locks the camera on itself, plays the
 * brain animation and turns NpcDead. GetBrainFinished then shows the player again, gives one item,
 * displays it and saves inventory and map. Its state is stored under its guid id in the map save
 * and restored on load, so a dead NPC keeps its dead pose and its wall object stays hidden.
 */
using System.Collections;
using UnityEngine;

public class Npc1 : DialogTalker, IDataSaver
{
    [SerializeField] private GUID guid;

    public static int anpropBrain = Animator.StringToHash("Brain");
    public static int anpropLook = Animator.StringToHash("Look");
    public static int anpropTalk = Animator.StringToHash("Talk");
    public static int anpropDead = Animator.StringToHash("Dead");

    private PlayerInteractive player;
    [SerializeField] private Animator animator;
    [SerializeField] private ItemSO itemSO;
    [SerializeField] private AudioSource source;
    [SerializeField] private GameObject behindWallObj;
    /// <summary>
    /// Starts Idle and becomes NpcDead in FinishTalk or from a loaded save; NpcDead hides the
    /// interact icon and makes InteractiveWithPlayer ignore the player.
    /// </summary>
    private CharacterState state = CharacterState.Idle;

    /// <summary>
    /// Registration with Saves lasts only while the NPC is enabled, paired with the removal in
    /// OnDisable.
    /// </summary>
    void OnEnable()
    {
        Saves.AddSaver(this);
    }

    void OnDisable()
    {
        Saves.RemoveSaver(this);
    }

    protected override bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger && state == CharacterState.Idle;
    }

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if (state == CharacterState.NpcDead)
            return;
        StartTalk(playerInteractive);
    }

    public override void StartTalk(PlayerInteractive playerInteractive)
    {
        player = playerInteractive;
        StartCoroutine(StartPlayStory(playerInteractive));
    }

    IEnumerator StartPlayStory(PlayerInteractive playerInteractive)
    {
        GameUI.Instance.uiState = GameUI.Pages.Dialog;
        usingTrigger = true;
        animator.SetTrigger(anpropLook);
        // Waits in real time, so the delay still elapses when the game's time scale is zero.
        yield return new WaitForSecondsRealtime(2.667f);
        GameUI.Instance.StartDialog(playerInteractive, this);
    }

    public override void FinishTalk(PlayerInteractive player)
    {
        Engine.gameCamera.LockOn(transform.position,1.8f);
        animator.SetTrigger(anpropBrain);
        source.Play();
        player.isHiding = true;
        player.HideVisual();
        player.disableInput = false;
        state = CharacterState.NpcDead;
        behindWallObj.SetActive(false);
    }

    public void GetBrainFinished()
    {
        print("get brain animation finished");
        Engine.gameCamera.state = GameCamera.State.Idle;
        player.ShowVisual();
        ItemInfo itemInfo = new ItemInfo { itemSO = itemSO, count = 1 };
        player.Pickup(itemInfo);
        GameUI.Instance.StartItemDisplayPage(null, itemSO, true);
        Engine.gameCamera.Unlock();
        Saves.Instance.Save(Saves.SaveFlag.INVENTORY | Saves.SaveFlag.MAP);
    }

    public void Save(ref GameSave gameSave, MapSave mapSave = null)
    {
        NpcInfo npcInfo = new();
        npcInfo.state = state;
        // Requires a non-null mapSave, since it is dereferenced; any existing entry for this guid
        // id is replaced.
        mapSave.npcDictionary[guid.id] = npcInfo;
    }

    public void Load(GameSave gameSave, MapSave mapSave = null)
    {
        // With no saved entry, the NPC keeps its current state.
        if (!mapSave.npcDictionary.ContainsKey(guid.id))
            return;
        NpcInfo npcInfo = mapSave.npcDictionary[guid.id];
        state = npcInfo.state;
        if (state == CharacterState.NpcDead)
        {
            animator.SetTrigger(anpropDead);
            behindWallObj.gameObject.SetActive(false);
        }
    }
}
