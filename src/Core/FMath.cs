/// <summary>
/// Math constants and helpers of the core.
/// </summary>
public static class FMath
{
    /// <summary>
    /// Tolerance for comparing floats: values closer than this count as equal.
    /// </summary>
    public const float Epsilon = 0.0001f;

    /// <summary>
    /// Smooth step from 0 to 1 for t in [0, 1]: 3t^2 - 2t^3, with t clamped.
    /// </summary>
    public static float smoothstep(float t)
    {
        if (t <= 0.0f)
        {
            return 0.0f;
        }
        if (t >= 1.0f)
        {
            return 1.0f;
        }
        return t * t * (3.0f - 2.0f * t);
    }
}
