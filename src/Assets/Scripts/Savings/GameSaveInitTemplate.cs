/*
 * Serializable starting values: leave map, play time, hp, bodyFluid, slot indices and initial
 * inventory.
 */
using System;

[Serializable]
public class GameSaveInitTemplate
{
    public MapIndex leaveMapIndex;
    public float totalGamePlayTime;
    public float hp;
    public float bodyFluid;
    public int gunSlotIndex;
    public int medicineSlotIndex;
    public InventoryItemInfo[] initInventoryInfos;
}
