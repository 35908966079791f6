using UnityEngine;

// Represents information about a talker with an icon and current reading cursor.
[System.Serializable]
public struct TalkerInfo
{
    public Sprite icon; // The icon representing the talker
    public int cursor; // The cursor position of the next dialog to be read
}
