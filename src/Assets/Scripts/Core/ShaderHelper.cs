/*
 * Caches shader property IDs so material calls skip string lookups each time.
 */
using UnityEngine;

public static class ShaderHelper
{
    // Shader Property
    public static int PropPercent = Shader.PropertyToID("_Percent");
    public static int PropBufferPercent = Shader.PropertyToID("_BufferPercent");
}
