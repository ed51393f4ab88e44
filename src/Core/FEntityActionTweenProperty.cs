using System.Reflection;

/// <summary>
/// Base of the tweens: moves a property of the node, found by name ("Alpha", "Scale", "x",
/// "Position", "Color"...), from a start value to an end value over a duration, along a GoKit
/// ease curve.
/// </summary>
public abstract class FEntityActionTweenProperty : FEntityAction
{
    protected float mDuration;
    protected string mPropertyName;
    protected GoEaseType mEaseType;
    protected float mElapsed;
    protected PropertyInfo mProperty;

    protected FEntityActionTweenProperty(float duration, string propertyName, GoEaseType easeType)
    {
        mDuration = duration;
        mPropertyName = propertyName;
        mEaseType = easeType;
    }

    public override void Stop(FNode node, bool complete)
    {
        base.Stop(node, complete);
        if (complete && mProperty != null)
        {
            Apply(node, 1.0f);
        }
    }

    protected override void Begin(FNode node)
    {
        mElapsed = 0.0f;
        mProperty = node.GetType().GetProperty(mPropertyName, BindingFlags.Public | BindingFlags.Instance);
        if (mProperty == null)
        {
            FLog.UnityError("Tween: " + node.GetType().Name + " has no property " + mPropertyName);
            return;
        }
        BeginTween(node);
    }

    protected override bool Step(FNode node, float deltaTime)
    {
        if (mProperty == null)
        {
            return true;
        }
        mElapsed += deltaTime;
        if (mElapsed >= mDuration)
        {
            Apply(node, 1.0f);
            return true;
        }
        Apply(node, GoTweenUtils.easeFunctionForType(mEaseType)(mElapsed, 0.0f, 1.0f, mDuration));
        return false;
    }

    protected object GetValue(FNode node)
    {
        return mProperty.GetValue(node, null);
    }

    protected void SetValue(FNode node, object value)
    {
        mProperty.SetValue(node, value, null);
    }

    /// <summary>
    /// Reads or sets the start value when the tween starts.
    /// </summary>
    protected abstract void BeginTween(FNode node);

    /// <summary>
    /// Sets the property to the value at fraction t of the way (0 start, 1 end; eases may go past).
    /// </summary>
    protected abstract void Apply(FNode node, float t);
}
