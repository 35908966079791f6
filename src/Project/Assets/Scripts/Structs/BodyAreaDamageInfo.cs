/*
 * This file is used to store the data structure of body part damage
 */

[System.Serializable]
public struct BodyAreaDamageInfo
{
    public BodyParts part;
    public float damagePercent;
}
