using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen page of the HUD's page stack. A page brings its dialog node in and out with a
/// transition of its style, tweened over time (GoKit); the out transition ends by taking the page off
/// the HUD. Without DoTransition both are immediate. While on stage its HandleUpdate runs each frame.
/// </summary>
public class FUIPage : FNode
{
    public enum TransitionStyles
    {
        Fade,
        Scale,
        ScalePosition,
        Left,
        Right,
        Top,
        Bottom
    }

    public const float cLetterboxAnimTime = 0.5f;

    protected static readonly Color cDarkenTint = new Color(0.5f, 0.5f, 0.5f, 1.0f);

    protected FNode mTransitionDialog;
    protected bool mSlid;

    public FUIPage(string name) : base(name)
    {
        DoTransition = true;
        TransitionStyle = TransitionStyles.Fade;
        TransitionDialogInEaseType = GoEaseType.BackOut;
        TransitionDialogOutEaseType = GoEaseType.QuadIn;
        TransitionDialogInTime = 0.25f;
        TransitionDialogOutTime = 0.2f;
        TransitionFadeInTime = 0.25f;
        TransitionFadeOutTime = 0.2f;
        if (Futile.Screen != null)
        {
            mSize = Futile.Screen.Size;
        }
    }

    /// <summary>
    /// Pages below a modal page get no input.
    /// </summary>
    public bool Modal { get; set; }

    /// <summary>
    /// Pages below this one are darkened.
    /// </summary>
    public bool DarkenLower { get; set; }

    public bool DoTransition { get; set; }

    public TransitionStyles TransitionStyle { get; set; }
    public GoEaseType TransitionDialogInEaseType { get; set; }
    public GoEaseType TransitionDialogOutEaseType { get; set; }
    public float TransitionDialogInTime { get; set; }
    public float TransitionDialogOutTime { get; set; }
    public float TransitionFadeInTime { get; set; }
    public float TransitionFadeOutTime { get; set; }
    public bool TransitionInInProgress { get; set; }
    public bool TransitionOutInProgress { get; set; }

    /// <summary>
    /// Lays the page out; the page is as large as the screen.
    /// </summary>
    public virtual void LayoutPage()
    {
        SetNaturalSize(Futile.Screen.Size);
    }

    public void SetDefaultTransitionInFade()
    {
        TransitionStyle = TransitionStyles.Fade;
    }

    public void SetDefaultTransitionInRight()
    {
        TransitionStyle = TransitionStyles.Right;
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        Futile.Instance.AddSignalUpdate(HandleUpdate);
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
    }

    /// <summary>
    /// Handles the page's keys; true when the input was used.
    /// </summary>
    public virtual bool HandleInput(float deltaTime)
    {
        return false;
    }

    /// <summary>
    /// The back key, given to the top page; true when it was used.
    /// </summary>
    public virtual bool HandleBackKey()
    {
        return false;
    }

    public virtual void TransitionIn()
    {
        TransitionIn(mTransitionDialog ?? this);
    }

    public virtual void TransitionOut()
    {
        TransitionOut(mTransitionDialog ?? this);
    }

    protected virtual void TransitionIn(FNode dialog)
    {
        mTransitionDialog = dialog;
        StopAllTransitions();
        TransitionInInProgress = true;
        ShowDialog(dialog);
        if (!DoTransition)
        {
            OnCompleteTransitionIn(null);
            return;
        }
        GoTweenConfig config = new GoTweenConfig().setEaseType(TransitionDialogInEaseType).onComplete(OnCompleteTransitionIn);
        float time = TransitionDialogInTime;
        switch (TransitionStyle)
        {
        case TransitionStyles.Fade:
            dialog.Alpha = 0.0f;
            config.floatProp("Alpha", 1.0f);
            time = TransitionFadeInTime;
            break;
        case TransitionStyles.Scale:
        case TransitionStyles.ScalePosition:
            dialog.Scale = 0.0f;
            config.floatProp("Scale", 1.0f);
            break;
        default:
            Vector2 rest = dialog.Position;
            dialog.Position = rest + SlideOffset();
            mSlid = true;
            config.vector2Prop("Position", rest);
            break;
        }
        Go.to(dialog, time, config);
        FadePage(0.0f, 1.0f, TransitionFadeInTime);
    }

