/*
 * Modal save-slot picker: a panel with a title and a clipped vertical scroll list holding one
 * button per saved player state, then a final new-save button. Each row shows the save's type,
 * stats, version, play time and completion, with small delete and copy buttons. After a save is
 * added, copied or deleted, the rows are rebuilt in the order PopSaveSlots, LayoutPage,
 * UpdateSaveSlots, because layout fills the list from mSaveSlots and the highlight pass walks the
 * same array. Escape, a tap outside the panel or a tap on the current slot pops the page.
 */
using UnityEngine;

public class FPageSaveSlots : FUIPage
{
	public static readonly Vector2 cSize = new Vector2(600f, 700f);

	/// <summary>
	/// Rows are 116 tall, leaving room for the three text lines each row carries.
	/// </summary>
	public static readonly Vector2 cTextButtonSize = new Vector2(500f, 116f);

	protected FUICollider mCollider;

	protected FNode mDialog;

	protected FSlicedSprite mBackground;

	protected FLabel mTitleText;

	protected FUIScrollListVertical mButtonlist;

	protected FUIScrollListItemButton[] mSaveSlots;

	protected FUIScrollListItemButton mNewSaveButton;

	public FPageSaveSlots(string name) : base(name)
	{
		Modal = true;
		DarkenLower = true;
		TransitionStyle = FUIPage.TransitionStyles.Scale;
		mCollider = new FUICollider("Pause", false);
		mCollider.AddSignalPress(HandleScreenCollider);
		mCollider.SetParent(this);
		mDialog = new FNode("DialogPause");
		mDialog.SetParent(this);
		mBackground = new FSlicedSprite(Name + ".Background", "Dialog003.png", -1f);
		mBackground.SetParent(mDialog);
		mTitleText = new FLabel(Name + ".Title", "DefaultStyle", FLoc.GetString("SelectSave"), 64f);
		mTitleText.Color = Color.red;
		mTitleText.SetParent(mBackground);
		// Initial viewport is 500 by 700 with 116-high rows; LayoutPage re-docks it to 552 by 564.
		mButtonlist = new FUIScrollListVertical(Name + ".SaveSlotButtons", new Vector2(FPageSaveSlots.cTextButtonSize.x, FPageSaveSlots.cSize.y), FPageSaveSlots.cTextButtonSize.y, false);
		mButtonlist.ClipToExtents = true;
		mButtonlist.SetParent(mBackground);
		mNewSaveButton = new FUIScrollListItemButton(Name + ".NewSaveButton");
		// The new-save row has its own handler, so it never reaches HandleSaveSlotButton.
		mNewSaveButton.Initialize(9999, FPageSaveSlots.cTextButtonSize, Vector2.zero, "Button002.png", "Button003.png", HandleNewSaveButton);
		mNewSaveButton.Button.SetText(FLoc.GetString("NewSaveSlotButton"), "DefaultStyle", 32f, 0f);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		mCollider.DockInside(this, FNode.InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
		mDialog.DockInside(this, FNode.InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
		mBackground.DockInside(mDialog, FNode.InnerDock.CENTER, FPageSaveSlots.cSize, 0f, 0f);
		float margin = 24f;
		Vector2 titleSize = new Vector2(FPageSaveSlots.cSize.x - margin * 2f, 64f);
		mTitleText.DockInside(mBackground, FNode.InnerDock.TOP, titleSize, 0f, 0f - margin);
		Vector2 listSize = new Vector2(FPageSaveSlots.cSize.x - margin * 2f, FPageSaveSlots.cSize.y - margin * 3f - titleSize.y);
		mButtonlist.DockInside(mBackground, FNode.InnerDock.BOTTOM, listSize, 0f, margin);
		// The list is emptied and refilled on every layout so it mirrors mSaveSlots, with the
		// new-save row last.
		mButtonlist.RemoveItems(false);
		if (mSaveSlots == null)
		{
			PopSaveSlots();
		}
		foreach (FUIScrollListItemButton item in mSaveSlots)
		{
			mButtonlist.AddItem(item);
		}
		mButtonlist.AddItem(mNewSaveButton);
		mButtonlist.LayoutListContents();
		mButtonlist.ScrollToTop();
		MarkDirtyRecursive();
	}

	public override void TransitionOut()
	{
		TransitionOut(mDialog);
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		PopSaveSlots();
		LayoutPage();
		UpdateSaveSlots();
		TransitionIn(mDialog);
		FApp.HUD.PageDebug.ToggleConsole();
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
	}

	protected void PopSaveSlots()
	{
		if (FApp.PlayerStats == null)
		{
			return;
		}
		// Old rows are cleaned up before new ones are built, so each rebuild replaces them.
		if (mSaveSlots != null)
		{
			foreach (FUIScrollListItemButton item in mSaveSlots)
			{
				FNode.Cleanup(item);
			}
		}
		// One row per saved state; the row index j is the slot index passed to handlers and
		// compared with CurrentSaveSlot.
		mSaveSlots = new FUIScrollListItemButton[FApp.PlayerStats.SavedPlayerStates.Count];
		for (int j = 0; j < mSaveSlots.Length; j++)
		{
			FPlayerState state = FApp.PlayerStats.SavedPlayerStates[j];
			mSaveSlots[j] = new FUIScrollListItemButton(Name + ".SaveSlot_" + j);
			mSaveSlots[j].Initialize(j, FPageSaveSlots.cTextButtonSize, Vector2.zero, "Button002.png", "Button003.png", HandleSaveSlotButton);
			// SaveType 0 shows as Normal and any other value as Classic, matching
			// CreateNewSaveOfType's 0 and 1. Lines: type; health, coins and key cards with inline
			// images; version, formatted play time and percent complete.
			mSaveSlots[j].Button.SetText(((state.SaveType != 0) ? "Classic" : "Normal") + "\n<image name='HUDHeartFull.png'/>x" + state.MaxHealth + " <image name='HUDCoin.png'/>x" + state.Coins + " <image name='HUDKeyCard.png'/>x" + state.KeyCards + "\nv" + state.SaveVersion + ", " + FLoc.GetFormattedTime(state.TotalGameTime) + ", " + state.GetPercentComplete() + "%", "DefaultStyle", 24f, 0f);
			FUIButton deleteButton = new FUIButton("Delete_Button");
			// Tap handlers receive only the button, so the slot index is stored as its Name; row 2
			// gets Name "2", which HandleDeleteSave and HandleCopySave parse back.
			deleteButton.Name = j.ToString();
			deleteButton.SetBackground("ButtonClose.png");
			deleteButton.AddHandleTap(HandleDeleteSave);
			deleteButton.SetParent(mSaveSlots[j]);
			deleteButton.DockInside(mSaveSlots[j], FNode.InnerDock.RIGHT, 64f, 64f, -8f, 0f);
			FUIButton copyButton = new FUIButton("Copy_Button");
			copyButton.Name = j.ToString();
			copyButton.SetBackground("UIButtonOptions.png");
			copyButton.AddHandleTap(HandleCopySave);
			copyButton.SetParent(mSaveSlots[j]);
			copyButton.DockInside(mSaveSlots[j], FNode.InnerDock.LEFT, 64f, 64f, 8f, 0f);
		}
	}

	protected void HandleDeleteSave(FUIButton button, FTouch touch)
	{
		int index = -1;
		// A Name that is not an integer gives no slot, so nothing happens.
		if (!int.TryParse(button.Name, out index))
		{
			return;
		}
		// The callbacks capture index, so the slot tapped is the one later passed to
		// ActuallyDeleteSave.
		FApp.HUD.OpenYesNoDialog(FLoc.GetString("ResetSave.Title"), FLoc.GetString("ResetSave.Details"), FLoc.GetString("YesButton"), delegate
		{
			ActuallyDeleteSave(index);
		}, FLoc.GetString("NoButton"), null, delegate
		{
			ActuallyDeleteSave(index);
		}, null, FUIPage.TransitionStyles.Right, FPageOkDialog.AndroidBackButtonType.Button1);
	}

	protected void HandleCopySave(FUIButton button, FTouch touch)
	{
		int result = -1;
		if (int.TryParse(button.Name, out result))
		{
			// Copy runs at once with no dialog, then the rows are rebuilt to include the
			// duplicate.
			FApp.PlayerStats.DuplicateSave(result);
			PopSaveSlots();
			LayoutPage();
			UpdateSaveSlots();
		}
	}

	protected void ActuallyDeleteSave(int index)
	{
		FApp.PlayerStats.DeleteSaveSlot(index);
		PopSaveSlots();
		LayoutPage();
		UpdateSaveSlots();
	}

	protected void UpdateSaveSlots()
	{
		for (int i = 0; i < mSaveSlots.Length; i++)
		{
			// The current slot gets Button003 and every other row Button002.
			mSaveSlots[i].Button.SetBackground((i != FApp.PlayerStats.CurrentSaveSlot) ? "Button002.png" : "Button003.png");
		}
	}

	public override bool HandleInput(float deltaTime)
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Exit();
			return true;
		}
		return false;
	}

