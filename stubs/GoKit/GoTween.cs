// Replaces GoKit's AbstractGoTween and GoTween (the tweening library): a tween of one target's
// properties over a duration, advanced by Go on its update type.
using System;
using System.Collections.Generic;

/// <summary>
/// A tween that Go advances and kills; GoTween is the only kind.
/// </summary>
public abstract class AbstractGoTween
{
    internal object mTarget;
    internal GoUpdateType mUpdateType;
    internal bool mIsDone;

    /// <summary>
    /// Advances the tween by deltaTime seconds; sets mIsDone when it has ended.
    /// </summary>
    internal abstract void Tick(float deltaTime);
}

/// <summary>
/// Tweens the target's properties from their values at its start to the config's end values.
/// </summary>
public class GoTween : AbstractGoTween
{
    protected float mDuration;
    protected float mDelay;
    protected int mIterations;
    protected GoLoopType mLoopType;
    protected Func<float, float, float, float, float> mEase;
    protected Action<AbstractGoTween> mOnComplete;
    internal List<GoTweenProperty> mProperties = new List<GoTweenProperty>();
    protected float mElapsed;
    protected bool mStarted;

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        mTarget = target;
        mDuration = duration;
        mDelay = config.mDelay;
        mIterations = config.mIterations;
        mLoopType = config.mLoopType;
        mUpdateType = config.mUpdateType;
        mEase = GoTweenUtils.easeFunctionForType(config.mEaseType, this);
        mOnComplete = onComplete ?? config.mOnComplete;
        foreach (GoTweenProperty property in config.mProperties)
        {
            mProperties.Add(property.Copy());
        }
    }

    internal override void Tick(float deltaTime)
    {
        mElapsed += deltaTime;
        if (mElapsed < mDelay)
        {
            return;
        }
        if (!mStarted)
        {
            mStarted = true;
            foreach (GoTweenProperty property in mProperties)
            {
                property.Prepare(mTarget);
            }
        }

        float time = mElapsed - mDelay;
        bool done = mIterations >= 0 && time >= mDuration * mIterations;
        int iteration = done ? mIterations - 1 : (mDuration > 0f ? (int)(time / mDuration) : 0);
        bool backwards = mLoopType == GoLoopType.PingPong && iteration % 2 == 1;
        float k;
        if (done)
        {
            k = backwards ? 0f : 1f;
        }
        else
        {
            float local = time - iteration * mDuration;
            k = mEase(backwards ? mDuration - local : local, 0f, 1f, mDuration);
        }
        foreach (GoTweenProperty property in mProperties)
        {
            property.SetValue(k);
        }

        if (done)
        {
            mIsDone = true;
            if (mOnComplete != null)
            {
                mOnComplete(this);
            }
        }
    }
}
