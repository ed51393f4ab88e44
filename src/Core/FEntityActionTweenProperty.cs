using System.Reflection;

/// <summary>
/// Base of the tweens: moves a property of the node, found by name ("Alpha", "Scale", "x",
/// "Position", "Color"...), to an end value over a duration along a GoKit ease curve, from its
/// value at the start or from a given start value.
/// </summary>
public abstract class FEntityActionTweenProperty<T> : FEntityAction
{
    protected float mDuration;
    protected string mPropertyName;
    protected GoEaseType mEaseType;
    protected bool mHasStartValue;
    protected T mStartValue;
    protected T mEndValue;
    protected T mFrom;
    protected float mElapsed;
    protected PropertyInfo mProperty;

    protected FEntityActionTweenProperty(float duration, string propertyName, T endValue, GoEaseType easeType)
    {
        mDuration = duration;
        mPropertyName = propertyName;
        mEndValue = endValue;
        mEaseType = easeType;
    }

    protected FEntityActionTweenProperty(float duration, string propertyName, T startValue, T endValue, GoEaseType easeType)
        : this(duration, propertyName, endValue, easeType)
    {
        mHasStartValue = true;
        mStartValue = startValue;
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
        mProperty = null;
        for (System.Type type = node.GetType(); type != null && mProperty == null; type = type.BaseType)
        {
            // The most derived declaration wins, as when a node class hides a property with 'new'.
            mProperty = type.GetProperty(mPropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        }
        if (mProperty == null || mProperty.PropertyType != typeof(T))
        {
            FLog.UnityError("Tween: " + node.GetType().Name + " has no " + typeof(T).Name + " property " + mPropertyName);
            mProperty = null;
            return;
        }
        if (mHasStartValue)
        {
            mFrom = mStartValue;
            mProperty.SetValue(node, mFrom, null);
        }
        else
        {
            mFrom = (T)mProperty.GetValue(node, null);
        }
        BeginTween();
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

    /// <summary>
    /// Called when the start value is known.
    /// </summary>
    protected virtual void BeginTween()
    {
    }

    /// <summary>
    /// The value at fraction t of the way from a to b (eases may go past 0 and 1).
    /// </summary>
    protected abstract T Lerp(T a, T b, float t);

    protected void Apply(FNode node, float t)
    {
        mProperty.SetValue(node, Lerp(mFrom, mEndValue, t), null);
    }
}
