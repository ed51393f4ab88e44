/*
 * Shows a tabbed inventory dialog with four modes: general inventory (tools, ammo, upgrades and
 * quest items), heart pieces, gnomes, and waffles with film. Tab taps and the next/previous
 * handlers set mMode and call LayoutPage, which greys every tab, lays out the active mode and
 * highlights its tab. Each mode's Layout method parents its own content node to the background and
 * unparents the other three, so only one mode is visible at a time. The heart, gnome, waffle and
 * film grids are filled once and afterwards only have their status refreshed, while the inventory
 * containers are rebuilt on every layout. Grid slot i maps to collectible i for gnomes, 100+i for
 * hearts, 200+i for waffles and 300+i for film.
 */
using IxteNorCoreUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FPageInventory : FPageLegend
{
	/// <summary>
	/// LayoutPage has no case for None, so in that mode no content is laid out and every tab stays
	/// grey. HandleNextButton and HandlePrevButton depend on Inventory through Waffles being
	/// consecutive in this order.
	/// </summary>
	public enum Modes
	{
		None,
		Inventory,
		Hearts,
		Gnomes,
		Waffles
	}

	/// <summary>
	/// Active tab. HandleAddedToStage resets it to Inventory each time the page is shown.
	/// </summary>
	protected FPageInventory.Modes mMode = FPageInventory.Modes.Inventory;

	protected FNode mNodeInventory;

	protected FPageInventoryContainer mNodeInventoryTools;

	protected FPageInventoryContainer mNodeInventoryAmmo;

	protected FPageInventoryContainer mNodeInventoryUpgrades;

	protected FPageInventoryContainer mNodeInventoryQuestItems;

	/// <summary>
	/// LayoutPageInventory copies this into the details label. SelectInventoryItem writes the label
	/// directly and leaves this field unchanged.
	/// </summary>
	protected string mSelectedInventoryItemDetails = string.Empty;

	protected FLabel mNodeInventoryDetails;

	protected FNode mNodeHearts;

	protected FLabel mNodeHeartsDetails;

	protected FUIScrollListGrid mNodeHeartsGrid;

	/// <summary>
	/// Parallel to the hearts grid: element j is heart piece j. It is appended only during the
	/// first fill.
	/// </summary>
	protected List<FUIHeartPieceItem> mNodeHeartsGridItems = new List<FUIHeartPieceItem>();

	/// <summary>
	/// Set after the first fill. Later layouts only call UpdateStatus on existing items. The page
	/// never clears it, so the grid persists across openings.
	/// </summary>
	protected bool mNodeHeartsGridFilled;

	protected FNode mNodeGnomes;

	protected FLabel mNodeGnomesDetails;

	protected FUIScrollListGrid mNodeGnomesGrid;

	protected List<FUIGnomeItem> mNodeGnomesGridItems = new List<FUIGnomeItem>();

	/// <summary>
	/// Index of the selected gnome slot, or -1 when none is selected and the default details text
	/// is shown.
	/// </summary>
	protected int mSelectedGnomeIndex = -1;

	protected bool mNodeGnomesGridFilled;

	protected FNode mNodeWaffles;

	protected FLabel mNodeWafflesDetails;

	protected FUIScrollListGrid mNodeWafflesGrid;

	protected List<FUIWaffleItem> mNodeWafflesGridItems = new List<FUIWaffleItem>();

	/// <summary>
	/// Selected waffle slot, or -1. LayoutPageWaffles and SelectFilmIndex reset it, because waffles
	/// and film share one details label.
	/// </summary>
	protected int mSelectedWaffleIndex = -1;

	protected bool mNodeWafflesGridFilled;

	/// <summary>
	/// Film grid lives under the waffles node, so it is shown and hidden together with the waffle
	/// grid.
	/// </summary>
	protected FUIScrollListGrid mNodeFilmGrid;

	protected List<FUIFilmItem> mNodeFilmGridItems = new List<FUIFilmItem>();

	/// <summary>
	/// Selected film slot, or -1. LayoutPageWaffles and SelectWaffleIndex reset it.
	/// </summary>
	protected int mSelectedFilmIndex = -1;

	protected bool mNodeFilmGridFilled;

	private FUIButton mInventoryButton;

	private FUIButton mGnomesButton;

	private FUIButton mHeartsButton;

	private FUIButton mWafflesButton;

	/// <summary>
	/// Builds all tabs and mode nodes once. Every mode node starts parented to the background; the
	/// first layout call detaches all but the active one.
	/// </summary>
	public FPageInventory(string name) : base(name)
	{
		this.mInventoryButton = new FUIButton(base.Name + ".InventoryButton");
		this.mInventoryButton.SetBackground("UITab.png");
		this.mInventoryButton.SetForegroundColor(Color.red);
		this.mInventoryButton.SetText(FLoc.GetString("Inventory.Inventory.Title", false), "DefaultStyle", 18f, 0f);
		this.mInventoryButton.AddHandleTap(new Action<FUIButton, FTouch>(this.HandleInventoryButton));
		this.mInventoryButton.SetParent(this);
		this.mInventoryButton.MoveToBottom();
		this.mGnomesButton = new FUIButton(base.Name + ".GnomesButton");
		this.mGnomesButton.SetBackground("UITab.png");
		this.mGnomesButton.SetForegroundColor(Color.red);
		this.mGnomesButton.SetText(FLoc.GetString("Inventory.Gnomes.Title", false), "DefaultStyle", 18f, 0f);
		this.mGnomesButton.AddHandleTap(new Action<FUIButton, FTouch>(this.HandleGnomesButton));
		this.mGnomesButton.SetParent(this);
		this.mGnomesButton.MoveToBottom();
		this.mHeartsButton = new FUIButton(base.Name + ".HeartsButton");
		this.mHeartsButton.SetBackground("UITab.png");
		this.mHeartsButton.SetForegroundColor(Color.red);
		this.mHeartsButton.SetText(FLoc.GetString("Inventory.Hearts.Title", false), "DefaultStyle", 18f, 0f);
		this.mHeartsButton.AddHandleTap(new Action<FUIButton, FTouch>(this.HandleHeartsButton));
		this.mHeartsButton.SetParent(this);
		this.mHeartsButton.MoveToBottom();
		this.mWafflesButton = new FUIButton(base.Name + ".WafflesButton");
		this.mWafflesButton.SetBackground("UITab.png");
		this.mWafflesButton.SetForegroundColor(Color.red);
		this.mWafflesButton.SetText(FLoc.GetString("Inventory.Waffles.Title", false), "DefaultStyle", 18f, 0f);
		this.mWafflesButton.AddHandleTap(new Action<FUIButton, FTouch>(this.HandleWafflesButton));
		this.mWafflesButton.SetParent(this);
		this.mWafflesButton.MoveToBottom();
		this.mNodeInventory = new FNode(base.Name + ".NodeInventory");
		this.mNodeInventory.SetParent(this.mBackground);
		this.mNodeInventoryTools = new FPageInventoryContainer(base.Name + ".NodeInventoryTools", "Inventory.Inventory.Tools.Title");
		this.mNodeInventoryTools.SetParent(this.mNodeInventory);
		this.mNodeInventoryAmmo = new FPageInventoryContainer(base.Name + ".NodeInventoryAmmo", "Inventory.Inventory.Ammo.Title");
		this.mNodeInventoryAmmo.SetParent(this.mNodeInventory);
		this.mNodeInventoryUpgrades = new FPageInventoryContainer(base.Name + ".NodeInventoryUpgrades", "Inventory.Inventory.Upgrades.Title");
		this.mNodeInventoryUpgrades.SetParent(this.mNodeInventory);
		this.mNodeInventoryQuestItems = new FPageInventoryContainer(base.Name + ".NodeInventoryQuestItems", "Inventory.Inventory.QuestItems.Title");
		this.mNodeInventoryQuestItems.SetParent(this.mNodeInventory);
		// Text is filled by LayoutPageInventory and SelectInventoryItem; wrapping lets long item
		// details span several lines.
		this.mNodeInventoryDetails = new FLabel(base.Name + ".NodeInventoryDetails", "DefaultStyle", string.Empty, 24f, true, true, false);
		this.mNodeInventoryDetails.Wrap = true;
		this.mNodeInventoryDetails.SetParent(this.mNodeInventory);
		this.mNodeHearts = new FNode(base.Name + ".NodeHearts");
		this.mNodeHearts.SetParent(this.mBackground);
		this.mNodeHeartsDetails = new FLabel(base.Name + ".NodeHeartsDetails", "DefaultStyle", FLoc.GetString("Inventory.Hearts.Details", false), 24f, true, true, false);
		this.mNodeHeartsDetails.Wrap = true;
		this.mNodeHeartsDetails.SetParent(this.mNodeHearts);
		this.mNodeHeartsGrid = new FUIScrollListGrid(base.Name + ".NodeHeartsGrid", Vector2.zero, Vector2.zero, false);
		this.mNodeHeartsGrid.GridMargin = new Vector2(16f, 0f);
		this.mNodeHeartsGrid.SetParent(this.mNodeHearts);
		this.mNodeGnomes = new FNode(base.Name + ".NodeGnomes");
		this.mNodeGnomes.SetParent(this.mBackground);
		this.mNodeGnomesDetails = new FLabel(base.Name + ".NodeGnomesDetails", "DefaultStyle", FLoc.GetString("Inventory.Gnomes.Details", false), 24f, true, true, false);
		this.mNodeGnomesDetails.Wrap = true;
		this.mNodeGnomesDetails.SetParent(this.mNodeGnomes);
		this.mNodeGnomesGrid = new FUIScrollListGrid(base.Name + ".NodeGnomesGrid", Vector2.zero, Vector2.zero, false);
		this.mNodeGnomesGrid.SetParent(this.mNodeGnomes);
		this.mNodeWaffles = new FNode(base.Name + ".NodeWaffles");
		this.mNodeWaffles.SetParent(this.mBackground);
		this.mNodeWafflesDetails = new FLabel(base.Name + ".NodeWafflesDetails", "DefaultStyle", FLoc.GetString("Inventory.Waffles.Details", false), 24f, true, true, false);
		this.mNodeWafflesDetails.Wrap = true;
		this.mNodeWafflesDetails.SetParent(this.mNodeWaffles);
		this.mNodeWafflesGrid = new FUIScrollListGrid(base.Name + ".NodeWafflesGrid", Vector2.zero, Vector2.zero, false);
		this.mNodeWafflesGrid.SetParent(this.mNodeWaffles);
		// The film grid gets no details label of its own; UpdateFilmStatus writes into
		// mNodeWafflesDetails.
		this.mNodeFilmGrid = new FUIScrollListGrid(base.Name + ".NodeFilmGrid", Vector2.zero, Vector2.zero, false);
		this.mNodeFilmGrid.SetParent(this.mNodeWaffles);
	}

	/// <summary>
	/// Greying every tab before the switch ensures only the active tab ends up red and on top,
	/// whichever tab was active before.
	/// </summary>
	public override void LayoutPage()
	{
		base.LayoutPage();
		// Splits the background width into four tab slots. For width 1000, tabSlotWidth is 250:
		// each tab is 234x64 and the X offsets are -372, -124, 124 and 372. The ±1 and ±3 pull the
		// outer tabs slightly inward.
		float tabSlotWidth = this.mBackgroundSize.x / 4f;
		Vector2 tabSize = new Vector2(tabSlotWidth - 16f, 64f);
		this.mInventoryButton.DockOutside(this.mBackground, OuterDock.UpLeft, tabSize, -tabSlotWidth / 2f - tabSlotWidth + 3f, -15f);
		this.mHeartsButton.DockOutside(this.mBackground, OuterDock.UpLeft, tabSize, -tabSlotWidth / 2f + 1f, -15f);
		this.mGnomesButton.DockOutside(this.mBackground, OuterDock.UpLeft, tabSize, tabSlotWidth / 2f - 1f, -15f);
		this.mWafflesButton.DockOutside(this.mBackground, OuterDock.UpLeft, tabSize, tabSlotWidth / 2f + tabSlotWidth - 3f, -15f);
		this.mInventoryButton.MoveToBottom();
		this.mInventoryButton.SetForegroundColor(Color.grey);
		this.mGnomesButton.MoveToBottom();
		this.mGnomesButton.SetForegroundColor(Color.grey);
		this.mHeartsButton.MoveToBottom();
		this.mHeartsButton.SetForegroundColor(Color.grey);
		this.mWafflesButton.MoveToBottom();
		this.mWafflesButton.SetForegroundColor(Color.grey);
		// Runs after the four tab calls, so the collider is the last of these nodes moved to the
		// bottom.
		this.mDialogCollider.MoveToBottom();
		switch (this.mMode)
		{
		case FPageInventory.Modes.Inventory:
			this.LayoutPageInventory();
			this.mInventoryButton.MoveToTop();
			this.mInventoryButton.SetForegroundColor(Color.red);
			break;
		case FPageInventory.Modes.Hearts:
			this.LayoutPageHearts();
			this.mHeartsButton.MoveToTop();
			this.mHeartsButton.SetForegroundColor(Color.red);
			break;
		case FPageInventory.Modes.Gnomes:
			this.LayoutPageGnomes();
			this.mGnomesButton.MoveToTop();
			this.mGnomesButton.SetForegroundColor(Color.red);
			break;
		case FPageInventory.Modes.Waffles:
			this.LayoutPageWaffles();
			this.mWafflesButton.MoveToTop();
			this.mWafflesButton.SetForegroundColor(Color.red);
			break;
		}
	}

	/// <summary>
	/// Rebuilds all four containers from current player data on every call. Tools and ammo share
	/// the top row, upgrades sit below tools, quest items sit below upgrades, and the details label
	/// docks at the top.
	/// </summary>
	protected void LayoutPageInventory()
	{
		this.mTitle.Text = FLoc.GetString("Inventory.Inventory.Title", false);
		this.mNodeInventory.SetParent(this.mBackground);
		this.mNodeHearts.Unparent();
		this.mNodeGnomes.Unparent();
		this.mNodeWaffles.Unparent();
		this.mNodeInventory.DockInside(this.mBackground, InnerDock.Center, this.mContentSize, 0f, this.mBorderMargin);
		Vector2 itemSize = new Vector2(80f, 80f);
		// Tools take five sixths of the content width minus one margin, and ammo takes the rest
		// minus another margin. With content width 900 and margin 20, tools are 730 wide and ammo
		// 150.
		Vector2 toolsSize = new Vector2(this.mContentSize.x / 6f * 5f - this.mBorderMargin, 96f);
		Vector2 toolsTitleSize = new Vector2(128f, 36f);
		Vector2 ammoSize = new Vector2(this.mContentSize.x - toolsSize.x - this.mBorderMargin, 96f);
		Vector2 ammoTitleSize = new Vector2(110f, 36f);
		Vector2 upgradesSize = new Vector2(this.mContentSize.x, 96f);
		Vector2 upgradesTitleSize = new Vector2(160f, 36f);
		Vector2 questItemsSize = new Vector2(this.mContentSize.x, 96f);
		Vector2 questItemsTitleSize = new Vector2(200f, 36f);
		List<FUIScrollListItem> toolItems = new List<FUIScrollListItem>();
		// Counts only added items, so skipped collectibles leave no gaps in the slot indices.
		int index = 0;
		foreach (string collectibleName in FApp.PlayerStats.Collectibles)
		{
			FProtoCollectible protoCollectible = FApp.ProtoCollectibleManager.GetProtoCollectible(collectibleName);
			// Skips names with no prototype and any collectible that is not a tool.
			if (protoCollectible == null || protoCollectible.Type != FProtoCollectible.Types.Tool)
			{
				continue;
			}
			string details = FLoc.GetString("Tool." + collectibleName + ".Details", false);
			toolItems.Add(new FUIInventoryItem(index, collectibleName + "_ToolIcon.png", FLoc.GetString("Tool." + collectibleName + ".Label", false), details, new Action<string>(this.SelectInventoryItem)));
			index++;
		}
		this.mNodeInventoryTools.DockInside(this.mNodeInventory, InnerDock.Left, toolsSize, 0f, -18f);
		this.mNodeInventoryTools.Layout(toolsSize, new Vector2(toolsSize.x - 16f, toolsSize.y - 16f), toolsTitleSize, itemSize, toolItems);
		List<FUIScrollListItem> ammoItems = new List<FUIScrollListItem>();
		// One ammo slot is considered per unit tagged PlayerCharacter, in the order the manager
		// returns them.
		FProtoUnit[] protoUnitsWithTag = FApp.ProtoUnitManager.GetProtoUnitsWithTag("PlayerCharacter");
		index = 0;
		for (int i = 0; i < protoUnitsWithTag.Length; i++)
		{
			FProtoUnit protoUnit = protoUnitsWithTag[i];
			FProtoWeapon weapon = FApp.ProtoWeaponManager.GetProtoWeapon(protoUnit.Weapon);
			if (weapon == null)
			{
				continue;
			}
			// If the primary weapon uses no ammo resource, the first alternate weapon that does is
			// used. If there is none, the unit is skipped and no slot index is used.
			if (!weapon.HasAmmoResource)
			{
				weapon = null;
				if (protoUnit.AlternateWeapons != null)
				{
					weapon = (from w in from w in protoUnit.AlternateWeapons
					select FApp.ProtoWeaponManager.GetProtoWeapon(w)
                     where w != null && w.HasAmmoResource
                     select w).FirstOrDefault();
				}
				if (weapon == null)
				{
					continue;
				}
			}
			string ammoResource = weapon.AmmoResource;
			int ammoAmount = FApp.PlayerStats.GetAmmoAmount(ammoResource);
			// Locked characters and negative ammo amounts still take a slot, shown with the
			// unknown icon and no text, so the slot count matches the number of characters with an
			// ammo weapon.
			if (protoUnit.CheckUnlockRequirements() && ammoAmount >= 0)
			{
				string ammoDetails = FLoc.GetString(protoUnit.Name + ".Ammo.Details", false);
				ammoItems.Add(new FUIInventoryItem(index, protoUnit.Name + "_Icon_Weapon.png", ammoAmount.ToString(), ammoDetails, new Action<string>(this.SelectInventoryItem)));
			}
			else
			{
				ammoItems.Add(new FUIInventoryItem(index, "InventoryItemUnknown.png", string.Empty, string.Empty, new Action<string>(this.SelectInventoryItem)));
			}
			index++;
		}
		this.mNodeInventoryAmmo.DockInside(this.mNodeInventory, InnerDock.Right, ammoSize, 0f, -18f);
		this.mNodeInventoryAmmo.Layout(ammoSize, new Vector2(ammoSize.x - 16f, ammoSize.y - 16f), ammoTitleSize, itemSize, ammoItems);
		List<FUIScrollListItem> upgradeItems = new List<FUIScrollListItem>();
		index = 0;
		// Same filtering as the tools loop, written as a query, and it keeps the order of
		// PlayerStats.Collectibles.
		List<FProtoCollectible> upgrades = (from c in FApp.PlayerStats.Collectibles
		select FApp.ProtoCollectibleManager.GetProtoCollectible(c) into col
		where col != null && col.Type == FProtoCollectible.Types.CharacterUpgrade
		select col).ToList<FProtoCollectible>();
		foreach (FProtoCollectible upgrade in upgrades)
		{
			string upgradeDetails = FLoc.GetString("Upgrade." + upgrade.Name + ".Details", false);
			upgradeItems.Add(new FUIInventoryItem(index, upgrade.Name + "_Icon.png", string.Empty, upgradeDetails, new Action<string>(this.SelectInventoryItem)));
			index++;
		}
		// Placed from the tools container rather than the inventory node, so the upgrades row
		// follows the tools row. The quest row is chained the same way from upgrades.
		this.mNodeInventoryUpgrades.DockOutside(this.mNodeInventoryTools, OuterDock.RightDown, upgradesSize, 0f, -this.mBorderMargin);
		this.mNodeInventoryUpgrades.Layout(upgradesSize, new Vector2(upgradesSize.x - 16f, upgradesSize.y - 16f), upgradesTitleSize, itemSize, upgradeItems);
		List<FUIScrollListItem> questItems = new List<FUIScrollListItem>();
		index = 0;
		List<FProtoCollectible> questCollectibles = (from c in FApp.PlayerStats.Collectibles
		select FApp.ProtoCollectibleManager.GetProtoCollectible(c) into col
		where col != null && col.Type == FProtoCollectible.Types.QuestItem
		select col).ToList<FProtoCollectible>();
		// The inner area is the row minus 16 on each axis. maxQuestItems is how many 80-wide items
		// fit: width 900 gives floor(884 / 80) = 11.
		Vector2 totalSize = new Vector2(questItemsSize.x - 16f, questItemsSize.y - 16f);
		int maxQuestItems = Mathf.FloorToInt(totalSize.x / itemSize.x);
		foreach (FProtoCollectible questCollectible in questCollectibles)
		{
			// Stops once the row is full. Collectibles that fail the checks below do not count
			// toward the limit.
			if (index >= maxQuestItems)
			{
				break;
			}
			// A slot is shown for the quest that requires this item, not for the item itself.
			// Items with no such quest are skipped.
			FProtoQuest protoQuestRequiresItemDBID = FApp.ProtoQuestManager.GetProtoQuestRequiresItemDBID(questCollectible.DBID);
			if (protoQuestRequiresItemDBID != null)
			{
				// Only quests that pass CanCompleteQuest with false and have a valid icon are
				// added. UpdateQuestItems later calls the same check with true.
				if (FApp.PlayerStats.CanCompleteQuest(protoQuestRequiresItemDBID.DBID, false) && FCoreUtil.Valid(protoQuestRequiresItemDBID.Icon))
				{
					questItems.Add(new FUIInventoryQuestItem(index, protoQuestRequiresItemDBID.DBID, protoQuestRequiresItemDBID.Icon, string.Empty, protoQuestRequiresItemDBID.Details, new Action<string>(this.SelectInventoryItem)));
					index++;
				}
			}
		}
		this.mNodeInventoryQuestItems.DockOutside(this.mNodeInventoryUpgrades, OuterDock.RightDown, questItemsSize, 0f, -this.mBorderMargin);
		this.mNodeInventoryQuestItems.Layout(questItemsSize, totalSize, questItemsTitleSize, itemSize, questItems);
		// Runs after the quest container's Layout call, so it refreshes the status of the items
		// just laid out.
		this.UpdateQuestItems();
		this.mNodeInventoryDetails.DockInside(this.mNodeInventory, InnerDock.Up, new Vector2(this.mContentSize.x - this.mCloseButtonSize.x - this.mBorderMargin, 96f), 0f, -16f);
		this.mNodeInventoryDetails.Text = this.mSelectedInventoryItemDetails;
	}

	/// <summary>
	/// Walks the quest container's grid items and skips any that are not FUIInventoryQuestItem.
	/// </summary>
	protected void UpdateQuestItems()
	{
		foreach (FUIScrollListItem gridItem in this.mNodeInventoryQuestItems.GridItems)
		{
			FUIInventoryQuestItem questItem = gridItem as FUIInventoryQuestItem;
			if (questItem != null)
			{
				questItem.UpdateStatus(FApp.PlayerStats.CanCompleteQuest(questItem.DBID, true));
			}
		}
	}

	/// <summary>
	/// Callback given to every inventory item. It receives the item's details string and shows it
	/// in the label.
	/// </summary>
	public void SelectInventoryItem(string details)
	{
		this.mNodeInventoryDetails.Text = details;
	}

	/// <summary>
	/// Shows owned heart pieces against the number of heart-piece prototypes, for example 3 owned
	/// of 12 formats the details with {3, 12}.
	/// </summary>
	protected void LayoutPageHearts()
	{
		this.mTitle.Text = FLoc.GetString("Inventory.Hearts.Title", false);
		this.mNodeHearts.SetParent(this.mBackground);
		this.mNodeInventory.Unparent();
		this.mNodeGnomes.Unparent();
		this.mNodeWaffles.Unparent();
		this.mNodeHearts.DockInside(this.mBackground, InnerDock.Center, this.mContentSize, 0f, this.mBorderMargin);
		int numberProtoCollectibleOfType = FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.HeartPiece);
		int numberHeartPieceCollectibles = FApp.PlayerStats.GetNumberHeartPieceCollectibles();
		this.mNodeHeartsDetails.Text = FLoc.Format("Inventory.Hearts.Details", new object[]
		{
			numberHeartPieceCollectibles,
			numberProtoCollectibleOfType
		});
		this.mNodeHeartsDetails.DockInside(this.mNodeHearts, InnerDock.Up, new Vector2(this.mContentSize.x - this.mCloseButtonSize.x - this.mBorderMargin, 96f), 0f, 0f);
		Vector2 gridSize = new Vector2(this.mContentSize.x, this.mContentSize.y - 96f);
		Vector2 itemSize = new Vector2(96f, 96f);
		this.mNodeHeartsGrid.DockInside(this.mNodeHearts, InnerDock.Down, gridSize, 0f, 0f);
		// The first visit clears and sizes the grid, then adds one item per heart-piece prototype.
		// Later visits only refresh ownership, which assumes the prototype count has not grown
		// since the fill, because items are indexed by position.
		if (!this.mNodeHeartsGridFilled)
		{
			this.mNodeHeartsGrid.RemoveItems(true);
			this.mNodeHeartsGrid.UpdateSizes(gridSize, itemSize);
			for (int i = 0; i < numberProtoCollectibleOfType; i++)
			{
				// Heart piece i is collectible 100 + i, so slot 0 checks 100 and slot 5 checks
				// 105.
				bool curHas = FApp.PlayerStats.HasCollectible(100 + i);
				FUIHeartPieceItem heartPieceItem = new FUIHeartPieceItem(i, curHas);
				this.mNodeHeartsGrid.AddItem(heartPieceItem);
				this.mNodeHeartsGridItems.Add(heartPieceItem);
			}
			this.mNodeHeartsGrid.LayoutListContents();
			this.mNodeHeartsGridFilled = true;
		}
		else
		{
			for (int j = 0; j < numberProtoCollectibleOfType; j++)
			{
				bool curHas = FApp.PlayerStats.HasCollectible(100 + j);
				this.mNodeHeartsGridItems[j].UpdateStatus(curHas);
			}
		}
	}

	/// <summary>
	/// Gnome grid width is fixed at six 96-wide items (576) instead of the content width, so a row
	/// holds six gnomes.
	/// </summary>
	protected void LayoutPageGnomes()
	{
		this.mTitle.Text = FLoc.GetString("Inventory.Gnomes.Title", false);
		this.mNodeGnomes.SetParent(this.mBackground);
		this.mNodeInventory.Unparent();
		this.mNodeHearts.Unparent();
		this.mNodeWaffles.Unparent();
		this.mNodeGnomes.DockInside(this.mBackground, InnerDock.Center, this.mContentSize, 0f, this.mBorderMargin);
		int numberProtoCollectibleOfType = FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.Gnome);
		this.mNodeGnomesDetails.DockInside(this.mNodeGnomes, InnerDock.Up, new Vector2(this.mContentSize.x - this.mCloseButtonSize.x - this.mBorderMargin, 96f), 0f, 0f);
		Vector2 itemSize = new Vector2(96f, 96f);
		Vector2 gridSize = new Vector2(itemSize.x * 6f, this.mContentSize.y - 96f);
		this.mNodeGnomesGrid.DockInside(this.mNodeGnomes, InnerDock.Down, gridSize, 0f, 0f);
		if (!this.mNodeGnomesGridFilled)
		{
			this.mNodeGnomesGrid.RemoveItems(true);
			this.mNodeGnomesGrid.UpdateSizes(gridSize, itemSize);
			for (int i = 0; i < numberProtoCollectibleOfType; i++)
			{
				FUIGnomeItem gnomeItem = new FUIGnomeItem(i, false, false, new Action<int>(this.SelectGnomeIndex));
				this.mNodeGnomesGrid.AddItem(gnomeItem);
				this.mNodeGnomesGridItems.Add(gnomeItem);
			}
			this.mNodeGnomesGrid.LayoutListContents();
			this.mNodeGnomesGridFilled = true;
		}
		// Runs on both the first fill and later visits, so ownership and the current selection are
		// refreshed on every layout.
		this.UpdateGnomeStatus();
	}

	/// <summary>
	/// Resets the label to default text when nothing is selected. Gnome slot i maps to collectible
	/// i with no offset, and the selected slot's label shows "VisibleName: Details" when its
	/// prototype exists.
	/// </summary>
	protected void UpdateGnomeStatus()
	{
		if (this.mSelectedGnomeIndex < 0)
		{
			this.mNodeGnomesDetails.Text = FLoc.GetString("Inventory.Gnomes.Details", false);
		}
		int numberProtoCollectibleOfType = FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.Gnome);
		for (int i = 0; i < numberProtoCollectibleOfType; i++)
		{
			bool curHas = FApp.PlayerStats.HasCollectible(i);
			bool curSelected = false;
			if (this.mSelectedGnomeIndex == i)
			{
				curSelected = true;
				FProtoCollectible protoCollectibleByDBID = FApp.ProtoCollectibleManager.GetProtoCollectibleByDBID(i);
				if (protoCollectibleByDBID != null)
				{
					this.mNodeGnomesDetails.Text = protoCollectibleByDBID.VisibleName + ": " + protoCollectibleByDBID.Details;
				}
			}
			// Assumes the grid list has at least as many items as the current gnome prototype
			// count, since it is indexed by i.
			this.mNodeGnomesGridItems[i].UpdateStatus(curHas, curSelected);
		}
	}

	/// <summary>
	/// Callback from each gnome item. The selection persists across tab switches and is reset only
	/// by HandleAddedToStage.
	/// </summary>
	public void SelectGnomeIndex(int index)
	{
		this.mSelectedGnomeIndex = index;
		this.UpdateGnomeStatus();
	}

	/// <summary>
	/// Splits the content area into two equal halves, waffles on the left and film on the right.
	/// Content width 900 and margin 20 give each grid 430.
	/// </summary>
	protected void LayoutPageWaffles()
	{
		this.mTitle.Text = FLoc.GetString("Inventory.Waffles.Title", false);
		this.mNodeWaffles.SetParent(this.mBackground);
		this.mNodeInventory.Unparent();
		this.mNodeHearts.Unparent();
		this.mNodeGnomes.Unparent();
		this.mNodeWaffles.DockInside(this.mBackground, InnerDock.Center, this.mContentSize, 0f, this.mBorderMargin);
		int numberProtoCollectibleOfType = FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.Eggo);
		this.mNodeWafflesDetails.DockInside(this.mNodeWaffles, InnerDock.Up, new Vector2(this.mContentSize.x - this.mCloseButtonSize.x - this.mBorderMargin, 96f), 0f, 0f);
		// Waffle and film selections are cleared on every visit to this tab, so the shared label
		// starts with the default text.
		this.mSelectedWaffleIndex = -1;
		Vector2 gridSize = new Vector2(this.mContentSize.x / 2f - this.mBorderMargin, this.mContentSize.y - 96f);
		Vector2 itemSize = new Vector2(96f, 96f);
		this.mNodeWafflesGrid.DockInside(this.mNodeWaffles, InnerDock.Left, gridSize, 0f, 0f);
		if (!this.mNodeWafflesGridFilled)
		{
			this.mNodeWafflesGrid.RemoveItems(true);
			this.mNodeWafflesGrid.UpdateSizes(gridSize, itemSize);
			for (int i = 0; i < numberProtoCollectibleOfType; i++)
			{
				FUIWaffleItem waffleItem = new FUIWaffleItem(i, false, false, new Action<int>(this.SelectWaffleIndex));
				this.mNodeWafflesGrid.AddItem(waffleItem);
				this.mNodeWafflesGridItems.Add(waffleItem);
			}
			this.mNodeWafflesGrid.LayoutListContents();
			this.mNodeWafflesGridFilled = true;
		}
		// The waffle grid is refreshed before the film grid; with both selections at -1, each
		// writes the default text to the shared label.
		this.UpdateWaffleStatus();
		this.mSelectedFilmIndex = -1;
		this.mNodeFilmGrid.DockInside(this.mNodeWaffles, InnerDock.Right, gridSize, 0f, 0f);
		if (!this.mNodeFilmGridFilled)
		{
			this.mNodeFilmGrid.RemoveItems(true);
			this.mNodeFilmGrid.UpdateSizes(gridSize, itemSize);
			// The film count is queried again on each loop pass rather than stored once.
			for (int j = 0; j < FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.Film); j++)
			{
				FUIFilmItem filmItem = new FUIFilmItem(j, false, false, new Action<int>(this.SelectFilmIndex));
				this.mNodeFilmGrid.AddItem(filmItem);
				this.mNodeFilmGridItems.Add(filmItem);
			}
			this.mNodeFilmGrid.LayoutListContents();
			this.mNodeFilmGridFilled = true;
		}
		this.UpdateFilmStatus();
	}

	/// <summary>
	/// Waffle slot i is collectible 200 + i and uses the Eggo prototype type for its count. The
	/// selected slot writes its name and details into the shared label.
	/// </summary>
	protected void UpdateWaffleStatus()
	{
		if (this.mSelectedWaffleIndex < 0)
		{
			this.mNodeWafflesDetails.Text = FLoc.GetString("Inventory.Waffles.Details", false);
		}
		int numberProtoCollectibleOfType = FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.Eggo);
		for (int i = 0; i < numberProtoCollectibleOfType; i++)
		{
			bool curHas = FApp.PlayerStats.HasCollectible(200 + i);
			bool curSelected = false;
			if (this.mSelectedWaffleIndex == i)
			{
				curSelected = true;
				FProtoCollectible protoCollectibleByDBID = FApp.ProtoCollectibleManager.GetProtoCollectibleByDBID(200 + i);
				if (protoCollectibleByDBID != null)
				{
					this.mNodeWafflesDetails.Text = protoCollectibleByDBID.VisibleName + ": " + protoCollectibleByDBID.Details;
				}
			}
			this.mNodeWafflesGridItems[i].UpdateStatus(curHas, curSelected);
		}
	}

	/// <summary>
	/// Film slot i is collectible 300 + i. It writes into the waffle details label because the film
	/// grid has none of its own.
	/// </summary>
	protected void UpdateFilmStatus()
	{
		if (this.mSelectedFilmIndex < 0)
		{
			this.mNodeWafflesDetails.Text = FLoc.GetString("Inventory.Waffles.Details", false);
		}
		int numberProtoCollectibleOfType = FApp.ProtoCollectibleManager.GetNumberProtoCollectibleOfType(FProtoCollectible.Types.Film);
		for (int i = 0; i < numberProtoCollectibleOfType; i++)
		{
			bool curHas = FApp.PlayerStats.HasCollectible(300 + i);
			bool curSelected = false;
			if (this.mSelectedFilmIndex == i)
			{
				curSelected = true;
				FProtoCollectible protoCollectibleByDBID = FApp.ProtoCollectibleManager.GetProtoCollectibleByDBID(300 + i);
				if (protoCollectibleByDBID != null)
				{
					this.mNodeWafflesDetails.Text = protoCollectibleByDBID.VisibleName + ": " + protoCollectibleByDBID.Details;
				}
			}
			this.mNodeFilmGridItems[i].UpdateStatus(curHas, curSelected);
		}
	}

	/// <summary>
	/// Clears the film selection before setting the waffle. UpdateFilmStatus with -1 writes the
	/// default text, which UpdateWaffleStatus then replaces with the chosen waffle's text. In the
	/// reverse order the default text would win.
	/// </summary>
	public void SelectWaffleIndex(int index)
	{
		this.mSelectedFilmIndex = -1;
		this.UpdateFilmStatus();
		this.mSelectedWaffleIndex = index;
		this.UpdateWaffleStatus();
	}

	/// <summary>
	/// Mirror of SelectWaffleIndex: the waffle side is cleared first so the film text is written
	/// last and stays visible.
	/// </summary>
	public void SelectFilmIndex(int index)
	{
		this.mSelectedWaffleIndex = -1;
		this.UpdateWaffleStatus();
		this.mSelectedFilmIndex = index;
		this.UpdateFilmStatus();
	}

	/// <summary>
	/// Resets the mode and the inventory, gnome and waffle selections before the base handler runs
	/// and the page is laid out. Grid fill flags are kept, so grids built in an earlier opening are
	/// reused.
	/// </summary>
	public override void HandleAddedToStage()
	{
		this.mMode = FPageInventory.Modes.Inventory;
		this.mSelectedInventoryItemDetails = string.Empty;
		this.mSelectedGnomeIndex = -1;
		this.mSelectedWaffleIndex = -1;
		base.HandleAddedToStage();
		FApp.SoundManager.PlaySoundSet("UI.Inventory.Open");
		this.LayoutPage();
	}

	/// <summary>
	/// Plays the close sound after the base handler has run.
	/// </summary>
	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		FApp.SoundManager.PlaySoundSet("UI.Inventory.Close");
	}

	/// <summary>
	/// Each tab handler plays the button sound, sets the mode and relays the whole page, which also
	/// re-highlights the tabs.
	/// </summary>
	protected void HandleInventoryButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		this.mMode = FPageInventory.Modes.Inventory;
		this.LayoutPage();
	}

	protected void HandleGnomesButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		this.mMode = FPageInventory.Modes.Gnomes;
		this.LayoutPage();
	}

	protected void HandleHeartsButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		this.mMode = FPageInventory.Modes.Hearts;
		this.LayoutPage();
	}

	protected void HandleWafflesButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		this.mMode = FPageInventory.Modes.Waffles;
		this.LayoutPage();
	}

	/// <summary>
	/// Advances through Inventory, Hearts, Gnomes and Waffles, then wraps from Waffles back to
	/// Inventory. For example Hearts goes to Gnomes.
	/// </summary>
	protected void HandleNextButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		if (this.mMode >= FPageInventory.Modes.Waffles)
		{
			this.mMode = FPageInventory.Modes.Inventory;
		}
		else
		{
			this.mMode++;
		}
		this.LayoutPage();
	}

	/// <summary>
	/// Steps backward and wraps from Inventory to Waffles. Because None is below Inventory, None
	/// also goes to Waffles.
	/// </summary>
	protected void HandlePrevButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		if (this.mMode <= FPageInventory.Modes.Inventory)
		{
			this.mMode = FPageInventory.Modes.Waffles;
		}
		else
		{
			this.mMode--;
		}
		this.LayoutPage();
	}
}
