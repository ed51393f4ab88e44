/*
 * Runs actions one after another; mIndex points at the one now running, and Begin sets it back to
 * the first.
 */
using System.Collections.Generic;

/// <summary>
/// Runs actions one after another. When one ends, the next starts in the same frame.
/// </summary>
public class FEntityActionSequence : FEntityAction
{
    protected List<FEntityAction> mActions = new List<FEntityAction>();
    protected int mIndex;

    public FEntityActionSequence(params FEntityAction[] actions)
    {
        mActions.AddRange(actions);
    }

    public void AddAction(FEntityAction action)
    {
        mActions.Add(action);
    }

    public override void Reset()
    {
        base.Reset();
        foreach (FEntityAction action in mActions)
        {
            action.Reset();
        }
    }

    public override void Stop(FNode node, bool complete)
    {
        base.Stop(node, complete);
        if (complete)
        {
            for (int i = mIndex; i < mActions.Count; i++)
            {
                mActions[i].Stop(node, true);
            }
        }
        // With mIndex past the end, a later Step ends at once; with complete, the actions that
        // were left have already been brought to their end here.
        mIndex = mActions.Count;
    }

    protected override void Begin(FNode node)
    {
        mIndex = 0;
    }

    protected override bool Step(FNode node, float deltaTime)
    {
        while (mIndex < mActions.Count)
        {
            if (!mActions[mIndex].Update(node, deltaTime))
            {
                return false;
            }
            mIndex++;
            // The time was spent by the action that just ended, so the next starts with zero: a
            // chain of method calls all runs in one frame.
            deltaTime = 0.0f;
        }
        return true;
    }
}
