/*
 * Pairs a sprite with a DamageType; not marked Serializable.
 */
using UnityEngine;

public struct KillDisplayInfo
{
    public Sprite killCard;
    public DamageType damageType;
}
