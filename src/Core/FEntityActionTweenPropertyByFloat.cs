/// <summary>
/// Tweens a float property by an amount from its value at the start.
/// </summary>
public class FEntityActionTweenPropertyByFloat : FEntityActionTweenProperty
{
    protected float mAmount;
    protected float mFrom;

    public FEntityActionTweenPropertyByFloat(float duration, string propertyName, float amount, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, easeType)
    {
        mAmount = amount;
    }

    protected override void BeginTween(FNode node)
    {
        mFrom = (float)GetValue(node);
    }

    protected override void Apply(FNode node, float t)
    {
        SetValue(node, mFrom + mAmount * t);
    }
}
