/*
 * Runs all its actions together each frame; mRunning holds those not yet done, and Begin fills it
 * again from mActions.
 */
using System.Collections.Generic;

/// <summary>
/// Runs actions side by side; done when all of them are.
/// </summary>
public class FEntityActionSpawn : FEntityAction
{
    protected List<FEntityAction> mActions = new List<FEntityAction>();
    protected List<FEntityAction> mRunning = new List<FEntityAction>();

    public FEntityActionSpawn(params FEntityAction[] actions)
    {
        mActions.AddRange(actions);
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
            foreach (FEntityAction action in mRunning)
            {
                action.Stop(node, true);
            }
        }
        // With mRunning empty, any later Step reports the action done at once.
        mRunning.Clear();
    }

    protected override void Begin(FNode node)
    {
        mRunning.Clear();
        mRunning.AddRange(mActions);
    }

    protected override bool Step(FNode node, float deltaTime)
    {
        for (int i = 0; i < mRunning.Count;)
        {
            if (mRunning[i].Update(node, deltaTime))
            {
                // i is not advanced after a removal, so the element that moved into slot i is
                // checked next; with no actions at all, the first Step is done.
                mRunning.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        return mRunning.Count == 0;
    }
}
