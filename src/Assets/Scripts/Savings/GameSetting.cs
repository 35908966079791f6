/*
 * Holds the player's settings and converts them to and from comma-separated lines tagged slot,
 * volume, display and game. Serialize appends those four lines in that order. Deserialize accepts
 * them in any order, skips unknown tags, and leaves groups that never appear at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

[Serializable]
public class GameSetting
{
    public int prevActiveSlot;
    public float masterVolume;
    public float sfxVolume;
    public float musicVolume;
    public bool fullscreen;
    public bool disableExecuteAnimation;
    public ResolutionFlag resolutionFlag;
    public TargetFrameRate targetFrameRate;
    public Language language;

    public static GameSetting Deserialize(string[] lines)
    {
        var setting = new GameSetting();
        foreach (var line in lines)
        {
            var datas = line.Split(',');
            // A known tag with too few fields throws IndexOutOfRangeException; a bad number throws
            // FormatException.
            switch (datas[0])
            {
                case "slot":
                    setting.prevActiveSlot = int.Parse(datas[1]);
                    break;
                case "volume":
                    setting.masterVolume = float.Parse(datas[1], CultureInfo.InvariantCulture);
                    setting.sfxVolume = float.Parse(datas[2], CultureInfo.InvariantCulture);
                    setting.musicVolume = float.Parse(datas[3], CultureInfo.InvariantCulture);
                    break;
                case "display":
                    // "display,1,2,3" gives fullscreen on, resolution flag 2 and frame rate value
                    // 3; only "1" means true.
                    setting.fullscreen = datas[1] == "1";
                    setting.resolutionFlag = (ResolutionFlag)int.Parse(datas[2]);
                    setting.targetFrameRate = (TargetFrameRate)int.Parse(datas[3]);
                    break;
                case "game":
                    setting.disableExecuteAnimation = datas[1] == "1";
                    setting.language = (Language)int.Parse(datas[2]);
                    break;
            }
        }
        return setting;
    }

    public void Serialize(ref List<string> lines)
    {
        lines.Add(String.Join(',', "slot", prevActiveSlot));
        // Invariant floats write 0.5, not 0,5, whose comma would split into an extra field.
        lines.Add(String.Join(',', "volume", masterVolume.ToString(CultureInfo.InvariantCulture), sfxVolume.ToString(CultureInfo.InvariantCulture),
            musicVolume.ToString(CultureInfo.InvariantCulture)));
        // Bools go out as 1 or 0 and enums as ints, matching the reads in Deserialize.
        lines.Add(String.Join(',', "display", fullscreen ? 1 : 0, (int)resolutionFlag, (int)targetFrameRate));
        lines.Add(String.Join(',', "game", disableExecuteAnimation ? 1 : 0, (int)language));
    }
}
