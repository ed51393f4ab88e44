/*
 * Shows a modal dialog page: a full-screen collider behind a centred background panel with four
 * border overlays, a title with an underline, and a close button. The constructor creates and
 * parents every node once, and LayoutPage later sizes and places them from the current screen
 * size, so it must run again whenever the screen changes. A press on the full-screen collider and
 * a release on the close button both go through ClosePage, which plays a sound set and pops the
 * page from the HUD. While the page is on stage it pauses the world, if one exists, and it
 * unpauses the world on removal.
 */
using UnityEngine;
using System.Text;

//Themed dialog box, used in various different ways
public class FPageLegend : FUIPage
{
	//Colliders
	protected FUICollider mDialogCollider;
	/// <summary>
	/// Root of the visible dialog; it is docked to the full screen size, and the background panel
	/// is centred inside it.
	/// </summary>
	protected FNode mDialog;

	//Background
	protected FSlicedSprite mBackground;
	/// <summary>
	/// Filled to the background panel; no press handler is attached to it here.
	/// </summary>
	protected FUICollider mBackgroundCollider;
	protected FSprite mBackgroundBorderLeft;
	protected FSprite mBackgroundBorderRight;
	protected FSprite mBackgroundBorderTop;
	protected FSprite mBackgroundBorderBottom;

	//Title
	protected FLabel mTitle;
	protected FSprite mTitleLine;

	//Buttons
	protected FUIButton mCloseButton;

	/// <summary>
	/// These sizes are all recomputed on every LayoutPage call; the initial zero values are only
	/// placeholders until the first layout.
	/// </summary>
	protected Vector2 mDialogSize = Vector2.zero;
	/// <summary>
	/// Inset used for the title from the top, for the close button from the bottom-right, and
	/// subtracted three times from the content height.
	/// </summary>
	protected float mBorderMargin = 32.0f;
	protected Vector2 mBackgroundSize = Vector2.zero;
	protected Vector2 mTitleSize = Vector2.zero;
	protected Vector2 mContentSize = Vector2.zero;
	protected Vector2 mCloseButtonSize = Vector2.zero;

	public FPageLegend(string name) : base(name)
	{
		//Dialog collider
		mDialogCollider = new FUICollider(Name + ".DialogCollider");
		// Sized to the whole screen in LayoutPage, so any press that reaches it closes the page.
		this.AddChild(mDialogCollider);
		mDialogCollider.AddSignalPress(HandleDialogCollider);

		//Dialog
		mDialog = new FNode(Name + ".Dialog");
		mDialog.SetParent(this);

		//Background
		mBackground = new FSlicedSprite(Name + ".Background", "Dialog002.png");
		mBackground.SetParent(mDialog);
		mBackgroundCollider = new FUICollider(Name + ".BackgroundCollider");
		mBackgroundCollider.SetParent(mBackground);
		mBackgroundCollider.ExpandToFill(mBackground);
		mBackgroundBorderLeft = new FSprite(Name + ".BackgroundBorderLeft", "DialogBorderOverlayV002.png");
		mBackgroundBorderLeft.SetParent(mBackground);
		mBackgroundBorderRight = new FSprite(Name + ".BackgroundBorderRight", "DialogBorderOverlayV002.png");
		mBackgroundBorderRight.SetParent(mBackground);
		mBackgroundBorderTop = new FSprite(Name + ".BackgroundBorderTop", "DialogBorderOverlayH002.png");
		mBackgroundBorderTop.SetParent(mBackground);
		mBackgroundBorderBottom = new FSprite(Name + ".BackgroundBorderBottom", "DialogBorderOverlayH002.png");
		mBackgroundBorderBottom.SetParent(mBackground);

		//Title
		mTitle = new FLabel(Name + ".Title", "DefaultStyle", "[Title]", 32.0f, true);
		mTitle.SetParent(mBackground);
		// The title text is justified to its bottom centre, which keeps it just above the
		// underline docked below it.
		mTitle.Justify(FNode.Sides.CENTER, FNode.Sides.BOTTOM);
		mTitleLine = new FSprite(Name + ".TitleLine", "TitleLine.png");
		mTitleLine.SetParent(mBackground);

		//Buttons
		mCloseButton = new FUIButton(Name + ".CloseButton");
		mCloseButton.SetBackground("Button004.png");
		mCloseButton.SetForegroundColor(Color.red);
		mCloseButton.SetText(FLoc.GetString("CloseButton"), "DefaultStyle", 24);
		mCloseButton.AddHandleRelease(HandleCloseButton);
		mCloseButton.SetParent(mBackground);

		TransitionStyle = TransitionStyles.Scale;
		DarkenLower = true;
	}

