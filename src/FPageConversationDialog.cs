/*
 * A conversation page that shows an avatar, a title and body text, slides in from one side or the
 * top, and leaves when continued. SetupData must run before LayoutPage or staging, since both use
 * the nodes it creates under mContainer; it also stores the continue callback. Being added to
 * stage runs TransitionIn. Continuing goes through HandleContinue, whether it comes from the
 * button, a release on the dialog or the timer of a non-modal dialog; it runs TransitionOut, then
 * the callback, then removes the page from the HUD.
 */
using UnityEngine;

public class FPageConversationDialog : FUIPage
{
    public enum AndroidBackButtonType
    {
        None,
        Button0,
        Button1
    }

    public enum ConversationPlacements
    {
        None,
        Left,
        Center,
        Right
    }

    protected ConversationPlacements mPlacement;
    protected FUICollider mScreenCollider;
    protected FNode mDialog;
    protected FNode mContainer;
    protected FSlicedSprite mBackground;
    protected FSprite mAvatar;
    protected FSprite mAvatarFrame;
    protected FLabel mTitleLabel;
    protected FLabel mBodyLabel;
    protected FUICollider mContinueCollider;
    protected FUIButton mButtonContinue;
    /// <summary>
    /// Seconds a non-modal dialog stays up before continuing by itself; mDurationTimer counts up
    /// toward it in HandleUpdate.
    /// </summary>
    protected float mDuration;
    protected float mDurationTimer;
    /// <summary>
    /// True from the start of TransitionIn until its tween finishes; HandleContinue and Flash
    /// ignore input while it is set.
    /// </summary>
    protected bool mTransitioningIn;
    /// <summary>
    /// Set by the first accepted continue and never cleared here, so later taps, releases or timer
    /// expiry do nothing.
    /// </summary>
    protected bool mPressed;

    /// <summary>
    /// Callback from SetupData, run after the out animation and before the page is removed; when it
    /// is null the page is just removed.
    /// </summary>
    protected event System.Action mTransitionOutAction;

    public AndroidBackButtonType AndroidBackButton { get; set; }

    public FPageConversationDialog(string name)
        : base(name)
    {
        Modal = true;
        AndroidBackButton = AndroidBackButtonType.Button0;
        TransitionStyle = TransitionStyles.Top;

        mTransitioningIn = false;
        mTransitionOutAction = null;
        mPressed = false;
        mDurationTimer = 0.0f;
    }

    /// <summary>
    /// Modal dialogs get a full-screen collider that flashes the dialog on press, a conversation
    /// background and a continue button. Non-modal ones get a text bubble background and black body
    /// text, and continue through the timer or a release on the dialog.
    /// </summary>
    public void SetupData(bool modal, float duration, string avatarSprite, string titleText, Color titleColor, string bodyText, ConversationPlacements placement, System.Action continueAction)
    {
        Modal = modal;
        mDuration = duration;
        mPlacement = placement;

        if (Modal)
        {
            mScreenCollider = new FUICollider(Name + ".ScreenCollider");
            mScreenCollider.AddSignalPress(HandleScreenCollider);
            mScreenCollider.SetParent(this);
        }

        mDialog = new FNode(Name + ".Dialog");
        mDialog.SetParent(this);

        mContainer = new FNode(Name + ".Container");
        mContainer.SetParent(mDialog);

        if (Modal)
        {
            mBackground = new FSlicedSprite(Name + ".Background", "ConversationBackground.png");
            mBackground.SetParent(mContainer);
        }
        else
        {
            mBackground = new FSlicedSprite(Name + ".Background", "TextBubble01.png");
            mBackground.SetParent(mContainer);
        }

        mContinueCollider = new FUICollider(Name + ".ContinueCollider");
        mContinueCollider.SetParent(mContainer);
        mContinueCollider.AddSignalRelease(HandleContinueColliderRelease, 40.0f);

        if (Modal)
        {
            mTitleLabel = new FLabel(Name + ".Title", "DefaultStyle", titleText, 48.0f);
        }
        else
        {
            mTitleLabel = new FLabel(Name + ".Title", "DefaultStyle", titleText, 48.0f);
        }
        mTitleLabel.SetParent(mContainer);
        mTitleLabel.ClipAndWrap();
        mTitleLabel.Color = titleColor;

        mBodyLabel = new FLabel(Name + ".Body", "DefaultStyle", bodyText, 48.0f);
        mBodyLabel.SetParent(mContainer);
        if (!Modal)
        {
            mBodyLabel.Color = Color.black;
        }
        mBodyLabel.ClipAndWrap();

        mAvatar = new FSprite(Name + ".Avatar", avatarSprite);
        mAvatar.SetParent(mContainer);

        mAvatarFrame = new FSprite(Name + ".AvatarFrame", "ConversationAvatarFrame.png");
        mAvatarFrame.SetParent(mContainer);

        if (Modal)
        {
            mButtonContinue = new FUIButton(Name + ".ContinueButton");
            mButtonContinue.SetParent(mContainer);
            mButtonContinue.SetBackground("ConversationNextButton.png");
            mButtonContinue.AddHandleRelease(HandleContinueButtonRelease);
        }

        mTransitionOutAction = continueAction;
    }

