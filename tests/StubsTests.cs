using UnityEngine;
using Xunit;

/// <summary>
/// GoKit's rules the game's jobs rest on: a tween ends on its end value and calls onComplete once
/// (page transitions, spawns, boss moves wait for it); a ping-pong tween ends where it began (the
/// health bar flash).
/// </summary>
public class StubsTests
{
    [Fact]
    public void TweensEndOnTheirValuesAndCompleteOnce()
    {
        Transform target = new GameObject("Tweened").transform;
        target.position = new Vector3(1f, 0f, 0f);
        int completed = 0;
        Go.to(target, 0.5f, new GoTweenConfig().position(new Vector3(3f, 2f, 0f)).setEaseType(GoEaseType.BackOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentFixedUpate).onComplete(tween => completed++));
        Go.addTween(new GoTween(target, 0.25f, new GoTweenConfig().scale(2f).setIterations(2, GoLoopType.PingPong)
            .setUpdateType(GoUpdateType.TimeScaleIndependentFixedUpate)));

        for (int i = 0; i < 40; i++)
        {
            Go.instance.HandleFWorldUpdate(0.02f);
        }

        Assert.Equal(new Vector3(3f, 2f, 0f), target.position);
        Assert.Equal(1, completed);
        Assert.Equal(Vector3.one, target.localScale);
    }
}
