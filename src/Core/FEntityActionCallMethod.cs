using System;

/// <summary>
/// Calls a method, then is done. A one-shot call is made only the first time, however often the
/// action is repeated.
/// </summary>
public class FEntityActionCallMethod : FEntityAction
{
    protected Action mMethod;
    protected bool mOneShot;
    protected bool mCalled;
    protected bool mCalledOnce;

    public FEntityActionCallMethod(Action method, bool oneShot = false)
    {
        mMethod = method;
        mOneShot = oneShot;
    }

    public override void Reset()
    {
        base.Reset();
        mCalled = false;
    }

    public override void Stop(FNode node, bool complete)
    {
        if (complete)
        {
            Call();
        }
    }

    protected override bool Step(FNode node, float deltaTime)
    {
        Call();
        return true;
    }

    protected void Call()
    {
        if (mCalled || (mOneShot && mCalledOnce))
        {
            return;
        }
        mCalled = true;
        mCalledOnce = true;
        if (mMethod != null)
        {
            mMethod();
        }
    }
}