    public override void LayoutPage()
    {
        base.LayoutPage();

        // Fixed layout sizes: the 800x265 container holds a 265-square avatar frame at one end and
        // a 436-wide column for the title and body beside it.
        Vector2 dialogSize = new Vector2(800.0f, 265.0f);
        Vector2 avatarFrameSize = new Vector2(265.0f, 265.0f);
        Vector2 avatarSize = new Vector2(256.0f, 220.0f);
        Vector2 containerSize = dialogSize;
        Vector2 titleSize = new Vector2(436.0f, 48.0f);
        Vector2 buttonSize = new Vector2(64.0f, 64.0f);
        Vector2 bodySize = new Vector2(titleSize.x, 164.0f);

        // mDialog spans the whole screen; GetTransitionPosition reads its size to place the
        // container just past a screen edge.
        mDialog.DockInside(this, InnerDock.Center, Futile.Screen.Size);
        if (mScreenCollider != null)
        {
            mScreenCollider.DockInside(this, InnerDock.Center, Futile.Screen.Size);
        }
        mContinueCollider.DockInside(mContainer, InnerDock.Center, containerSize);

        if (mPlacement == ConversationPlacements.Left || mPlacement == ConversationPlacements.Center)
        {
            if (mPlacement == ConversationPlacements.Left)
            {
                mContainer.DockInside(mDialog, InnerDock.TopLeft, dialogSize, 32.0f, -192.0f);
            }
            else
            {
                mContainer.DockInside(mDialog, InnerDock.TopCenter, dialogSize, 48.0f, 0.0f);
            }

            mBackground.DockInside(mContainer, InnerDock.CenterRight, containerSize);
            mBackground.ScaleX = 1.0f;
            mAvatar.DockInside(mContainer, InnerDock.CenterLeft, avatarSize, 15.0f, 16.0f);
            mAvatarFrame.DockInside(mContainer, InnerDock.CenterLeft, avatarFrameSize, 9.0f, 0.0f);
            // The title starts 285 in from the left edge (frame width 265 plus 20), so the text
            // column clears the avatar frame.
            mTitleLabel.DockInside(mContainer, InnerDock.TopLeft, titleSize, avatarFrameSize.x + 20.0f, -28.0f);
            mBodyLabel.DockOutside(mTitleLabel, OuterDock.BottomLeft, bodySize);

            if (mButtonContinue != null)
            {
                mButtonContinue.DockInside(mContainer, InnerDock.CenterRight, buttonSize);
            }
        }
        else if (mPlacement == ConversationPlacements.Right)
        {
            mContainer.DockInside(mDialog, InnerDock.TopRight, dialogSize, -32.0f, -192.0f);
            mBackground.DockInside(mContainer, InnerDock.CenterLeft, containerSize);
            // Right placement mirrors Left: a negative X scale flips the background, and the
            // avatar, frame, title and button dock to the opposite sides with negated X offsets.
            mBackground.ScaleX = -1.0f;
            mAvatar.DockInside(mContainer, InnerDock.CenterRight, avatarSize, -15.0f, 16.0f);
            mAvatarFrame.DockInside(mContainer, InnerDock.CenterRight, avatarFrameSize, -9.0f, 0.0f);
            mTitleLabel.DockInside(mContainer, InnerDock.TopRight, titleSize, -avatarFrameSize.x - 20.0f, -28.0f);
            mBodyLabel.DockOutside(mTitleLabel, OuterDock.BottomLeft, bodySize);
            if (mButtonContinue != null)
            {
                mButtonContinue.DockInside(mContainer, InnerDock.CenterLeft, buttonSize);
            }
        }

        if (mButtonContinue != null)
        {
            // Each cycle waits one second, then scales the button to 1.25 and back, then to 1.2
            // and back, spending 0.4 seconds on the four tweens.
            FEntityActionRepeat moveRepeat = new FEntityActionRepeat(-1, 
                new FEntityActionSequence(
                new FEntityActionDelay(1.0f),
                new FEntityActionTweenPropertyToFloat(0.12f, "Scale", 1.25f, GoEaseType.ExpoOut),
                new FEntityActionTweenPropertyToFloat(0.08f, "Scale", 1.0f, GoEaseType.ExpoOut),
                new FEntityActionTweenPropertyToFloat(0.12f, "Scale", 1.2f, GoEaseType.ExpoOut),
                new FEntityActionTweenPropertyToFloat(0.08f, "Scale", 1.0f, GoEaseType.ExpoOut)));
            mButtonContinue.AddAction(moveRepeat);
        }

        MarkDirtyRecursive();
    }

