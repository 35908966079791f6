/*
 * Drives an audio source's volume from a distance value.
 */
using UnityEngine;

public class Volume2D : MonoBehaviour {
    [HideInInspector]
    public AudioSource source;

    public void UpdateVolume(float dst) {
        // Volume is 0 at dst equal to x and 1 at dst equal to y.
        source.volume = Mathf.Clamp01(Mathf.InverseLerp(Values.MinMaxVolumeDst.x, Values.MinMaxVolumeDst.y, dst));
    }
}
