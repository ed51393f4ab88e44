/// <summary>
/// Tweens a float property to an end value, from its value at the start or from a given start
/// value.
/// </summary>
public class FEntityActionTweenPropertyToFloat : FEntityActionTweenProperty
{
    protected bool mHasStartValue;
    protected float mStartValue;
    protected float mEndValue;
    protected float mFrom;

    public FEntityActionTweenPropertyToFloat(float duration, string propertyName, float endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, easeType)
    {
        mEndValue = endValue;
    }

    public FEntityActionTweenPropertyToFloat(float duration, string propertyName, float startValue, float endValue, GoEaseType easeType = GoEaseType.Linear)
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
            mFrom = (float)GetValue(node);
        }
    }

    protected override void Apply(FNode node, float t)
    {
        SetValue(node, mFrom + (mEndValue - mFrom) * t);
    }
}
