/// <summary>
/// Tweens a float property by an amount from its value at the start.
/// </summary>
public class FEntityActionTweenPropertyByFloat : FEntityActionTweenPropertyToFloat
{
    protected float mAmount;

    public FEntityActionTweenPropertyByFloat(float duration, string propertyName, float amount, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, amount, easeType)
    {
        mAmount = amount;
    }

    protected override void BeginTween()
    {
        mEndValue = mFrom + mAmount;
    }
}
