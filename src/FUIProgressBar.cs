/*
 * Draws a three-layer bar: a background sliced sprite that always fills the node, with a midground
 * and a foreground sprite on top whose width follows Percentage. SetPercentage clamps the stored
 * value, picks both layer colors from threshold tables (falling back to the default colors), and
 * marks the node tree dirty. SelfResizeExtents then reads mPercentage to size the two layers, or
 * detaches them while the value is zero. The threshold lists hold (percentage, color) points kept
 * in ascending order, and a color lookup returns the first point at or above the queried value.
 */
using UnityEngine;
using System.Collections.Generic;

public class FUIProgressBar : FNode
{
    public const float cForegroundAnimationLengthDown = 0.2f;
    public const float cForegroundAnimationLengthUp = 0.4f;
    public const float cMidgroundAnimationDelay = 0.1f;
    public const float cMidgroundAnimationLength = 0.1f;

    /// <summary>
    /// The background is parented and filled once in the constructor; midground and foreground are
    /// attached or detached by SelfResizeExtents depending on mPercentage.
    /// </summary>
    protected FSlicedSprite mBackground;
    protected FSlicedSprite mMidground;
    protected FSlicedSprite mForeground;
    protected float mPercentage;
    protected float mInternalMargin;

    /// <summary>
    /// Threshold tables scanned front to back, so they must stay sorted ascending for the lookups
    /// to pick the nearest threshold; only the foreground table has an insert method that keeps
    /// that order.
    /// </summary>
    protected List<FUIProgressBarPoint> mMidgroundPoints = new List<FUIProgressBarPoint>();
    protected List<FUIProgressBarPoint> mForegroundPoints = new List<FUIProgressBarPoint>();

    protected Color mDefaultMidgroundColor = Color.white;
    protected Color mDefaultForegroundColor = Color.white;

    public FUIProgressBar(string name, string background, string midground, string foreground) : base(name)
    {
        FAssert.That(FCoreUtil.Valid(background), "FUIProgressBar constructed with invalid background art!");
        FAssert.That(FCoreUtil.Valid(midground), "FUIProgressBar constructed with invalid midground art!");
        FAssert.That(FCoreUtil.Valid(foreground), "FUIProgressBar constructed with invalid foreground art!");

        mBackground = new FSlicedSprite(background);
        mBackground.SetParent(this);
        mBackground.ExpandToFill(this);

        // Midground and foreground start detached so an empty bar shows only the background until
        // a positive percentage triggers a resize.
        mMidground = new FSlicedSprite(midground);
        mMidground.Unparent();
        // The default colors are read once here, so changing DefaultMidgroundColor or
        // DefaultForegroundColor later affects the sprites only on the next SetPercentage that
        // matches no threshold point.
        mMidground.Color = DefaultMidgroundColor;

        mForeground = new FSlicedSprite(foreground);
        mForeground.Unparent();
        mForeground.Color = DefaultForegroundColor;
    }

    public float Percentage
    {
        get
        {
            return mPercentage;
        }

        set
        {
            SetPercentage(value);
        }
    }

    public Color DefaultMidgroundColor
    {
        get
        {
            return mDefaultMidgroundColor;
        }

        set
        {
            mDefaultMidgroundColor = value;
        }
    }

    public Color DefaultForegroundColor
    {
        get
        {
            return mDefaultForegroundColor;
        }

        set
        {
            mDefaultForegroundColor = value;
        }
    }

