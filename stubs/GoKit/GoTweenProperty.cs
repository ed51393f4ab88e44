// Replaces GoKit's tween properties (the tweening library): what one tween changes on its target.
// A named property is found by reflection on the target's type and may be a float, int, Vector2,
// Vector3 (or its x or y alone) or Color; a path moves a Transform's world position along a GoSpline.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One value a tween drives: read at the tween's start, then set for each eased fraction.
/// </summary>
internal abstract class GoTweenProperty
{
    internal abstract void Prepare(object target);

    /// <summary>
    /// A fresh copy for one tween, so a config can start tweens on several targets.
    /// </summary>
    internal GoTweenProperty Copy()
    {
        return (GoTweenProperty)MemberwiseClone();
    }

    /// <summary>
    /// Sets the value at eased fraction k: 0 is the start value, 1 the end; eases may overshoot.
    /// </summary>
    internal abstract void SetValue(float k);
}

/// <summary>
/// Tweens a public property (or field) of the target, or of what a resolver gives for it.
/// </summary>
internal class GoMemberTweenProperty : GoTweenProperty
{
    protected string mName;
    protected object mValue;
    protected bool mIsRelative;
    protected int mComponent;
    protected Func<object, object> mResolveTarget;
    protected object mTarget;
    protected PropertyInfo mProperty;
    protected FieldInfo mField;
    protected object mStart;
    protected object mEnd;

    /// <summary>
    /// value is the end value, or the change when relative; component -1 tweens the whole value,
    /// 0 or 1 only the x or y of a Vector3.
    /// </summary>
    internal GoMemberTweenProperty(string name, object value, bool isRelative, int component = -1, Func<object, object> resolveTarget = null)
    {
        mName = name;
        mValue = value;
        mIsRelative = isRelative;
        mComponent = component;
        mResolveTarget = resolveTarget;
    }

    internal override void Prepare(object target)
    {
        mTarget = mResolveTarget != null ? mResolveTarget(target) : target;
        for (Type type = mTarget.GetType(); type != null && mProperty == null && mField == null; type = type.BaseType)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            mProperty = type.GetProperty(mName, flags);
            mField = mProperty == null ? type.GetField(mName, flags) : null;
        }
        if (mProperty == null && mField == null)
        {
            Debug.LogError("GoKit: " + mTarget.GetType().Name + " has no property " + mName);
            mTarget = null;
            return;
        }
        mStart = GetValue();
        mEnd = mIsRelative ? Add(mStart, mValue) : mValue;
    }

    internal override void SetValue(float k)
    {
        if (mTarget == null)
        {
            return;
        }
        object value = Lerp(mStart, mEnd, k);
        if (mComponent >= 0)
        {
            Vector3 v = (Vector3)GetMember();
            if (mComponent == 0)
            {
                v.x = (float)value;
            }
            else
            {
                v.y = (float)value;
            }
            value = v;
        }
        if (mProperty != null)
        {
            mProperty.SetValue(mTarget, value);
        }
        else
        {
            mField.SetValue(mTarget, value);
        }
    }

    protected object GetMember()
    {
        return mProperty != null ? mProperty.GetValue(mTarget) : mField.GetValue(mTarget);
    }

    protected object GetValue()
    {
        object value = GetMember();
        if (mComponent >= 0)
        {
            Vector3 v = (Vector3)value;
            return mComponent == 0 ? v.x : v.y;
        }
        return value;
    }

    protected static object Add(object a, object b)
    {
        if (a is int)
        {
            return (int)a + (int)b;
        }
        return Lerp(a, b, 1f, true);
    }

    /// <summary>
    /// a + (b - a) * k, or a + b * k when b is a change rather than an end value.
    /// </summary>
    protected static object Lerp(object a, object b, float k, bool bIsChange = false)
    {
        float s = bIsChange ? 0f : 1f;
        if (a is float)
        {
            float fa = (float)a;
            return fa + ((float)b - fa * s) * k;
        }
        if (a is int)
        {
            int ia = (int)a;
            return (int)Math.Round(ia + ((int)b - ia * s) * k);
        }
        if (a is Vector2)
        {
            Vector2 va = (Vector2)a;
            Vector2 vb = (Vector2)b;
            return new Vector2(va.x + (vb.x - va.x * s) * k, va.y + (vb.y - va.y * s) * k);
        }
        if (a is Vector3)
        {
            Vector3 va = (Vector3)a;
            Vector3 vb = (Vector3)b;
            return new Vector3(va.x + (vb.x - va.x * s) * k, va.y + (vb.y - va.y * s) * k, va.z + (vb.z - va.z * s) * k);
        }
        Color ca = (Color)a;
        Color cb = (Color)b;
        return new Color(ca.r + (cb.r - ca.r * s) * k, ca.g + (cb.g - ca.g * s) * k, ca.b + (cb.b - ca.b * s) * k, ca.a + (cb.a - ca.a * s) * k);
    }
}

/// <summary>
/// Moves a Transform's world position along a path, offset by its start position when relative.
/// </summary>
internal class GoPositionPathTweenProperty : GoTweenProperty
{
    protected GoSpline mPath;
    protected bool mIsRelative;
    protected Transform mTarget;
    protected Vector3 mOffset;

    internal GoPositionPathTweenProperty(GoSpline path, bool isRelative)
    {
        mPath = path;
        mIsRelative = isRelative;
    }

    internal override void Prepare(object target)
    {
        mTarget = (Transform)target;
        mOffset = mIsRelative ? mTarget.position : Vector3.zero;
    }

    internal override void SetValue(float k)
    {
        mTarget.position = mOffset + mPath.GetPoint(k);
    }
}
