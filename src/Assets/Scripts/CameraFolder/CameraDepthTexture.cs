/*
 * Makes the camera also render depth-normals, keeping its existing depth texture modes.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraDepthTexture : MonoBehaviour {
    private void Start() {
        GetComponent<Camera>().depthTextureMode |= DepthTextureMode.DepthNormals;
    }
}
