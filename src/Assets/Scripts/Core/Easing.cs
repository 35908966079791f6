/// <summary>
/// Cubic ease-out 1-(1-t)^3: t=0.5 gives 0.875, t=1 gives 1.
/// </summary>
public static class Easing
{
    public static float CubicEasingOut(float t)
    {
        float f = 1 - t;
        return 1 - f * f * f;
    }
}