	protected void HandleNewSaveButton(int index, FTouch touch)
	{
		// Normal maps to save type 0 and Classic to 1.
		FApp.HUD.OpenYesNoDialog(FLoc.GetString("SaveType.Title"), FLoc.GetString("SaveType.Details"), FLoc.GetString("NormalButton"), delegate
		{
			CreateNewSaveOfType(0);
		}, FLoc.GetString("ClassicButton"), delegate
		{
			CreateNewSaveOfType(1);
		}, null, null, FUIPage.TransitionStyles.Right, FPageOkDialog.AndroidBackButtonType.Button1);
	}

	protected void CreateNewSaveOfType(int saveType)
	{
		FApp.PlayerStats.AddSaveSlot(saveType);
		PopSaveSlots();
		LayoutPage();
		UpdateSaveSlots();
	}

	protected void HandleSaveSlotButton(int index, FTouch touch)
	{
		// Negative indices are ignored. Tapping the current slot closes the page; any other slot
		// is switched to, and only the highlight is refreshed because the rows are unchanged.
		if (index < 0)
		{
			return;
		}
		if (index == FApp.PlayerStats.CurrentSaveSlot)
		{
			Exit();
			return;
		}
		FApp.PlayerStats.SwitchSaveSlot(index);
		UpdateSaveSlots();
	}

	protected void HandleResumeButton(FUIButton button, FTouch touch)
	{
		Exit();
	}

	protected void Exit()
	{
		FApp.HUD.PopPage(this);
	}

	public void HandleScreenCollider(FUICollider collider, FTouch touch)
	{
		Exit();
	}
}
