using UnityEngine;

/// <summary>
/// Tweens a Vector2 property to an end value from its value at the start.
/// </summary>
public class FEntityActionTweenPropertyToVector2 : FEntityActionTweenProperty
{
    protected Vector2 mEndValue;
    protected Vector2 mFrom;

    public FEntityActionTweenPropertyToVector2(float duration, string propertyName, Vector2 endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, easeType)
    {
        mEndValue = endValue;
    }

    protected override void BeginTween(FNode node)
    {
        mFrom = (Vector2)GetValue(node);
    }

    protected override void Apply(FNode node, float t)
    {
        SetValue(node, mFrom + (mEndValue - mFrom) * t);
    }
}