    protected virtual void TransitionOut(FNode dialog)
    {
        mTransitionDialog = dialog;
        StopAllTransitions();
        TransitionOutInProgress = true;
        if (!DoTransition)
        {
            OnCompleteTransitionOut(null);
            return;
        }
        GoTweenConfig config = new GoTweenConfig().setEaseType(TransitionDialogOutEaseType).onComplete(OnCompleteTransitionOut);
        float time = TransitionDialogOutTime;
        switch (TransitionStyle)
        {
        case TransitionStyles.Fade:
            config.floatProp("Alpha", 0.0f);
            time = TransitionFadeOutTime;
            break;
        case TransitionStyles.Scale:
        case TransitionStyles.ScalePosition:
            config.floatProp("Scale", 0.0f);
            break;
        default:
            config.vector2Prop("Position", dialog.Position + SlideOffset());
            mSlid = true;
            break;
        }
        Go.to(dialog, time, config);
        FadePage(1.0f, 0.0f, TransitionFadeOutTime);
    }

    protected virtual void OnCompleteTransitionIn(AbstractGoTween tween)
    {
        TransitionInInProgress = false;
        ShowDialog(mTransitionDialog);
    }

    /// <summary>
    /// The page leaves the HUD; its dialog is put back as shown for the next time.
    /// </summary>
    protected virtual void OnCompleteTransitionOut(AbstractGoTween tween)
    {
        TransitionOutInProgress = false;
        ShowDialog(mTransitionDialog);
        if (FApp.HUD != null)
        {
            FApp.HUD.RemovePage(this);
        }
    }

    public virtual void StopAllTransitions()
    {
        Go.killAllTweensWithTarget(this);
        if (mTransitionDialog != null)
        {
            Go.killAllTweensWithTarget(mTransitionDialog);
        }
        TransitionInInProgress = false;
        TransitionOutInProgress = false;
    }

    /// <summary>
    /// Ends a running transition at once with the page shown (a transition in completes; one out is
    /// called off).
    /// </summary>
    public void ForceTransitionComplete()
    {
        bool wasIn = TransitionInInProgress;
        StopAllTransitions();
        ShowDialog(mTransitionDialog);
        if (wasIn)
        {
            OnCompleteTransitionIn(null);
        }
    }

    /// <summary>
    /// Darkens the page, as a page above it asks.
    /// </summary>
    public void Darken()
    {
        Color = cDarkenTint;
    }

    public void UnDarken()
    {
        Color = Color.white;
    }

    public void Refresh()
    {
        LayoutPage();
    }

    /// <summary>
    /// The page's images are atlas elements whose art is blank: there is nothing to load ahead.
    /// </summary>
    public void PreloadImages()
    {
    }

    public void UnloadImages()
    {
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return Futile.Instance.StartCoroutine(routine);
    }

    protected Vector2 SlideOffset()
    {
        switch (TransitionStyle)
        {
        case TransitionStyles.Left: return new Vector2(-Futile.Screen.Width, 0.0f);
        case TransitionStyles.Right: return new Vector2(Futile.Screen.Width, 0.0f);
        case TransitionStyles.Top: return new Vector2(0.0f, Futile.Screen.Height);
        default: return new Vector2(0.0f, -Futile.Screen.Height);
        }
    }

    protected void ShowDialog(FNode dialog)
    {
        Alpha = 1.0f;
        if (dialog != null)
        {
            dialog.Alpha = 1.0f;
            dialog.Scale = 1.0f;
            if (mSlid)
            {
                dialog.ClearUserPosition();
            }
        }
        mSlid = false;
    }

    /// <summary>
    /// A slide or a scale also fades the page in or out.
    /// </summary>
    protected void FadePage(float from, float to, float time)
    {
        if (TransitionStyle != TransitionStyles.Fade && mTransitionDialog != this)
        {
            Alpha = from;
            Go.to(this, time, new GoTweenConfig().floatProp("Alpha", to));
        }
    }
}
