using UnityEngine;

/// <summary>
/// Tweens a Color property to an end colour, from its colour at the start or from a given start
/// colour.
/// </summary>
public class FEntityActionTweenPropertyToColor : FEntityActionTweenProperty
{
    protected bool mHasStartValue;
    protected Color mStartValue;
    protected Color mEndValue;
    protected Color mFrom;

    public FEntityActionTweenPropertyToColor(float duration, string propertyName, Color endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, easeType)
    {
        mEndValue = endValue;
    }

    public FEntityActionTweenPropertyToColor(float duration, string propertyName, Color startValue, Color endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, easeType)
    {
        mHasStartValue = true;
        mStartValue = startValue;
        mEndValue = endValue;
    }

    protected override void BeginTween(FNode node)
    {
        if (mHasStartValue)
        {
            mFrom = mStartValue;
            SetValue(node, mFrom);
        }
        else
        {
            mFrom = (Color)GetValue(node);
        }
    }

    protected override void Apply(FNode node, float t)
    {
        SetValue(node, Color.Lerp(mFrom, mEndValue, t));
    }
}
