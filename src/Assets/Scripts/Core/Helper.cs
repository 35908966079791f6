/*
 * Mouse position in world space with z set to zero, plus random tests: RandHalf is a coin flip,
 * and Probability(p) is true with chance p.
 */
using UnityEngine;

public static class Helper
{
    public static Vector3 GetWorldMousePos()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        return pos;
    }

    public static bool RandHalf()
    {
        return Random.value < 0.5f;
    }

    public static bool Probability(float p)
    {
        return Random.value < p;
    }
}
