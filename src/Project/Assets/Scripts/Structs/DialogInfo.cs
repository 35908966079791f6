/*
 * Pairs an audio clip with its text; lacks Serializable, so Unity won't serialize it.
 */
using UnityEngine;

public struct DialogInfo
{
    public AudioClip clip;
    public string text;
}
