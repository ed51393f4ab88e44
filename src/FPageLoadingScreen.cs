/*
 * Full-screen loading page: a black backdrop stretched over a container that fills the page, under
 * a centred drop-shadowed "Loading" label drawn white on red.
 */
using UnityEngine;

public class FPageLoadingScreen : FUIPage
{
	protected FNode mUIContainer;

	protected FSprite mBGBackdrop;

	protected FLabelDropshadow mLoadingLabel;

	protected bool mIntroFinished;

	public FPageLoadingScreen(string name) : base(name)
	{
		mUIContainer = new FNode("UIContainer");
		mUIContainer.SetParent(this);
		mUIContainer.ExpandToFill(this, 0f, 0f);
		mBGBackdrop = new FSprite("BlackSquare.png");
		mBGBackdrop.SetParent(mUIContainer);
		mBGBackdrop.ExpandToFill(mUIContainer, 0f, 0f);
		mLoadingLabel = new FLabelDropshadow(Name + ".Subtitle", "DefaultStyle", FLoc.GetString("Loading"), 48f, true, true);
		mLoadingLabel.SetTextColor(Color.white, FUI.Colors.LegendRed);
		mLoadingLabel.Justify(FNode.Sides.CENTER, FNode.Sides.MIDDLE);
		mLoadingLabel.SetParent(mUIContainer);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		// The label gets a fixed 1000 by 72 box centred in the container, whatever the screen
		// size.
		mLoadingLabel.DockInside(mUIContainer, FNode.InnerDock.CENTER, 1000f, 72f, 0f, 0f);
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// With the world page on stage the black fill is detached, leaving only the label;
		// otherwise it is reattached. The HasParent checks stop repeated additions from parenting
		// or unparenting twice.
		if (FApp.HUD.PageLegendWorld.OnStage)
		{
			if (mBGBackdrop.HasParent)
			{
				mBGBackdrop.Unparent();
			}
		}
		else if (!mBGBackdrop.HasParent)
		{
			mBGBackdrop.SetParent(mUIContainer);
		}
	}
}
