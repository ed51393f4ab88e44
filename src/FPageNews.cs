/*
 * Modal dialog that lists either news entries or build notes as FNewsListItem rows in a vertical
 * scroll list. AddNewsItemsToList clears the list and refills it for the current Mode, setting the
 * title to match. In BuildNotes mode it also puts a founders' notes entry first and raises the
 * highest build number saved in player data. Each time the page is added to the stage it refills
 * the list. LayoutPage then docks the dialog, has every row recompute its size, lays out the list
 * and scrolls to its start. Set Mode before the page is added so the refill uses it.
 */
using UnityEngine;

public class FPageNews : FUIPage
{
	public enum Modes
	{
		News,
		BuildNotes,
	}
	public Modes Mode { get; set; }

	protected static readonly Vector2 cScrollListSize = new Vector2(660.0f, 480.0f);
	/// <summary>
	/// Rows are as wide as the list minus the scrollbar button; the 200 height is passed to the
	/// list as its item height.
	/// </summary>
	protected static readonly Vector2 cScrollListItemSize = new Vector2(cScrollListSize.x - FUIScrollbar.GetButtonSize().x, 200.0f);

	protected FUICollider mCollider;
	protected FNode mDialog;
	
	protected FSlicedSprite mBackground;
	protected FSlicedSprite mBackgroundBorder;
	
	protected FLabel mTitleLabel;
	protected FUIButton mCloseButton;

	protected FUIScrollListVertical mScrollList;

	public FPageNews() : base("News")
	{
		Mode = Modes.BuildNotes;
		Modal = true;
		SepiaUnder = true;

		mCollider = new FUICollider("NewsCollider");
		mCollider.SetParent(this);

		mDialog = new FNode("NewsDialog");
		mDialog.SetParent(this);

		mBackground = new FSlicedSprite("UIBox001.png");
		mBackground.SetParent(mDialog);

		mBackgroundBorder = new FSlicedSprite("UIBorder001.png");
		mBackgroundBorder.SetParent(mDialog);

		mTitleLabel = new FLabel("DefaultStyle", FLoc.GetString("NewsDialog.Title"), 72.0f, false, true);
		mTitleLabel.SetParent(mDialog);

		mCloseButton = new FUIButton(Name + "CloseButton");
		mCloseButton.SetParent(mDialog);
		mCloseButton.SetBackground("ButtonClose.png");
		mCloseButton.AddHandleRelease(HandleCloseButton);
		
		mScrollList = new FUIScrollListVertical("ScoreScrollList", cScrollListSize, cScrollListItemSize.y, true);
		mScrollList.SetParent(mDialog);
		
		TransitionStyle = FUIPage.TransitionStyles.Fade;

		// The list is filled here with the default BuildNotes mode, and refilled for the current
		// Mode each time the page is added to the stage.
		AddNewsItemsToList();
	}

	public override void LayoutPage()
	{
		base.LayoutPage();

		mCollider.DockInside(this, InnerDock.MiddleCenter, Futile.Screen.Size, 0.0f, 0.0f);
		mDialog.DockInside(this, InnerDock.MiddleCenter, 740.0f, 640.0f, 0.0f, 0.0f);

		mBackground.DockInside(mDialog, InnerDock.MiddleCenter, 740.0f, 640.0f, 0.0f, 0.0f);
		mBackgroundBorder.DockInside(mDialog, InnerDock.MiddleCenter, 740.0f, 640.0f, 0.0f, 0.0f);

		mTitleLabel.DockInside(mDialog, InnerDock.TopCenter, 430.0f, 72.0f, 0.0f, -32.0f);
		mTitleLabel.Color = FUI.Colors.UITitle;
		
		mCloseButton.DockInside(mDialog, InnerDock.TopLeft, FUI.Buttons.BackButtonSize, FUI.Buttons.BackButtonOffset);

		mScrollList.DockInside(mDialog, InnerDock.BottomCenter, cScrollListSize, 0.0f, 32.0f);

		// Iterate and update desc layouts
		for (int i = 0; i < mScrollList.NumItems; ++i)
		{
			FNewsListItem item = mScrollList.GetItem(i) as FNewsListItem;
			if(item != null)
			{
				item.RefreshItemSize();
			}
		}
		mScrollList.LayoutListContents();

		MarkDirtyRecursive();
		// Every layout returns the list to its starting scroll position.
		mScrollList.SetScrollPosition(mScrollList.GetMinScrollX(), mScrollList.GetMinScrollY());
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		AddNewsItemsToList();
		LayoutPage();
		TransitionIn(mDialog);
	}

