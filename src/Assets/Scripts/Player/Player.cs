/*
 * Player tuning asset holding maximum health and maximum energy.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu]
public class PlayerSettingSO : ScriptableObject
{
    public float maxHp;
    public float maxEnergy;
}
