/*
 * Draws a horizontal health bar from sprites: a frame made of a left cap, a right cap and a stack
 * of repeated middle tiles, and over it a fill whose width follows a 0 to 1 percentage.
 * SetPercentage stores the clamped value and marks the node dirty. SelfResizeExtents then lays
 * everything out from the current extents, attaching the fill pieces only while the percentage is
 * above zero. FlashForeground runs a separate colour tween on the whole node.
 */
using UnityEngine;

public class FHealthBar : FNode 
{
    public const float cForegroundAnimationLengthDown   = 0.2f;
    public const float cForegroundAnimationLengthUp     = 0.4f;
    
    public const float cMidgroundAnimationDelay         =  0.1f;
    public const float cMidgroundAnimationLength        =  0.1f;
    
    //--------------------------------------------------------------------------
    protected FNodeStack mBackground;
    
    protected FSprite mLeftFrameCap;
    protected FSprite mRightFrameCap;
    
    protected FSprite mLeftFillCap;
    protected FSprite mRightFillCap;
    
    protected FSlicedSprite mForeground;
    
    //--------------------------------------------------------------------------
    protected float mPercentage;
    
    //--------------------------------------------------------------------------
    public FHealthBar(string name) : base(name)
    {
        mBackground = new FNodeStack(base.Name + ".BGStack", FNodeStack.Modes.RightCenter, 0);
        mBackground.SetParent(this);
        mBackground.ExpandToFill(this);
        
        // background
        mLeftFrameCap = new FSprite(base.Name + ".LeftFrameCap", "HealthFrame_Left.png");
        mLeftFrameCap.SetParent(this);

        mRightFrameCap = new FSprite(base.Name + ".RightFrameCap", "HealthFrame_Middle03.png");
        mRightFrameCap.SetParent(this);

        // foreground
        mForeground = new FSlicedSprite("Healthbar_Middle.png", -1f);
        // The fill starts detached; SelfResizeExtents parents it once the percentage is above
        // zero.
        mForeground.Unparent();
        
        mLeftFillCap = new FSprite(base.Name + ".LeftFillCap", "Healthbar_Left.png");
        mLeftFillCap.SetParent(this);

        mRightFillCap = new FSprite(base.Name + ".RightFillCap", "Healthbar_Right.png");
        mRightFillCap.SetParent(this);
    }
    
    // properties ---------------------------------------------------------------
    public float Percentage
    {
        get { return mPercentage; }
        set 
        { 
            SetPercentage(value, false, false);
        }
    }
    
    //--------------------------------------------------------------------------
    public override void SelfResizeExtents()
    {
        base.SelfResizeExtents();
        
        // At zero the fill and both fill caps are detached, so an empty bar shows only the frame.
        if (mPercentage <= 0)
        {
            if (mForeground.HasParent) mForeground.Unparent();
            if (mLeftFillCap.HasParent) mLeftFillCap.Unparent();
            if (mRightFillCap.HasParent) mRightFillCap.Unparent();
        }
        else
        {
            if (mForeground.Parent != this) mForeground.SetParent(this);
            if (mLeftFillCap.Parent != this) mLeftFillCap.SetParent(this);
            if (mRightFillCap.Parent != this) mRightFillCap.SetParent(this);

            Rect extents = base.Extents;
            float width = extents.width;
            float height = extents.height;

            // One tile per bar height of width, minus one; e.g. width 200 and height 20 give 9
            // tiles. Tiles are only added here, so the stack keeps its count when the bar narrows.
            int numFrames = (int) ((width/height)) - 1;

            while (mBackground.GetChildCount() < numFrames)
            {
                Vector2 offset = Vector2.zero;
                if (mBackground.GetChildCount() == 0) offset.x = 36f; // to give the cap some space
                // Each new tile is a square, height by height.
                mBackground.StackChild(new FSprite(string.Format("HealthFrame_Middle0{0}.png", FRandom.Generic.RangeInt(1, 2))), new Vector2(height, height), offset);
            }

            mLeftFrameCap.DockInside(this, InnerDock.Left, height, height);
            mRightFrameCap.DockInside(this, InnerDock.Right, height, height);
            
            // Fill width is the inner span times the percentage; e.g. width 200 at 0.5 gives (200
            // - 32) * 0.5 = 84.
            mForeground.DockInside(this, InnerDock.Left, (width - 32) * mPercentage, height, 16f);
            
            mLeftFillCap.DockInside(this, InnerDock.Left, height, height);
            // On a full bar the right fill cap sits at the bar's right edge with the end sprite.
            // Otherwise a cap a quarter of the height wide is docked just outside the fill's right
            // side, so it follows the fill as it shrinks.
            if (Percentage >= 1)
            {
                mRightFillCap.SetSprite("Healthbar_Right.png");
                mRightFillCap.DockInside(this, InnerDock.Right, height, height);
            }
            else 
            {
                mRightFillCap.SetSprite("Healthbar_Cap.png");
                mRightFillCap.DockOutside(mForeground, OuterDock.Right, height / 4, height);
            }
        
        }
    }
    
    //--------------------------------------------------------------------------
    public void SetBackgroundColor(Color color)
    {
        mBackground.Color = color;
    }
    
    
    //--------------------------------------------------------------------------
    public void FlashForeground(float duration)
    {
        Color flash = new Color(1f, 1f, 1f, 0.8f);
        
        AdditiveTintColor = new Color(0f, 0f, 0f, 0f);
        
        // Kills earlier tweens on this node so repeated flashes restart from the cleared tint
        // rather than stacking.
        Go.killAllAbstractTweensWithTarget(this);
        // Two ping-pong iterations of half the duration each: the tint rises to translucent white
        // and falls back, spanning the full duration.
        GoTween mTween = new GoTween(this, duration / 2f, 
            new GoTweenConfig()
            .colorProp("AdditiveTintColor", flash, false)
            .setIterations(2, GoLoopType.PingPong)
        );
        Go.addTween(mTween);
    }
    
    //--------------------------------------------------------------------------
    public void SetPercentage(float v, bool force = false, bool skipTween = false)
    {
        // Compares against the unclamped value, so setting 1.5 on a full bar still passes the
        // check and stores 1 again; force skips the check.
        if (!force && (Mathf.Abs(mPercentage - v) < FMath.Epsilon)) return;
        mPercentage = Mathf.Clamp01(v);
        MarkDirtyRecursive();
    }
}
