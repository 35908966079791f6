/*
 * Serializable pair of a sprite and a display name string.
 */
using UnityEngine;

[System.Serializable]
public struct PickupInfo
{
    public Sprite sprite;
    public string name;
}
