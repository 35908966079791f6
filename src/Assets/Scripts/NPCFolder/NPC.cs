/*
 * Asset pairing an NPC name with a texture.
 */
using UnityEngine;

[CreateAssetMenu]
public class NpcSO : ScriptableObject {
    public string npcName;
    public Texture texture;
}