	//Evaluate layout of page
	override public void LayoutPage()
	{
		base.LayoutPage();

		//Init to desired dimensions
		mDialogSize.x = Futile.Screen.Width;
		mDialogSize.y = Futile.Screen.Height;

		mDialog.DockInside(this, InnerDock.CENTER, mDialogSize);
		mDialogCollider.DockInside(mDialog, InnerDock.CENTER, mDialogSize);

		//Init to desired dimensions
		mBackgroundSize = new Vector2(Futile.Screen.Width * 0.9f, Futile.Screen.Height * 0.8f);

		//Position elements
		mBackground.DockInside(mDialog, InnerDock.CENTER, mBackgroundSize);
		mBackgroundBorderLeft.DockInside(mBackground, InnerDock.LEFT, 15, 256);
		mBackgroundBorderRight.DockInside(mBackground, InnerDock.RIGHT, 15, 256);
		mBackgroundBorderTop.DockInside(mBackground, InnerDock.TOP, 512, 15);
		mBackgroundBorderBottom.DockInside(mBackground, InnerDock.BOTTOM, 512, 15);

		// With a 1728-wide panel the title is 1728 - 64 = 1664 wide and 48 tall, placed 32 below
		// the panel's top.
		mTitleSize = new Vector2(mBackgroundSize.x - mBorderMargin * 2, 48);
		mTitle.DockInside(mBackground, InnerDock.TOP, mTitleSize, 0, -mBorderMargin);
		mTitleLine.DockOutside(mTitle, OuterDock.BOTTOM_CENTER, 768, 3);

		// Content height is the panel height minus a top margin, a gap and a bottom margin, minus
		// the title height; for an 864-tall panel this is 864 - 96 - 48 = 720.
		mContentSize = new Vector2(mTitleSize.x, mBackgroundSize.y - mBorderMargin * 3 - mTitleSize.y);

		mCloseButtonSize = new Vector2(192, 64);
		// The 192x64 button sits 32 in from the right and bottom edges of the panel.
		mCloseButton.DockInside(mBackground, InnerDock.BOTTOM_RIGHT, mCloseButtonSize, -mBorderMargin, mBorderMargin);

		// Every node was just moved or resized, so the whole subtree is flagged for redraw.
		MarkDirtyRecursive();
	}

	protected void HandleDialogCollider(FUICollider collider, FTouch touch)
	{
		ClosePage();
	}

	/// <summary>
	/// Both close paths call this with the default sound set; derived pages may override it.
	/// </summary>
	protected virtual void ClosePage(string soundset = "UIButtonClose")
	{
		FApp.SoundManager.PlaySoundSet(soundset);
		FApp.HUD.PopPage(this);
	}

	protected void HandleCloseButton(FUIButton button, FTouch touch)
	{
		ClosePage();
	}

	override public void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// A world may not exist when this page opens, so the pause is skipped in that case.
		if (FApp.World != null)
		{
			FApp.World.Pause(true, true);
		}
	}

	override public void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		// Mirrors the pause in HandleAddedToStage with the same null check, so the world is
		// unpaused only if one exists.
		if (FApp.World != null)
		{
			FApp.World.UnPause();
		}
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();
	}
}
