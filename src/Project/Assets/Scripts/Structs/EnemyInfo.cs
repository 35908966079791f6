/*
 * Serializable record of a CharacterState, an int facing and a position.
 */
using UnityEngine;

[System.Serializable]
public struct EnemyInfo
{
    public CharacterState state;
    /// <summary>
    /// Plain int, not FaceDir, so any value is accepted.
    /// </summary>
    public int faceDir;
    public Vector3 position;
}
