/*
 * A debug overlay page that shows a bottom-right readout of average frame rate and memory use, and
 * hosts a console panel that can be attached or detached. HandleUpdate calls UpdateFPS every
 * frame, which averages per-frame rates over half-second windows. ShowFPS and ToggleConsole add
 * the readout and the console to the page or remove them.
 */
using HOG;
using System;
using UnityEngine;

public class FPageDebug : FUIPage
{
    protected static readonly Vector2 cFpsDisplaySize = new Vector2(200.0f, 64.0f);
    protected static readonly Vector2 cFpsDisplayOffset = new Vector2(0.0f, 32.0f);

    protected const float cUpdateInterval = 0.5f;
    /// <summary>
    /// These hold the sum of per-frame rates, the frame count and the time left in the current
    /// window; all three reset when the window closes.
    /// </summary>
    protected float mAccum = 0;
    protected int mFrames = 0;
    protected float mTimeLeft;
    protected float mLastTime;

    protected FNode mFPSDisplay;
    protected FLabel mFPSText;
    protected FSlicedSprite mFPSBackground;

    protected FPanelConsole mConsole;

    public FPageDebug(string name) : base(name)
    {
        mFPSDisplay = new FNode();
        mFPSDisplay.SetParent(this);

        mFPSBackground = new FSlicedSprite("BlackSquare.png");
        mFPSBackground.SetParent(mFPSDisplay);

        mFPSText = new FLabel("FixedWidthStroke", "FPS <>", 32.0f, true);
        mFPSText.SetParent(mFPSDisplay);

        mConsole = new FPanelConsole();
        mConsole.SetParent(this);
        mConsole.DockInside(this, InnerDock.TopCenter, mConsole.Size);
    }

    public FPanelConsole Console
    {
        get
        {
            return mConsole;
        }
    }

    public override void LayoutPage()
    {
        base.LayoutPage();

        mFPSDisplay.DockInside(this, InnerDock.BottomRight, cFpsDisplaySize, cFpsDisplayOffset);

        mFPSBackground.Color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        mFPSBackground.DockInside(mFPSDisplay, InnerDock.Center, cFpsDisplaySize);

        mFPSText.Justify(FNode.Sides.Right, FNode.Sides.Bottom);
        mFPSText.DockInside(mFPSDisplay, InnerDock.Center, cFpsDisplaySize);

        FFPSGraph.PageDebugInit(this);

        // The console is attached just long enough for MarkDirtyRecursive to reach it, then
        // detached, so after layout it stays off the page until ToggleConsole attaches it.
        mConsole.SetParent(this);
        MarkDirtyRecursive();
        mConsole.Unparent();
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();

        // Resetting the window and the last time here keeps the first delta from including time
        // spent off stage.
        mTimeLeft = cUpdateInterval;
        mLastTime = Time.realtimeSinceStartup;
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        UpdateFPS();
    }

    protected void UpdateFPS()
    {
        float currTime = Time.realtimeSinceStartup;
        float deltaTime = currTime - mLastTime;
        mLastTime = Time.realtimeSinceStartup;

        mTimeLeft -= deltaTime;
        // Each frame adds its own rate, 1 / delta, and the average is taken over frames rather
        // than elapsed time. Frames of 0.016 seconds add 62.5 each, so after 32 frames the
        // half-second window closes and shows 62.50.
        mAccum += 1.0f / deltaTime;
        ++mFrames;

        if (mTimeLeft <= 0.0)
        {
            float fps = mAccum / mFrames;

            // The reading is divided by 1024 × 1024 for the MB figure; a result of zero or less
            // leaves only the rate in the text.
            float memUsageMB = FMemDebug.GetMemUsage() / (1024.0f * 1024.0f);
            string textString = string.Empty;
            textString += memUsageMB > 0.0f
                        ? string.Format("\n{0:F2} ({1:F1}MB)", fps, memUsageMB)
                        : string.Format("\n{0:F2}", fps);

            // The text changes only while the label is on stage, but the colour updates every
            // window: red below 10, yellow below 30, green otherwise.
            if (mFPSText.OnStage)
            {
                mFPSText.Text = textString;
            }

            if (fps < 10)
            {
                mFPSText.Color = Color.red;
            }
            else if (fps < 30)
            {
                mFPSText.Color = Color.yellow;
            }
            else
            {
                mFPSText.Color = Color.green;
            }

            mTimeLeft = cUpdateInterval;
            mAccum = 0.0f;
            mFrames = 0;
        }
    }

    public void ToggleConsole()
    {
        if (mConsole.HasParent)
        {
            mConsole.Unparent();
        }
        else
        {
            mConsole.SetParent(this);
        }
    }

    public void ShowFPS(bool v)
    {
        if (v)
        {
            mFPSDisplay.SetParent(this);
            mFPSDisplay.DockInside(this, InnerDock.BottomRight, cFpsDisplaySize, cFpsDisplayOffset);
            mFPSDisplay.MarkDirtyRecursive();
        }
        else
        {
            mFPSDisplay.Unparent();
        }
    }

    protected void HandleBugButton(FUIButton button, FTouch touch)
    {
        FPluginRelay.ReportBug();
    }

    public override bool HandleInput(float deltaTime)
    {
        return false;
    }
}
