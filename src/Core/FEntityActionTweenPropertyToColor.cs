using UnityEngine;

/// <summary>
/// Tweens a Color property to an end colour, from its colour at the start or from a given start
/// colour.
/// </summary>
public class FEntityActionTweenPropertyToColor : FEntityActionTweenProperty<Color>
{
    public FEntityActionTweenPropertyToColor(float duration, string propertyName, Color endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, endValue, easeType)
    {
    }

    public FEntityActionTweenPropertyToColor(float duration, string propertyName, Color startValue, Color endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, startValue, endValue, easeType)
    {
    }

    protected override Color Lerp(Color a, Color b, float t)
    {
        return Color.Lerp(a, b, t);
    }
}
