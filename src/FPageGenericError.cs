/*
 * Shows a timed error banner near the bottom of the screen: a translucent black strip half the
 * screen wide holding a wrapped error label. TurnOnError pushes the page onto the HUD if it is not
 * on stage, plays a fail sound, sets the text and starts a two-second timer. HandleUpdate counts
 * that timer down each frame and calls TurnOffError, which pops the page and zeroes the timer.
 */
using UnityEngine;

public class FPageGenericError : FUIPage
{
	protected FNode mDialog;

	protected FNode mErrorNode;
	protected FSlicedSprite mErrorBackground;
	protected FLabel mErrorLabel;
	/// <summary>
	/// Seconds left before the banner auto-hides; zero or less means no countdown is running.
	/// </summary>
	protected float mErrorTimer;

	public FPageGenericError() : base("GenericError")
	{
		// create the dialog root
		mDialog = new FNode("GenericErrorDialog");
		mDialog.SetParent(this);

		// create the error node
		mErrorNode = new FNode("GenericErrorNode");
		mErrorNode.SetParent(mDialog);

		// create the error background
		mErrorBackground = new FSlicedSprite(Name + ".Error.Background", "BlackSquare.png");
		mErrorBackground.Alpha = 0.7f;
		mErrorBackground.SetParent(mErrorNode);
		mErrorBackground.ExpandToFill(mErrorNode, 0.0f, 0.0f);

		// create the error label
		mErrorLabel = new FLabel(Name + ".Error.Label", "DefaultStyle", string.Empty, 48.0f, true, true);
		mErrorLabel.Color = FColorNames.Get("UIError");
		mErrorLabel.Wrap = true;
		mErrorLabel.SetParent(mErrorNode);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		Vector2 screenSize = new Vector2(Futile.Screen.Width, Futile.Screen.Height);

		if (mDialog != null)
		{
			mDialog.DockInside(this, InnerDock.MiddleCenter, screenSize, 0.0f, 0.0f);
		}

		// layout the error notification
		Vector2 errorNodeSize = new Vector2(Mathf.Floor(Futile.Screen.Width * 0.5f), 96.0f);

		mErrorNode.DockInside(mDialog, InnerDock.BottomCenter, errorNodeSize, 0.0f, 96.0f);
		// The label is inset 2 units on every side of the strip; ClipWidth below uses the same
		// reduced width.
		mErrorLabel.DockInside(mErrorNode, InnerDock.MiddleCenter, new Vector2(errorNodeSize.x - 4.0f, errorNodeSize.y - 4.0f), Vector2.zero);

		mErrorLabel.ClipWidth = errorNodeSize.x - 4;
		
		MarkDirtyRecursive();
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		LayoutPage();
		TransitionIn(mDialog);
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();

		if (mErrorTimer > 0.0f)
		{
			mErrorTimer -= Time.deltaTime;

			// Once this is reached, TurnOffError resets the timer to zero, so the pop happens only
			// once per error.
			if (mErrorTimer <= Mathf.Epsilon)
			{
				TurnOffError(false);
			}
		}
	}


	/// <summary>
	/// Calling this while the banner is already showing replaces the text and restarts the full two
	/// seconds.
	/// </summary>
	public void TurnOnError(string text, bool immediate)
	{
		if(mErrorNode == null || mErrorLabel == null) 
			return;

		if (!OnStage)
		{
			FApp.HUD.PushPage(this, true);
		}

		FApp.SoundManager.PlaySoundSet("UIFail");

		mErrorLabel.Text = text;
		mErrorTimer = 2.0f;
	}
	
	public void TurnOffError(bool immediate)
	{
		// When the error node is hidden, the page is not popped and the timer is left as it is.
		if (mErrorNode == null || !mErrorNode.Visible) return;
			
		FApp.HUD.PopPage(this, false);
		mErrorTimer = 0.0f;
	}

	protected void CloseDialog()
	{
		FApp.SoundManager.PlaySoundSet("UIButtonClose");
		TransitionOut(mDialog);
	}
}
