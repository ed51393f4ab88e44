/// <summary>
/// An action that runs on a node over time, added with FNode.AddAction. The node calls Update with
/// each frame's time until it returns true, and Stop when its actions are stopped. An action starts
/// on its first Update; Reset makes it ready to run again.
/// </summary>
public abstract class FEntityAction
{
    protected bool mStarted;

    /// <summary>
    /// Runs the action for deltaTime seconds on node; true when it is done.
    /// </summary>
    public bool Update(FNode node, float deltaTime)
    {
        if (!mStarted)
        {
            mStarted = true;
            Begin(node);
        }
        return Step(node, deltaTime);
    }

    /// <summary>
    /// Ends the action at once. With complete, what it would still have done is done now: tweens
    /// reach their end values and pending methods are called.
    /// </summary>
    public virtual void Stop(FNode node, bool complete)
    {
        if (complete && !mStarted)
        {
            mStarted = true;
            Begin(node);
        }
    }

    public virtual void Reset()
    {
        mStarted = false;
    }

    /// <summary>
    /// Called when the action starts (again after a Reset).
    /// </summary>
    protected virtual void Begin(FNode node)
    {
    }

    /// <summary>
    /// Advances a started action; true when it is done.
    /// </summary>
    protected abstract bool Step(FNode node, float deltaTime);
}
