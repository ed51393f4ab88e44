/*
 * Base for full-screen modal shell pages that can be chained through BackPage and NextPage. The
 * constructor builds an optional collider, a dialog node and an optional background sprite, and
 * LayoutPage sizes all three to the current screen. When staged, the page registers its update
 * with Futile, transitions the dialog in and, if PregameAreaValid is set, activates PregameArea or
 * calls DeactivateAll when it is null. Callbacks given to the TransitionIn and TransitionOut
 * overloads run when the matching tween completes.
 */
using System;
using UnityEngine;

public class FPageShell : FUIPage
{
	public const float cPanelMargin = 16f;

	public static readonly Vector2 cStackSize = new Vector2(420f, 450f);

	public static readonly Vector2 cStackMargin = new Vector2(32f, 32f);

	public static readonly Vector2 cStackButtonSize = new Vector2(420f, 108f);

	public static readonly Vector2 cStackButtonMargin = new Vector2(8f, 16f);

	protected FUICollider mDialogCollider;

	protected FNode mDialog;

	protected FSprite mBackground;

	/// <summary>
	/// Only stored here; nothing in this class follows these links.
	/// </summary>
	protected FPageShell mBackPage;

	protected FPageShell mNextPage;

	protected Vector2 mDialogSize = Vector2.zero;

	protected string mBackgroundImage = string.Empty;

	protected string mTitleText = string.Empty;

	protected string mTitleDetailsText = string.Empty;

	/// <summary>
	/// Multicast callbacks accumulated by the TransitionIn and TransitionOut overloads; they are
	/// never removed after firing, so they run again on every later completed transition.
	/// </summary>
	protected Action mTransitionInComplete;

	protected Action mTransitionOutComplete;

	protected bool mDestroyWorldOnTransitionInComplete = true;

	public FNode Dialog
	{
		get
		{
			return this.mDialog;
		}
	}

	public FPageShell BackPage
	{
		get
		{
			return this.mBackPage;
		}
		set
		{
			this.mBackPage = value;
		}
	}

	public FPageShell NextPage
	{
		get
		{
			return this.mNextPage;
		}
		set
		{
			this.mNextPage = value;
		}
	}

	public virtual string TitleText
	{
		get
		{
			return this.mTitleText;
		}
	}

	public string TitleDetailsText
	{
		get
		{
			return this.mTitleDetailsText;
		}
	}

	public string PregameArea
	{
		get;
		set;
	}

	/// <summary>
	/// False from the constructor; while false, staging the page leaves pregame scenes untouched.
	/// </summary>
	public bool PregameAreaValid
	{
		get;
		set;
	}

	public FPageShell(string name, string backgroundImage, bool useCollider) : base(name)
	{
		this.Modal = true;
		this.mBackgroundImage = backgroundImage;
		if (useCollider)
		{
			this.mDialogCollider = new FUICollider(base.Name + ".DialogCollider", false);
			this.mDialogCollider.SetParent(this);
		}
		this.mDialog = new FNode(base.Name + ".Dialog");
		this.mDialog.SetParent(this);
		if (!string.IsNullOrEmpty(this.mBackgroundImage))
		{
			this.mBackground = new FSprite(base.Name + ".BackgroundImage", this.mBackgroundImage);
			this.mBackground.SetParent(this.mDialog);
		}
		this.PregameAreaValid = false;
	}

	public override void LayoutPage()
	{
		FAssert.That(this.mDialog != null, "Layout called on null dialog.");
		base.LayoutPage();
		// The dialog size is re-read from the screen on every layout, so a resolution change takes
		// effect at the next LayoutPage.
		this.mDialogSize.x = Futile.Screen.Width;
		this.mDialogSize.y = Futile.Screen.Height;
		if (this.mDialog != null)
		{
			this.mDialog.DockInside(this, InnerDock.Middle, this.mDialogSize, 0f, 0f);
		}
		if (this.mDialogCollider != null)
		{
			this.mDialogCollider.DockInside(this.mDialog, InnerDock.Middle, this.mDialogSize, 0f, 0f);
		}
		if (this.mBackground != null)
		{
			this.mBackground.DockInside(this.mDialog, InnerDock.Middle, this.mDialogSize, 0f, 0f);
		}
		this.MarkDirtyRecursive();
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// A new Action over the same method compares equal, so removing first keeps exactly one
		// registration even when the page is staged repeatedly.
		Futile.Instance.RemoveSignalUpdate(new Action(this.HandleUpdate));
		Futile.Instance.AddSignalUpdate(new Action(this.HandleUpdate));
		if (this.mDialog != null)
		{
			base.TransitionIn(this.mDialog);
		}
		if (this.PregameAreaValid)
		{
			if (this.PregameArea != null)
			{
				FPregameSceneManager.ActivateArea(this.PregameArea);
			}
			else
			{
				FPregameSceneManager.DeactivateAll();
			}
		}
	}

	public virtual void SetupSpindle()
	{
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		Futile.Instance.RemoveSignalUpdate(new Action(this.HandleUpdate));
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();
	}

	public override void SelfResizeExtents()
	{
		base.SelfResizeExtents();
	}

	public virtual void DataCleared()
	{
	}

	protected override void OnCompleteTransitionIn(AbstractGoTween tween)
	{
		base.OnCompleteTransitionIn(tween);
		if (this.mTransitionInComplete != null)
		{
			this.mTransitionInComplete();
		}
	}

	protected override void OnCompleteTransitionOut(AbstractGoTween tween)
	{
		base.OnCompleteTransitionOut(tween);
		if (this.mTransitionOutComplete != null)
		{
			this.mTransitionOutComplete();
		}
	}

	/// <summary>
	/// Only kills tweens on the dialog node; the base implementation is not called.
	/// </summary>
	public override void StopAllTransitions()
	{
		if (this.mDialog != null)
		{
			Go.killAllTweensWithTarget(this.mDialog);
		}
	}

	public override void TransitionIn()
	{
		base.TransitionIn(this.mDialog);
	}

	public void TransitionIn(Action transitionInAction)
	{
		if (transitionInAction != null)
		{
			// Remove-then-add keeps the same callback from being stored twice across repeated
			// calls.
			this.mTransitionInComplete -= transitionInAction;
			this.mTransitionInComplete += transitionInAction;
		}
		base.TransitionIn(this.mDialog);
	}

	public override void TransitionOut()
	{
		base.TransitionOut(this.mDialog);
	}

	public void TransitionOut(Action transitionOutAction)
	{
		if (transitionOutAction != null)
		{
			this.mTransitionOutComplete -= transitionOutAction;
			this.mTransitionOutComplete += transitionOutAction;
		}
		base.TransitionOut(this.mDialog);
	}

	public virtual bool HasNewStuff()
	{
		return false;
	}
}