    /// <summary>
    /// Returns the off-screen point the container slides in from and out to. For Left, x = -(dialog
    /// width / 2) - container width - 1, so a 1920-wide screen gives -960 - 800 - 1 = -1761. Right
    /// is the mirror image, and Center rises by half the dialog height plus the container height
    /// plus 1. None returns the current position, so only alpha animates.
    /// </summary>
    protected Vector2 GetTransitionPosition()
    {
        switch (mPlacement)
        {
            case ConversationPlacements.Left:
                return new Vector2(-mDialog.Extents.size.x / 2.0f - mContainer.Extents.size.x - 1.0f, mContainer.Position.y);
            case ConversationPlacements.Right:
                return new Vector2(mDialog.Extents.size.x / 2.0f + mContainer.Extents.size.x + 1.0f, mContainer.Position.y);
            case ConversationPlacements.Center:
                return new Vector2(mContainer.Position.x, mDialog.Extents.size.y / 2.0f + mContainer.Extents.size.y + 1.0f);
            default:
                return mContainer.Position;
        }
    }

    public override void TransitionIn()
    {
        // The container starts at the off-screen point, fully transparent, then fades and slides
        // back over cLetterboxAnimTime; the final call clears mTransitioningIn so input is
        // accepted again.
        float animTime = cLetterboxAnimTime;
        Vector2 containerPosition = GetTransitionPosition();
        // Captured before the next line moves the container; it is the laid-out position the tween
        // returns to.
        Vector2 origPosition = mContainer.Position;
        mContainer.Position = containerPosition;
        mContainer.Alpha = 0.0f;
        mTransitioningIn = true;

        FEntityActionSequence sequence = new FEntityActionSequence(
            new FEntityActionSpawn(
                new FEntityActionTweenPropertyToFloat(animTime, "Alpha", 1.0f, GoEaseType.Linear),
                new FEntityActionTweenPropertyToVector2(animTime, "Position", origPosition, GoEaseType.Linear)),
            new FEntityActionCallMethod(delegate { TransitionInDone(); }));

        mContainer.AddAction(sequence);
    }

