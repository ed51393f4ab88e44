// Replaces GoKit's easing functions and GoTweenUtils (the tweening library). Each ease takes
// (elapsed time, start value, change, duration) and gives the value at that time.
using System;

/// <summary>
/// The linear ease, which the game also uses directly as a default.
/// </summary>
public static class GoEaseLinear
{
    public static float EaseNone(float t, float b, float c, float d)
    {
        return c * t / d + b;
    }
}

/// <summary>
/// Picks the ease function for a GoEaseType.
/// </summary>
public static class GoTweenUtils
{
    private const float cBackOvershoot = 1.70158f;

    /// <summary>
    /// The ease for the type; the tween is not needed by any of the curves here.
    /// </summary>
    public static Func<float, float, float, float, float> easeFunctionForType(GoEaseType easeType, GoTween tween = null)
    {
        switch (easeType)
        {
            case GoEaseType.SineIn: return SineIn;
            case GoEaseType.SineOut: return SineOut;
            case GoEaseType.QuadIn: return QuadIn;
            case GoEaseType.QuadOut: return QuadOut;
            case GoEaseType.QuadInOut: return QuadInOut;
            case GoEaseType.ExpoIn: return ExpoIn;
            case GoEaseType.ExpoOut: return ExpoOut;
            case GoEaseType.ExpoInOut: return ExpoInOut;
            case GoEaseType.CircIn: return CircIn;
            case GoEaseType.CircOut: return CircOut;
            case GoEaseType.BackIn: return BackIn;
            case GoEaseType.BackOut: return BackOut;
            case GoEaseType.BounceOut: return BounceOut;
            // In this stub, any type not listed gets the linear curve. GoKit gives each of its
            // ease types its own curve.
            default: return GoEaseLinear.EaseNone;
        }
    }

    private static float SineIn(float t, float b, float c, float d)
    {
        return -c * MathF.Cos(t / d * (MathF.PI / 2f)) + c + b;
    }

    private static float SineOut(float t, float b, float c, float d)
    {
        return c * MathF.Sin(t / d * (MathF.PI / 2f)) + b;
    }

    private static float QuadIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t + b;
    }

    private static float QuadOut(float t, float b, float c, float d)
    {
        t /= d;
        return -c * t * (t - 2f) + b;
    }

    private static float QuadInOut(float t, float b, float c, float d)
    {
        t /= d / 2f;
        if (t < 1f)
        {
            return c / 2f * t * t + b;
        }
        t -= 1f;
        return -c / 2f * (t * (t - 2f) - 1f) + b;
    }

    private static float ExpoIn(float t, float b, float c, float d)
    {
        return t == 0f ? b : c * MathF.Pow(2f, 10f * (t / d - 1f)) + b;
    }

    private static float ExpoOut(float t, float b, float c, float d)
    {
        return t == d ? b + c : c * (1f - MathF.Pow(2f, -10f * t / d)) + b;
    }

    private static float ExpoInOut(float t, float b, float c, float d)
    {
        if (t == 0f)
        {
            return b;
        }
        if (t == d)
        {
            return b + c;
        }
        t /= d / 2f;
        if (t < 1f)
        {
            return c / 2f * MathF.Pow(2f, 10f * (t - 1f)) + b;
        }
        return c / 2f * (2f - MathF.Pow(2f, -10f * (t - 1f))) + b;
    }

    private static float CircIn(float t, float b, float c, float d)
    {
        t /= d;
        return -c * (MathF.Sqrt(1f - t * t) - 1f) + b;
    }

    private static float CircOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * MathF.Sqrt(1f - t * t) + b;
    }

    private static float BackIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * ((cBackOvershoot + 1f) * t - cBackOvershoot) + b;
    }

    private static float BackOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * (t * t * ((cBackOvershoot + 1f) * t + cBackOvershoot) + 1f) + b;
    }

    private static float BounceOut(float t, float b, float c, float d)
    {
        t /= d;
        if (t < 1f / 2.75f)
        {
            return c * (7.5625f * t * t) + b;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return c * (7.5625f * t * t + 0.75f) + b;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return c * (7.5625f * t * t + 0.9375f) + b;
        }
        t -= 2.625f / 2.75f;
        return c * (7.5625f * t * t + 0.984375f) + b;
    }
}
