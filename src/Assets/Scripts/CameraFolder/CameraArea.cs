/*
 * Pairs a 2D box collider with the camera focus settings for that region.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CameraArea : MonoBehaviour {
    static string playerTag = "Player";
    public BoxCollider2D boxCollider;
    public CameraFocusInfo focusInfo;
}
