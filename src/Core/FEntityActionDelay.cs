/// <summary>
/// Waits a number of seconds. While delays are paused (SetPaused), no delay advances.
/// </summary>
public class FEntityActionDelay : FEntityAction
{
    protected static bool mPaused;

    protected float mSeconds;
    protected float mElapsed;

    public FEntityActionDelay(float seconds)
    {
        mSeconds = seconds;
    }

    public static void SetPaused(bool paused)
    {
        mPaused = paused;
    }

    protected override void Begin(FNode node)
    {
        mElapsed = 0.0f;
    }

    protected override bool Step(FNode node, float deltaTime)
    {
        if (!mPaused)
        {
            mElapsed += deltaTime;
        }
        return mElapsed >= mSeconds;
    }
}
