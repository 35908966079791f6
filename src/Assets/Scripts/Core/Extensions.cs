/*
 * Extension helpers: SceneIndex to MapIndex (only OriginalLab and Home have maps, others give
 * None), a vector copy with a new z, and a sprite's alpha set through a color copy.
 */
using UnityEngine;

public static class Extensions
{
    public static MapIndex GetMapIndex(this SceneIndex sceneIndex)
    {
        switch (sceneIndex)
        {
            case SceneIndex.OriginalLab:
                return MapIndex.OriginalLab;
            case SceneIndex.Home:
                return MapIndex.Home;
            default:
                return MapIndex.None;
        }
    }

    public static Vector3 WithZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }
}
