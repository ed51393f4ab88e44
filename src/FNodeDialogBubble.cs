/*
 * Builds a speech bubble from a sliced background sprite fitted around localized, wrapped text. A
 * collider covering the background runs the supplied tap action on release. SetTabLocation can add
 * a pointer tab outside the bubble, and FlipBubble mirrors only the background.
 */
using System;
using UnityEngine;

public class FNodeDialogBubble : FNode
{
    public readonly static Vector2 cBGSize = new Vector2(570f, 160f);
    public readonly static Vector2 cTabSize = new Vector2(220f, 120f);
    public readonly static Vector2 cTextMaxSize = new Vector2(640f, 128f);
    public const float cTextPtSize = 48.0f;

    public const string cBGSprite = "TextBubble01.png";
    public const string cTabSprite = "TextBubbleTab01.png";
    public const string cTextFont = "DefaultStyle";

    protected FSlicedSprite mBackground;
    protected FUICollider mCollider;
    protected FSprite mTab;
    protected FLabel mText;

    protected Fix64 mDuration = Fix64.Zero;

    public FNodeDialogBubble(string name, string locString, Action tapAction) : base(name)
    {
        // 1) add the background
        // sprite manager scales to 720p
        mBackground = new FSlicedSprite(cBGSprite);
        mBackground.SetParent(this);
        mBackground.DockInside(this, InnerDock.Center, cBGSize);

        // 2) add the text
        mText = new FLabel("BubbleText", cTextFont, FLoc.GetString(locString), cTextPtSize);
	    mText.ClipAndWrap(true);
        mText.SetParent(this);
        mText.Color = FUI.Colors.Black;

        // The label is first docked at the maximum size so it wraps there, then re-docked at its
        // measured text size so the background can be fitted to the actual text.
        mText.DockInside(this, InnerDock.Center, cTextMaxSize);

        var textSize = new Vector2(0,0);
        // Empty text keeps a zero size, which leaves only the padding added below.
        if (!String.IsNullOrEmpty(mText.Text))
        {
            textSize.x = mText.TextWidth;
            textSize.y = mText.TextHeight;
        }
        mText.DockInside(this, InnerDock.Center, textSize);
        // The background grows around the text by margins of 50 and 25. The collider is sized from
        // the background next, so this step must come first.
        mBackground.ExpandToFill(mText, 50.0f, 25.0f);

        // 3) add the collider for dismissing the bubble
        mCollider = new FUICollider("DialogBubbleCollider");
        mCollider.SetParent(this);
        mCollider.ExpandToFill(mBackground, 0.0f, 0.0f);
	    mCollider.AddSignalRelease(HandleColliderRelease);
    
        // Dismissed starts false and is not changed anywhere in this class.
        Dismissed = false;
	    HandleTap = tapAction;
    }

    public bool Dismissed
    {
        get;set;
    }

    protected event Action HandleTap;

    public Vector2 GetBubbleSize()
    {
        if (mBackground != null)
        {
            return new Vector2(mBackground.Extents.width, mBackground.Extents.height);
        }
        return Vector2.zero;
    }

    public void FlipBubble(bool flipx, bool flipy)
    {
        if (flipx || flipy)
        {
            mBackground.FlipSprite(flipx, flipy);
        }
    }

    /// <summary>
    /// Each call creates and parents a new tab sprite, docked outside the bubble at the given
    /// offsets.
    /// </summary>
    public void SetTabLocation(OuterDock type, float xOffset, float yOffset, bool flipx, bool flipy)
    {
        // sprite manager scales to 720p
        mTab = new FSprite(cTabSprite);
        mTab.SetParent(this);
        mTab.DockOutside(this, type, cTabSize, xOffset, yOffset);

        if (flipx || flipy)
        {
            mTab.FlipSprite(flipx, flipy);
        }
    }

    public void HandleColliderRelease(FUICollider collider, FTouch touch)
    {
        if (HandleTap != null)
        {
            HandleTap();
        }
    }
}
