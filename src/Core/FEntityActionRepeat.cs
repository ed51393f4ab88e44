/// <summary>
/// Runs an action a number of times, one after another; a count of -1 repeats it for ever.
/// </summary>
public class FEntityActionRepeat : FEntityAction
{
    protected int mCount;
    /// <summary>
    /// Runs of the wrapped action finished since Begin, compared with mCount.
    /// </summary>
    protected int mDone;
    protected FEntityAction mAction;

    public FEntityActionRepeat(int count, FEntityAction action)
    {
        mCount = count;
        mAction = action;
    }

    public override void Reset()
    {
        base.Reset();
        mAction.Reset();
    }

    public override void Stop(FNode node, bool complete)
    {
        base.Stop(node, complete);
        mAction.Stop(node, complete);
    }

    protected override void Begin(FNode node)
    {
        mDone = 0;
        // Resetting here makes the wrapped action run its own Begin on its first Update.
        mAction.Reset();
    }

    protected override bool Step(FNode node, float deltaTime)
    {
        if (mCount == 0)
        {
            return true;
        }
        if (mAction.Update(node, deltaTime))
        {
            mDone++;
            // A negative count never passes mCount > 0, so it never ends; with a count of 3, the
            // third run ends it.
            if (mCount > 0 && mDone >= mCount)
            {
                return true;
            }
            // The next run starts on the next frame's Update, not in this one.
            mAction.Reset();
        }
        return false;
    }
}
