/*
 * Holds one map's saved state and converts it to and from comma-separated lines. Serialize writes
 * a block between start and end marker lines: the map line, the player position, then one line per
 * dictionary entry. Each entry line is tagged item, door, elevator, npc or enemy and carries the
 * entry's key. Deserialize takes one line at a time into an existing MapSave, so the constructor's
 * empty dictionaries must exist before it runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class MapSave
{
    public MapIndex mapIndex;
    public bool firstTime;
    public Vector3 playerPos;
    public Dictionary<string, bool> itemCollectDictionary;
    public Dictionary<string, bool> autoDoorDictionary;
    public Dictionary<string, int> elevatorDictionary;
    public Dictionary<string, NpcInfo> npcDictionary;
    public Dictionary<string, EnemyInfo> enemyDictionary;

    /// <summary>
    /// Fresh state: a first visit, the origin as position, and empty dictionaries for Deserialize
    /// to fill.
    /// </summary>
    public MapSave(int mapIndex)
    {
        this.mapIndex = (MapIndex)mapIndex;
        firstTime = true;
        playerPos = Vector3.zero;
        itemCollectDictionary = new();
        autoDoorDictionary = new();
        elevatorDictionary = new();
        npcDictionary = new();
        enemyDictionary = new();
    }

    public static void Deserialize(string line, ref MapSave mapSave)
    {
        var datas = line.Split(',');
        // Marker lines and unknown tags match no case and are ignored; a repeated key overwrites
        // the earlier value.
        switch (datas[0])
        {
            case "map":
                mapSave.mapIndex = (MapIndex)int.Parse(datas[1]);
                mapSave.firstTime = datas[2] == "1";
                break;
            case "player":
                mapSave.playerPos = ParseVector3(datas, 1);
                break;
            case "item":
                // Only "1" reads as true; any other value gives false.
                mapSave.itemCollectDictionary[datas[1]] = datas[2] == "1";
                break;
            case "door":
                mapSave.autoDoorDictionary[datas[1]] = datas[2] == "1";
                break;
            case "elevator":
                mapSave.elevatorDictionary[datas[1]] = int.Parse(datas[2]);
                break;
            case "npc":
                // Only the state field is read, into a new NpcInfo that replaces any earlier one.
                var npcInfo = new NpcInfo();
                npcInfo.state = (CharacterState)int.Parse(datas[2]);
                mapSave.npcDictionary[datas[1]] = npcInfo;
                break;
            case "enemy":
                var enemyInfo = new EnemyInfo();
                enemyInfo.state = (CharacterState)int.Parse(datas[2]);
                enemyInfo.faceDir = int.Parse(datas[3]);
                // The line layout is enemy,key,state,faceDir,x,y,z, so the position starts at
                // field 4.
                enemyInfo.position = ParseVector3(datas, 4);
                mapSave.enemyDictionary[datas[1]] = enemyInfo;
                break;
        }
    }

    public void Serialize(ref List<string> lines)
    {
        // Start and end markers bracket one map's block; Deserialize itself skips them.
        lines.Add("#msf_map_start_flag");
        lines.Add(String.Join(',', "map", (int)mapIndex, firstTime ? 1 : 0));
        lines.Add(String.Join(',', "player", ToLine(playerPos)));
        foreach (var pair in itemCollectDictionary)
        {
            lines.Add(String.Join(',', "item", pair.Key, pair.Value ? 1 : 0));
        }
        foreach (var pair in autoDoorDictionary)
        {
            lines.Add(String.Join(',', "door", pair.Key, pair.Value ? 1 : 0));
        }
        foreach (var pair in elevatorDictionary)
        {
            lines.Add(String.Join(',', "elevator", pair.Key, pair.Value));
        }
        foreach (var pair in npcDictionary)
        {
            lines.Add(String.Join(',', "npc", pair.Key, (int)pair.Value.state));
        }
        foreach (var pair in enemyDictionary)
        {
            var info = pair.Value;
            lines.Add(String.Join(',', "enemy", pair.Key, (int)info.state, info.faceDir, ToLine(info.position)));
        }
        lines.Add("#mef_map_end_flag");
    }

    private static string ToLine(Vector3 v)
    {
        // Invariant culture writes dots, so no decimal comma splits a coordinate into two fields.
        return String.Join(',', v.x.ToString(CultureInfo.InvariantCulture), v.y.ToString(CultureInfo.InvariantCulture), v.z.ToString(CultureInfo.InvariantCulture));
    }

    private static Vector3 ParseVector3(string[] datas, int start)
    {
        // Reads three fields from start: "player,1.5,-2,0" with start 1 gives (1.5, -2, 0).
        return new Vector3(float.Parse(datas[start], CultureInfo.InvariantCulture), float.Parse(datas[start + 1], CultureInfo.InvariantCulture),
            float.Parse(datas[start + 2], CultureInfo.InvariantCulture));
    }
}