	protected void HandleCloseButton(FUIButton button, FTouch touch)
	{
		CloseDialog();
	}

	protected void CloseDialog()
	{
		FApp.SoundManager.PlaySoundSet("UIButtonClose");
		TransitionOut(mDialog);
	}

	// Populate news/build notes items
	protected void AddNewsItemsToList()
	{
		mScrollList.RemoveItems(true);

		if(Mode == Modes.News)
		{
			mTitleLabel.Text = FLoc.GetString("NewsDialog.Title");

			// Add News Items
			for(int i = 0; i < FNewsManager.GetNumNewsItems(); ++i)
			{
				FNewsItem item = FNewsManager.GetNewsItem(i);
				// Null entries are skipped without leaving a gap.
				if(item != null)
				{
					FNewsListItem listItem = new FNewsListItem(mScrollList, cScrollListItemSize.x, item.Title, item.Description, item.URL);
					mScrollList.AddItem(listItem);
				}
			}
		}
		else
		{
			mTitleLabel.Text = FLoc.GetString("BuildNotesDialog.Title");

			// Head with the special founders' build notes
			FNewsListItem listItem = new FNewsListItem(mScrollList, cScrollListItemSize.x, 
				FLoc.GetString("BuildNotesDialog.FoundersBuildNotesTitle"),
				FLoc.GetString("BuildNotesDialog.FoundersBuildNotesText"), null);

			mScrollList.AddItem(listItem);

			// Add Build_Notes_Items
			for(int i = 0; i < FNewsManager.BuildNotes.Count; ++i)
			{
				FBuildNotes item = FNewsManager.BuildNotes[i];
				if(item != null)
				{
					// A DateTime of MinValue means the note has no date, so the shorter format
					// with only the build number is used.
					string title = item.DateTime != System.DateTime.MinValue ?
						FLoc.Format("BuildNotesDialog.BuildWithDate", item.CoreBuildNumber, item.DateTime) :
						FLoc.Format("BuildNotesDialog.Build", item.CoreBuildNumber);
					listItem = new FNewsListItem(mScrollList, cScrollListItemSize.x, title, item.Text, null);
					mScrollList.AddItem(listItem);
				}
			}

			// Set the player pref to the highest build number
			int highestBuildNumber = FNewsManager.GetHighestBuildNumber();
			// The saved value only ever rises, and it is saved only when it actually changes.
			if (highestBuildNumber > FApp.PlayerData.HighestBuildNumberSeen)
			{
				FApp.PlayerData.HighestBuildNumberSeen = highestBuildNumber;
				FApp.PlayerData.Save();
			}
		}

		// The list is laid out and scrolled to its start here as well, so a refill done outside
		// LayoutPage is still positioned correctly.
		mScrollList.LayoutListContents();
		mScrollList.MarkDirtyRecursive();
		mScrollList.SetScrollPosition(mScrollList.GetMinScrollX(), mScrollList.GetMinScrollY());
	}

	public override bool HandleInput(float deltaTime)
	{
		// Escape closes the dialog and reports the input as handled; every other path returns
		// false.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseDialog();
			return true;
		}
		if (FApp.HUD.IsAltDown)
		{
			return false;
		}
		return false;
	}
}
