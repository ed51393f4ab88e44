/*
 * Page shown over a theater world. It covers the world page's HUD area with a black sprite and
 * shifts the world page one screen width along x while on stage, restoring it afterwards. It also
 * offers a close button that leaves the theater.
 */
using UnityEngine;

public class FPageTheaterWorld : FUIPage
{
	protected FUICollider mCollider;

	protected FNode mDialog;

	protected FUIButton mCloseButton;

	protected FSprite mHUDCover;

	public FPageTheaterWorld(string name) : base(name)
	{
		TransitionStyle = FUIPage.TransitionStyles.Fade;
		mCollider = new FUICollider("TheaterMenu", false);
		mCollider.SetParent(this);
		mDialog = new FNode("DialogTheaterMenu");
		mDialog.SetParent(this);
		mHUDCover = new FSprite(Name + ".HUDCover", "BlackSquare.png");
		mHUDCover.SetParent(mDialog);
		mCloseButton = new FUIButton(Name + ".CloseButton");
		mCloseButton.SetBackground("ButtonClose.png");
		mCloseButton.AddHandleTap(HandleCancelButton);
		mCloseButton.SetParent(mDialog);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		mCollider.DockInside(this, FNode.InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
		mDialog.DockInside(this, FNode.InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
		// The cover takes the world page's HUD size and sits where that HUD is docked: on the
		// right on widescreen, at the top otherwise. The close button is placed the same way in
		// both cases.
		Vector2 hUDSize = FApp.HUD.PageLegendWorld.HUDSize;
		if (Futile.Screen.IsWidescreen)
		{
			mHUDCover.DockInside(mDialog, FNode.InnerDock.RIGHT, hUDSize, 0f, 0f);
			mCloseButton.DockInside(mDialog, FNode.InnerDock.TOP_RIGHT, 128f, 128f, -32f, -32f);
		}
		else
		{
			mHUDCover.DockInside(mDialog, FNode.InnerDock.TOP, hUDSize, 0f, 0f);
			mCloseButton.DockInside(mDialog, FNode.InnerDock.TOP_RIGHT, 128f, 128f, -32f, -32f);
		}
		MarkDirtyRecursive();
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		TransitionIn(mDialog);
		FApp.HUD.PageLegendWorld.x = Futile.Screen.Width;
		ShowCloseButton(true);
	}

	/// <summary>
	/// The button is added to or removed from the dialog rather than hidden.
	/// </summary>
	public void ShowCloseButton(bool show)
	{
		if (show)
		{
			mCloseButton.SetParent(mDialog);
		}
		else
		{
			mCloseButton.Unparent();
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		TransitionOut(mDialog);
		FApp.HUD.PageLegendWorld.x = 0f;
	}

	protected void HandleCancelButton(FUIButton button, FTouch touch)
	{
		Close();
	}

	protected void Close()
	{
		// Only a world that is an FWorldTheater is exited; the close sound plays either way.
		if (FApp.World != null)
		{
			FWorldTheater fWorldTheater = FApp.World as FWorldTheater;
			if (fWorldTheater != null)
			{
				fWorldTheater.ExitTheater();
			}
		}
		FApp.SoundManager.PlaySoundSet("UI.Inventory.Close");
	}
}
