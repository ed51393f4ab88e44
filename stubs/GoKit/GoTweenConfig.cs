// Replaces GoKit's GoTweenConfig (the tweening library): what a tween changes and how it runs,
// built by chained calls. Transform tweens drive the Transform's own properties (position,
// localPosition, localScale, localEulerAngles); named-property tweens find the property by
// reflection on the target.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The properties, delay, iterations, ease, update type and completion handler of a tween.
/// </summary>
public class GoTweenConfig
{
    internal List<GoTweenProperty> mProperties = new List<GoTweenProperty>();
    internal float mDelay;
    internal int mIterations = 1;
    internal GoLoopType mLoopType = GoLoopType.RestartFromBeginning;
    internal GoEaseType mEaseType = GoEaseType.Linear;
    internal GoUpdateType mUpdateType = GoUpdateType.Update;
    internal Action<AbstractGoTween> mOnComplete;

    /// <summary>
    /// Tweens a Transform's world position.
    /// </summary>
    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty("position", endValue, isRelative));
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty("localPosition", endValue, isRelative));
    }

    /// <summary>
    /// Moves a Transform's world position along the path.
    /// </summary>
    public GoTweenConfig positionPath(GoSpline path, bool isRelative = false, GoLookAtType lookAtType = GoLookAtType.None, Transform lookTarget = null)
    {
        return Add(new GoPositionPathTweenProperty(path, isRelative));
    }

    /// <summary>
    /// Tweens a Transform's local scale to the same value on all three axes.
    /// </summary>
    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty("localScale", endValue, isRelative));
    }

    public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty("localEulerAngles", endValue, isRelative));
    }

    /// <summary>
    /// Turns a Transform's local rotation through the given Euler angles (so 360 is a full turn).
    /// </summary>
    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
    {
        return localEulerAngles(endValue, isRelative);
    }

    /// <summary>
    /// Tweens the colour of the target's material; the target is a Material or a Renderer.
    /// </summary>
    public GoTweenConfig materialColor(Color endValue, string colorName = "_Color", bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty("color", endValue, isRelative, -1, target => target is Renderer ? ((Renderer)target).material : target));
    }

    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty(propertyName, endValue, isRelative));
    }

    /// <summary>
    /// Tweens only the x of a Vector3 property.
    /// </summary>
    public GoTweenConfig vector3XProp(string propertyName, float endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty(propertyName, endValue, isRelative, 0));
    }

    /// <summary>
    /// Tweens only the y of a Vector3 property.
    /// </summary>
    public GoTweenConfig vector3YProp(string propertyName, float endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty(propertyName, endValue, isRelative, 1));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return Add(new GoMemberTweenProperty(propertyName, endValue, isRelative));
    }

    /// <summary>
    /// Seconds, on the tween's own clock, before it starts and reads its start values.
    /// </summary>
    public GoTweenConfig setDelay(float seconds)
    {
        mDelay = seconds;
        return this;
    }

    /// <summary>
    /// Runs the tween this many times (-1: for ever); PingPong runs every second one backwards.
    /// </summary>
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
    {
        mIterations = iterations;
        mLoopType = loopType;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        mEaseType = easeType;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType setUpdateType)
    {
        mUpdateType = setUpdateType;
        return this;
    }

    /// <summary>
    /// Called once, when the last iteration ends (not when the tween is killed).
    /// </summary>
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        mOnComplete = onComplete;
        return this;
    }

    internal GoTweenConfig Add(GoTweenProperty property)
    {
        mProperties.Add(property);
        return this;
    }
}