    public override void SelfResizeExtents()
    {
        base.SelfResizeExtents();

        // A zero (or clamped-to-zero) percentage hides the fill layers entirely instead of docking
        // them with zero or negative width.
        if (mPercentage <= 0)
        {
            if (mMidground.HasParent)
            {
                mMidground.Unparent();
            }

            if (mForeground.HasParent)
            {
                mForeground.Unparent();
            }
        }
        else
        {
            // Parenting is checked first so repeated resizes don't reparent sprites that are
            // already attached.
            if (mMidground.Parent != this)
            {
                mMidground.SetParent(this);
            }

            if (mForeground.Parent != this)
            {
                mForeground.SetParent(this);
            }

            Rect extents = Extents;
            float width = extents.width;
            float height = extents.height;
            // The fill width is the percentage of the bar width minus four margins, and the height
            // loses one margin per side; e.g. width 200, height 30, margin 2 and 0.5 give a 92 by
            // 26 layer docked left and inset by the margin.
            mMidground.DockInside(this, InnerDock.Left, width * mPercentage - (mInternalMargin * 4.0f), height - (mInternalMargin * 2.0f), mInternalMargin);
            mForeground.DockInside(this, InnerDock.Left, width * mPercentage - (mInternalMargin * 4.0f), height - (mInternalMargin * 2.0f), mInternalMargin);
        }
    }

    public void SetInternalMargin(float v)
    {
        mInternalMargin = v;
    }

    public Color GetMidgroundColor(float percentage)
    {
        // Returns the color of the first point whose threshold is at or above the value; with
        // points (0.25, red) and (0.5, yellow), 0.3 gives yellow and 0.6 finds nothing and falls
        // back to the default.
        for (int i = 0; i < mMidgroundPoints.Count; ++i)
        {
            if (percentage <= mMidgroundPoints[i].Percentage)
            {
                return mMidgroundPoints[i].Color;
            }
        }

        return DefaultMidgroundColor;
    }

    public void AddForegroundPoint(float percentage, Color color)
    {
        // Inserts before the first point with a strictly larger threshold, keeping the list
        // ascending; a point equal to an existing threshold goes after it, so the earlier one wins
        // in GetForegroundColor.
        for (int i = 0; i < mForegroundPoints.Count; ++i)
        {
            if (mForegroundPoints[i].Percentage > percentage)
            {
                mForegroundPoints.Insert(i, new FUIProgressBarPoint(percentage, color));
                return;
            }
        }

        mForegroundPoints.Add(new FUIProgressBarPoint(percentage, color));
    }

    public Color GetForegroundColor(float percentage)
    {
        for (int i = 0; i < mForegroundPoints.Count; ++i)
        {
            if (percentage <= mForegroundPoints[i].Percentage)
            {
                return mForegroundPoints[i].Color;
            }
        }

        return DefaultForegroundColor;
    }

    public void SetBackgroundColor(Color color)
    {
        mBackground.Color = color;
    }

    public void SetForegroundColor(Color color)
    {
        // Recolors every stored threshold as well as the sprite, so later SetPercentage calls keep
        // this single color while the thresholds themselves are kept.
        if (mForeground.Color != color)
        {
            for (int i = 0; i < mForegroundPoints.Count; ++i)
            {
                mForegroundPoints[i].Color = color;
            }
            mForeground.Color = color;
        }
    }

    public void FlashForeground(Color color, float duration)
    {
        // The second tween returns to the foreground color captured when this is called, each half
        // taking half the duration; the tweens target the property by the name "Color".
        FEntityActionSequence seq = new FEntityActionSequence(
            new FEntityActionTweenPropertyToColor(duration / 2.0f, "Color", color),
            new FEntityActionTweenPropertyToColor(duration / 2.0f, "Color", mForeground.Color));
        mForeground.AddAction(seq);
    }

    public void SetPercentage(float v, bool force = false, bool skipTween = false)
    {
        // Changes smaller than FMath.Epsilon are ignored unless force is set, which avoids
        // re-coloring and dirtying the tree for no visible change.
        if (force || (Mathf.Abs(mPercentage - v) >= FMath.Epsilon))
        {
            // Only the stored value is clamped to 0..1; the color lookups below receive v as
            // passed.
            mPercentage = Mathf.Clamp01(v);
            Color toMidground = GetMidgroundColor(v);
            Color toForeground = GetForegroundColor(v);
            mForeground.Color = toForeground;
            mMidground.Color = toMidground;
            // The new width is applied when the node is next resized, since SelfResizeExtents
            // computes the layer sizes from mPercentage.
            MarkDirtyRecursive();
        }
    }
}