    protected void TransitionInDone()
    {
        mTransitioningIn = false;
    }

    public override void TransitionOut()
    {
        // The exit reverses the entrance to the same off-screen point over a fixed 0.25 seconds;
        // alpha is forced to 1 first so the fade starts from fully visible.
        float animTime = 0.25f;
        Vector2 containerPosition = GetTransitionPosition();
        mContainer.Alpha = 1.0f;

        FEntityAction animPartAction = new FEntityActionSpawn(
            new FEntityActionTweenPropertyToFloat(animTime, "Alpha", 0.0f, GoEaseType.Linear),
            new FEntityActionTweenPropertyToVector2(animTime, "Position", containerPosition, GoEaseType.Linear));

        FEntityActionSequence sequence;
        // The page is removed from the HUD only after the animation and any continue callback, so
        // the callback runs while the page still exists.
        if (mTransitionOutAction == null)
        {
            sequence = new FEntityActionSequence(
                animPartAction,
                new FEntityActionCallMethod(delegate { FApp.HUD.RemovePage(this); }));
        }
        else
        {
            sequence = new FEntityActionSequence(
                animPartAction,
                new FEntityActionCallMethod(mTransitionOutAction),
                new FEntityActionCallMethod(delegate { FApp.HUD.RemovePage(this); }));
        }

        mContainer.AddAction(sequence);
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();

        TransitionIn();
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        // Only non-modal dialogs time out. The timer stops once it reaches mDuration, so
        // HandleContinue is called at most once from here; a duration of zero or less never
        // triggers it, because 0 < 0 is false.
        if (!Modal && mDurationTimer < mDuration)
        {
            mDurationTimer += Time.deltaTime;
            if (mDurationTimer >= mDuration)
            {
                HandleContinue();
            }
        }
    }

    protected void HandleContinueButtonRelease(FUIButton button, FTouch touch)
    {
        HandleContinue();
    }

    protected void HandleContinueColliderRelease(FUICollider button, FTouch touch)
    {
        HandleContinue();
    }

    protected void HandleContinue()
    {
        // Input is ignored during the entrance and after the first accepted continue, which keeps
        // TransitionOut and the callback from running twice.
        if (mPressed || mTransitioningIn)
        {
            return;
        }

        mPressed = true;

        FApp.SoundManager.PlaySoundSet("UIButton");
        TransitionOut();
    }

    public void HandleScreenCollider(FUICollider collider, FTouch touch)
    {
        Flash();
    }

    protected void Flash()
    {
        // The same guards keep RemoveAllActions below from cancelling the entrance or exit
        // sequence on mContainer. Cancelling it would leave mTransitioningIn set or the page never
        // removed.
        if (mContainer == null || mPressed || mTransitioningIn)
        {
            return;
        }

        // Two quick additive brightening pulses to 0.2 grey and back, 0.34 seconds in total; alpha
        // stays 0 in both colours.
        Color startCol = new Color(0.2f, 0.2f, 0.2f, 0.0f);
        Color endCol = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        mContainer.RemoveAllActions();
        mContainer.AdditiveTintColor = endCol;
        FEntityActionSequence seq = new FEntityActionSequence(
            new FEntityActionTweenPropertyToColor(0.1f, "AdditiveTintColor", startCol, GoEaseType.Linear),
            new FEntityActionTweenPropertyToColor(0.07f, "AdditiveTintColor", endCol, GoEaseType.Linear),
            new FEntityActionTweenPropertyToColor(0.1f, "AdditiveTintColor", startCol, GoEaseType.Linear),
            new FEntityActionTweenPropertyToColor(0.07f, "AdditiveTintColor", endCol, GoEaseType.Linear)
            );
        mContainer.AddAction(seq);
    }
}
