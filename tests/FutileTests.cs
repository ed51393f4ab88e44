using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The UI framework (src/Futile): the docking layout, the order in which a touch is offered, and a
// button's handlers, driven through the engine stand-in's frames and input.
[Collection("Futile")]
public class FutileTests
{
    private List<FSingleTouchableInterface> mPriority = new List<FSingleTouchableInterface>();

    private FStage NewStage()
    {
        if (Futile.Instance == null)
        {
            new GameObject("Futile").AddComponent<Futile>();
        }
        EngineHost.SetScreenSize(1334, 750);
        Futile.Instance.Init(new FutileParams(true, true, false, false, ScreenOrientation.LandscapeRight));
        FStage stage = new FStage("Test");
        Futile.AddStage(stage);
        Futile.TouchManager.OnGetPriorityList = list => list.AddRange(mPriority);
        return stage;
    }

    // A tap at the screen pixel (origin bottom left): down in one frame, up (at the end point) in the next.
    private static void Tap(float x, float y, float endX, float endY)
    {
        EngineHost.TouchBegin(1, x, y);
        EngineHost.RunFrame(1.0f / 60);
        EngineHost.TouchMove(1, endX, endY);
        EngineHost.RunFrame(1.0f / 60);
        EngineHost.TouchEnd(1, endX, endY);
        EngineHost.RunFrame(1.0f / 60);
    }

    [Fact]
    public void DockedNodesGetTheirRectanglesAndFollowTheirTarget()
    {
        FStage stage = NewStage();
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
        FStage stage = NewStage();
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
        back.ExpandToFill(stage);
        front.DockInside(stage, FNode.InnerDock.Center, 200, 200);
        elsewhere.DockInside(stage, FNode.InnerDock.TopLeft, 100, 100);
        mPriority.AddRange(new FSingleTouchableInterface[] { elsewhere, front, back });

        Tap(667, 375, 667, 375);
        Assert.Equal(new[] { "Front press", "Front release" }, got);

        // A hidden or disabled collider lets the touch pass on to the next one.
        got.Clear();
        front.Visible = false;
        Tap(667, 375, 667, 375);
        front.Visible = true;
        front.Enabled = false;
        Tap(667, 375, 667, 375);
        Assert.Equal(new[] { "Back press", "Back release", "Back press", "Back release" }, got);

        // Ended outside the collider that took it, the touch is not a release there.
        got.Clear();
        Tap(10, 740, 400, 375);
        Assert.Equal(new[] { "Elsewhere press" }, got);
    }

    [Fact]
    public void AButtonCallsItsHandlersOnTapReleaseAndCancel()
    {
        FStage stage = NewStage();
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

        Tap(700, 400, 700, 400);
        Assert.Equal(new[] { "tap", "release Ok" }, got);

        got.Clear();
        Tap(700, 400, 1000, 700);
        Assert.Equal(new[] { "tap", "cancel" }, got);

        // Disabled, it swallows the touch and calls nothing.
        got.Clear();
        button.Disable(true);
        Tap(700, 400, 700, 400);
        Assert.Empty(got);
    }
}
