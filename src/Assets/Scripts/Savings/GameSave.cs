/*
 * Saves and loads a game as comma-separated text lines. Serialize writes a config line, then the
 * player block between #psf and #pef markers, then each map save's lines. Deserialize walks the
 * lines: '#' lines are markers that switch which block is being read, and other lines go to the
 * PlayerSave or MapSave parser for the current block. The parameterless constructor builds an
 * empty shell to fill from text, while the slot constructor seeds a new game from the
 * Values.gameInitSave template. Floats use the invariant culture so the decimal separator does not
 * depend on the system locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

[Serializable]
public struct GameSaveConfig {
    public int version;
    public SlotIndex slotIndex;
    public MapIndex leaveMapIndex;
    public float totalGamePlayTime;

    public GameSaveConfig(SlotIndex slotIndex = SlotIndex.Slot0) {
        this.slotIndex = slotIndex;
        leaveMapIndex  = MapIndex.None;
        totalGamePlayTime        = 0;
        version        = 0;
    }
}

[Serializable]
public class GameSave {
    public const int version = 0;
    public GameSaveConfig config;
    public PlayerSave playerSave;
    public MapSave[] mapSaves;

    /// <summary>
    /// A call with no arguments binds to this constructor, not to the slot one with its default, so
    /// Deserialize starts from an empty shell.
    /// </summary>
    public GameSave() {
        config = default;
        playerSave = new PlayerSave();
        // Two map entries that stay null until a map block fills them.
        mapSaves = new MapSave[2];
    }
    
    public GameSave(SlotIndex saveSlotIndex = SlotIndex.Slot0) {
        var template = Values.gameInitSave;
        config                  = new GameSaveConfig(saveSlotIndex);
        config.leaveMapIndex    = template.leaveMapIndex;
        config.totalGamePlayTime = template.totalGamePlayTime;
        config.version          = version;
        playerSave = new PlayerSave();
        playerSave.hp                = template.hp;
        playerSave.bodyFluid         = template.bodyFluid;
        playerSave.gunSlotIndex      = template.gunSlotIndex;
        playerSave.medicineSlotIndex = template.medicineSlotIndex;
        playerSave.inventoryItemInfos = new();
        // A new list, so later inventory changes do not add or remove entries in the template's
        // list.
        playerSave.inventoryItemInfos.AddRange(template.initInventoryInfos);
        mapSaves = new MapSave[2];
        for (int i = 0; i < mapSaves.Length; i++) {
            mapSaves[i] = new MapSave(i);
        }
    }

    public static GameSave Deserialize(string[] lines) {
        var gameSave = new GameSave();
        MapSave mapSave = null;
        DataFlag dataFlag = DataFlag.None;
        foreach (var line in lines) {
            // Fields are read by position after splitting on commas.
            var datas = line.Split(',');
            if (line.StartsWith("#")) {
                if (line.StartsWith("#wsc")) {
                    // Layout is tag, version, slot, leave map, playtime, the same order Serialize
                    // writes.
                    gameSave.config.version = int.Parse(datas[1]);
                    gameSave.config.slotIndex = (SlotIndex) int.Parse(datas[2]);
                    gameSave.config.leaveMapIndex = (MapIndex)int.Parse(datas[3]);
                    gameSave.config.totalGamePlayTime = float.Parse(datas[4], CultureInfo.InvariantCulture);
                }
                else if(line.StartsWith("#msf")) {
                    // Opens a map block, reusing a MapSave still pending from an earlier block.
                    if (mapSave == null)
                        mapSave = new MapSave(0);
                    dataFlag = DataFlag.MapSave;
                }
                else if(line.StartsWith("#mef")) {
                    // Stores the finished map at the index given by its mapIndex, replacing what
                    // is there.
                    gameSave.mapSaves[(int)mapSave.mapIndex] = mapSave;
                    mapSave              = null;
                    dataFlag             = DataFlag.None;
                }
                else if(line.StartsWith("#psf")) {
                    dataFlag = DataFlag.PlayerSave;
                }
                else if (line.StartsWith("#pef")) {
                    dataFlag = DataFlag.None;
                }
            }
            else {
                // Data lines outside any block (flag None) are skipped.
                switch (dataFlag) {
                    case DataFlag.PlayerSave:
                        PlayerSave.Deserialize(line, ref gameSave.playerSave);
                        break;
                    case DataFlag.MapSave:
                        MapSave.Deserialize(line, ref mapSave);
                        break;
                }
            }
        }

        return gameSave;
    }

    public void Serialize(ref List<string> lines) {
        // Writes the current format version, not the one read into config.
        lines.Add(String.Join(',', "#wsc_world_save_config",
            version, (int) config.slotIndex, ((int) config.leaveMapIndex).ToString(), config.totalGamePlayTime.ToString(CultureInfo.InvariantCulture)));
        playerSave.Serialize(ref lines);
        foreach (var mapSave in mapSaves) {
            mapSave.Serialize(ref lines);
        }
    }
}
/// hp, items, guns
[Serializable]
public class PlayerSave {
    /// <summary>
    /// Prefix checks decide what each line fills, so line order inside the player block does not
    /// matter.
    /// </summary>
    public float hp;
    public float bodyFluid;
    public int gunSlotIndex;
    public int medicineSlotIndex;
    public List<InventoryItemInfo> inventoryItemInfos;
    
    public PlayerSave() {
        inventoryItemInfos      = new();
    }

    /// <summary>
    /// Unknown prefixes are ignored, and each "inv" line appends, so parsing into a filled
    /// PlayerSave adds to its inventory.
    /// </summary>
    public static void Deserialize(string line, ref PlayerSave playerSave) {
        var datas = line.Split(',');
        if (line.StartsWith("state")) {
            playerSave.hp = float.Parse(datas[1], CultureInfo.InvariantCulture);
            playerSave.bodyFluid = float.Parse(datas[2], CultureInfo.InvariantCulture);
        }
        else if (line.StartsWith("inv")) {
            var info = new InventoryItemInfo();
            info.itemType    = (ItemType)int.Parse(datas[1]);
            info.uniqueType   = (ItemUniqueType) int.Parse(datas[2]);
            info.count       = int.Parse(datas[3]);
            playerSave.inventoryItemInfos.Add(info);
        }
        else if (line.StartsWith("slot")) {
            playerSave.gunSlotIndex = int.Parse(datas[1]);
            playerSave.medicineSlotIndex = int.Parse(datas[2]);
        }
    }

    public void Serialize(ref List<string> lines) {
        // GameSave.Deserialize matches these markers only by their "#psf" and "#pef" prefixes.
        lines.Add("#psf_player_start_flag");
        lines.Add(String.Join(',', "slot", gunSlotIndex, medicineSlotIndex));
        lines.Add(String.Join(',', "state", hp.ToString(CultureInfo.InvariantCulture), bodyFluid.ToString(CultureInfo.InvariantCulture)));
        foreach (var info in inventoryItemInfos) {
            // Example line "inv,2,5,3" reads back as itemType 2, uniqueType 5, count 3.
            lines.Add(String.Join(',', "inv", (int)info.itemType, (int)info.uniqueType,
                info.count.ToString()));
        }
        lines.Add("#pef_player_end_flag");
    }
}
