/*
 * Gives its mesh renderer a new material built from maskShader and writes maskValue as the stencil
 * reference; this also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StencilMask : MonoBehaviour
{
    [Range(1, 255)] public int maskValue;
    public Shader maskShader;
    [SerializeField] private MeshRenderer rnder;
    [SerializeField] private Material rnderMat;

    private int shpropMaskValue = Shader.PropertyToID("_RefValue");
    private int shpropCompValue = Shader.PropertyToID("_CompValue");
    private void Awake()
    {
        // A material is built only when none is assigned, so an existing serialized material keeps
        // its reference value.
        if (rnderMat == null)
        {
            rnderMat = new Material(maskShader);
            rnder.sharedMaterial = rnderMat;

            rnderMat.SetInt(shpropMaskValue, maskValue);
        }
    }
}
