using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The tests of this project share the engine stand-in's frames, input and the game's static state,
// so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The UI framework (src/Futile): the docking layout, the order in which a touch is offered, and a
// button's handlers, driven through the engine stand-in's frames and input. Each test works on a
// stage of its own and puts back the touch priority list it borrows.
public class FutileTests : IDisposable
{
    private List<FSingleTouchableInterface> mPriority = new List<FSingleTouchableInterface>();
    private Action<List<FSingleTouchableInterface>> mOldPriorityList;
    private FStage mStage;

    public FutileTests()
    {
        if (Futile.Instance == null)
        {
            new GameObject("Futile").AddComponent<Futile>();
        }
        if (Futile.Screen == null)
        {
            Futile.Instance.Init(new FutileParams(true, true, false, false, ScreenOrientation.LandscapeRight));
        }
        mStage = new FStage("FutileTests");
        Futile.AddStage(mStage);
        mOldPriorityList = Futile.TouchManager.OnGetPriorityList;
        Futile.TouchManager.OnGetPriorityList = list => { list.Clear(); list.AddRange(mPriority); };
    }

    public void Dispose()
    {
        Futile.RemoveStage(mStage);
        Futile.TouchManager.OnGetPriorityList = mOldPriorityList;
    }

    // A touch at the global point: down in one frame, moved to the end point, up in the next.
    private static void Tap(float x, float y, float endX, float endY)
    {
        Vector2 start = Futile.Screen.GlobalToScreen(new Vector2(x, y));
        Vector2 end = Futile.Screen.GlobalToScreen(new Vector2(endX, endY));
        EngineHost.TouchBegin(1, start.x, start.y);
        EngineHost.RunFrame(1.0f / 60);
        EngineHost.TouchMove(1, end.x, end.y);
        EngineHost.RunFrame(1.0f / 60);
        EngineHost.TouchEnd(1, end.x, end.y);
        EngineHost.RunFrame(1.0f / 60);
    }

    [Fact]
    public void DockedNodesGetTheirRectanglesAndFollowTheirTarget()
    {
        FNode stage = new FNode("Screen");
        stage.SetParent(mStage);
        stage.DockInside(mStage, FNode.InnerDock.Center, 1334, 750);
        FNode dialog = new FNode("Dialog");
        dialog.SetParent(stage);
        dialog.DockInside(stage, FNode.InnerDock.Middle, new Vector2(800, 600), 0, 0);
        Assert.Equal(new Rect(-400, -300, 800, 600), dialog.Extents);

        FNode corner = new FNode("Corner");
        corner.SetParent(dialog);
        corner.DockInside(dialog, FNode.InnerDock.TopLeft, 100, 50, 10, -10);
        FNode below = new FNode("Below");
        below.SetParent(stage);
        below.DockOutside(dialog, FNode.OuterDock.Below, 200, 40, 0, -5);
        FNode left = new FNode("Left");
        left.SetParent(stage);
        left.DockOutside(dialog, FNode.OuterDock.LEFT_TOP, 50, 60);
        FNode frame = new FNode("Frame");
        frame.SetParent(dialog);
        frame.ExpandToFill(dialog, 8, 4);
        FNode bar = new FNode("Bar");
        bar.SetParent(dialog);
        bar.DockCustom(dialog, FNode.HorizSide.Left, 32, dialog, FNode.HorizSide.Right, -32, dialog, FNode.VertSide.Top, -160, dialog, FNode.VertSide.Bottom, 64);

        Assert.Equal(new Rect(-390, 240, 100, 50), corner.Extents);
        Assert.Equal(new Rect(-100, -345, 200, 40), below.Extents);
        Assert.Equal(new Rect(-450, 240, 50, 60), left.Extents);
        Assert.Equal(new Rect(-408, -304, 816, 608), frame.Extents);
        Assert.Equal(new Rect(-368, -236, 736, 376), bar.Extents);

        // The target grows and moves: what is docked to it follows; a user position wins until cleared.
        corner.Position = new Vector2(5, 5);
        dialog.DockInside(stage, FNode.InnerDock.BottomLeft, new Vector2(1000, 700), 0, 0);
        Assert.Equal(new Vector2(5, 5), corner.Position);
        corner.ClearUserPosition();
        Assert.Equal(new Rect(-490, 290, 100, 50), corner.Extents);
        Assert.Equal(new Rect(-267, -420, 200, 40), below.Extents);
        Assert.Equal(new Rect(-717, 265, 50, 60), left.Extents);

        // The screen rectangle takes scale into account, the layout does not.
        dialog.Scale = 0.5f;
        Assert.Equal(new Rect(-412, 120, 50, 25), corner.ScreenRect);
        Assert.Equal(new Rect(-490, 290, 100, 50), corner.Extents);
    }

    [Fact]
    public void ATouchGoesToTheFirstTouchableInPriorityOrderThatTakesIt()
    {
        FStage stage = mStage;
        List<string> got = new List<string>();
        FUICollider back = new FUICollider("Back");
        FUICollider front = new FUICollider("Front");
        FUICollider elsewhere = new FUICollider("Elsewhere");
        foreach (FUICollider collider in new[] { back, front, elsewhere })
        {
            collider.SetParent(stage);
            collider.AddSignalPress((c, t) => got.Add(c.Name + " press"));
            collider.AddSignalRelease((c, t) => got.Add(c.Name + " release"));
        }
        back.DockInside(stage, FNode.InnerDock.Center, 1334, 750);
        front.DockInside(stage, FNode.InnerDock.Center, 200, 200);
        elsewhere.DockInside(back, FNode.InnerDock.TopLeft, 100, 100);
        mPriority.AddRange(new FSingleTouchableInterface[] { elsewhere, front, back });

        Tap(0, 0, 0, 0);
        Assert.Equal(new[] { "Front press", "Front release" }, got);

        // A disabled collider lets the touch pass on to the next one; a hidden one still takes it.
        got.Clear();
        front.Visible = false;
        Tap(0, 0, 0, 0);
        front.Visible = true;
        front.Enabled = false;
        Tap(0, 0, 0, 0);
        Assert.Equal(new[] { "Front press", "Front release", "Back press", "Back release" }, got);

        // Ended outside the collider that took it, the touch is not a release there.
        got.Clear();
        Tap(-657, 365, -267, 0);
        Assert.Equal(new[] { "Elsewhere press" }, got);
    }

    [Fact]
    public void AButtonCallsItsHandlersOnTapReleaseAndCancel()
    {
        FStage stage = mStage;
        List<string> got = new List<string>();
        FUIButton button = new FUIButton("Ok");
        button.SetParent(stage);
        button.SetBackground("UIBox001.png");
        button.SetText("OK", "DefaultStyle", 48);
        button.DockInside(stage, FNode.InnerDock.Center, 200, 100);
        button.AddHandleTap((b, t) => got.Add("tap"));
        button.AddHandleRelease((b, t) => got.Add("release " + b.Name));
        button.AddHandleCancel((b, t) => got.Add("cancel"));
        mPriority.Add(button.Collider);

        Tap(33, 25, 33, 25);
        Assert.Equal(new[] { "tap", "release Ok" }, got);

        got.Clear();
        Tap(33, 25, 333, 325);
        Assert.Equal(new[] { "tap", "cancel" }, got);

        // Disabled, it swallows the touch and calls nothing.
        got.Clear();
        button.Disable(true);
        Tap(33, 25, 33, 25);
        Assert.Empty(got);
    }
}
