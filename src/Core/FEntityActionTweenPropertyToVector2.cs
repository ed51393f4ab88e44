using UnityEngine;

/// <summary>
/// Tweens a Vector2 property to an end value from its value at the start.
/// </summary>
public class FEntityActionTweenPropertyToVector2 : FEntityActionTweenProperty<Vector2>
{
    public FEntityActionTweenPropertyToVector2(float duration, string propertyName, Vector2 endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, endValue, easeType)
    {
    }

    protected override Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
        return a + (b - a) * t;
    }
}
