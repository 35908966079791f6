/*
 * Shared game settings: fixed UI and text timings as constants, plus static fields for audio
 * defaults, icon fade speeds, the new-game save template, map spawn points and startup options.
 * The constants are fixed at compile time. Any code can reassign the static fields at runtime, and
 * every reader then sees the change.
 */
using UnityEngine;

public static class Values
{
    public const float uiDefaultFadeInTime = 0.2f;
    public const float uiDefaultFadeOutTime = 0.1f;
    public const float killCardFadeInTime = 1.3f;
    public const float textFadeInTime = 2.5f;
    public const float textFadeOutTime = 0.5f;
    public const float interactiveDelayTime = 1.5f;

    //Audio相关值
    public static float DefaultMasterVolume = 0.8f;
    public static float DefaultSfxVolume = 1f;
    public static float DefaultMusicVolume = 1f;
    public static Vector2 MinMaxVolumeDst = new Vector2(10, 0);

    //交互图标渐入渐出速度
    public static float InteractiveIconFadeInSpeed = 6;
    public static float InteractiveIconFadeOutSpeed = 12;

    //KillCard渐入速度
    public static float KillCardFadeInTime = 2f;

    //点击图标渐变时间
    public static float clickIconFadeTime = 1.25f;

    public static float charWaitTime = 0.04f;

    /// <summary>
    /// Starting state for a new save: the OriginalLab map, 10 hp, no body fluid or play time, both
    /// slots at index 0, a pistol with a count of 12, 192 pistol bullets and 3 medicine. This is
    /// one shared instance, so a change to it is seen by every later reader.
    /// </summary>
    public static GameSaveInitTemplate gameInitSave = new GameSaveInitTemplate
    {
        leaveMapIndex = MapIndex.OriginalLab,

        totalGamePlayTime = 0,
        hp = 10f,
        bodyFluid = 0f,

        gunSlotIndex = 0,
        medicineSlotIndex = 0,

        initInventoryInfos = new InventoryItemInfo[]
        {
            new() {
                itemType = ItemType.Gun,
                uniqueType = ItemUniqueType.Gun_Pistol,
                count = 12
            },
            new() {
                itemType = ItemType.Bullet,
                uniqueType = ItemUniqueType.Bullet_Pistol,
                count = 192
            },
            new(){
                itemType = ItemType.Medicine,
                uniqueType = ItemUniqueType.Medicine0,
                count = 3
            },
        }
    };

    /// <summary>
    /// Both entries are the origin, so either map spawns the player at zero.
    /// </summary>
    public static Vector3[] MapPlayerInitPositions = new Vector3[]
    {
        Vector3.zero, //Index1
        Vector3.zero, //Index2
    };

    public static bool showLogo = true;

    public static bool loadAsEditorScene = true;

    public static float elevatorMoveSpeed = 3f;

    public static SceneIndex beginScene = SceneIndex.OriginalLab;
}
