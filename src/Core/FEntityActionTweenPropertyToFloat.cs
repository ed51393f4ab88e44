/// <summary>
/// Tweens a float property to an end value, from its value at the start or from a given start
/// value.
/// </summary>
public class FEntityActionTweenPropertyToFloat : FEntityActionTweenProperty<float>
{
    public FEntityActionTweenPropertyToFloat(float duration, string propertyName, float endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, endValue, easeType)
    {
    }

    public FEntityActionTweenPropertyToFloat(float duration, string propertyName, float startValue, float endValue, GoEaseType easeType = GoEaseType.Linear)
        : base(duration, propertyName, startValue, endValue, easeType)
    {
    }

    protected override float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
}
