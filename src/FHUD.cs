/*
 * A Unity component that owns the UI page stack. Start builds the reusable pages, and
 * push/pop/remove methods keep mPageStack and the children of mUIStage in the same order, then
 * recompute which pages are darkened. Each frame, Update collects input handlers and lets pages
 * handle input from the top down until one consumes it or a modal page is reached. It then runs
 * registered per-frame callbacks and debug key shortcuts. The touch manager gets a priority list
 * of touchables built by a depth-first walk of every open page, while dialog helpers build
 * FPageOkDialog instances and push them. Level loading runs as a coroutine guarded by mIsLoading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FHUD : MonoBehaviour
{
	/// <summary>
	/// Stage that pushed pages are parented to. It is assigned in Start, so the push and pop
	/// methods rely on Start having run.
	/// </summary>
	protected FStage mUIStage;
	/// <summary>
	/// Stage for the debug page; CreateDebugPages creates nothing if Futile returns null for it.
	/// </summary>
	protected FStage mDebugStage;

	/// <summary>
	/// Becomes true only at the end of Start, after pages are built and the resize and touch hooks
	/// are installed.
	/// </summary>
	protected bool mInitialized = false;

	/// <summary>
	/// Single rain effect node shared by MakeItRain and StopRain; null when no rain exists.
	/// </summary>
	protected FNode mRainFX;

	/// <summary>
	/// Open pages in order: index 0 is the bottom and the last entry is the top page. The push and
	/// pop methods keep this order matching the children order on mUIStage.
	/// </summary>
	protected List<FUIPage> mPageStack = new List<FUIPage>();

	/// <summary>
	/// Refilled each frame by HandleInput through GetOrderedList, reusing one list instead of
	/// allocating per frame.
	/// </summary>
	protected List<FInputHandlerInterface> mInputHandlerOrderedList = new List<FInputHandlerInterface>(64);

	/// <summary>
	/// These pages are built once in CreateUIPages (PageDebug in CreateDebugPages) and then pushed
	/// and popped as needed.
	/// </summary>
	public FPageLegendWorld PageLegendWorld { get; set; }
	public FPageLegendMainMenu PageLegendMainMenu { get; set; }
	public FPageCharacterPicker PageCharacterPicker { get; set; }
	public FPageInventory PageInventory { get; set; }
	public FPagePause PagePause { get; set; }
	public FPageDebug PageDebug { get; set; }
	public FPageLoad PageLoad { get; set; }
	public FPageKeyboard PageKeyboard { get; set; }
	public FPageBugReport PageBugReport { get; set; }
	public FPageWorldMap PageWorldMap { get; set; }
	public FPageSaveSlots PageSaveSlots { get; set; }
	public FPageDungeonComplete PageDungeonComplete { get; set; }
	public FPageGameModeChoice PageGameModeChoice { get; set; }
	public FPageTheaterWorld PageTheaterWorld { get; set; }
	public FPagePregameOptions PagePregameOptions { get; set; }
	public FPageAbout PageAbout { get; set; }
	public FPageLegal PageLegal { get; set; }
	public FPageLoadingScreen PageLoadingScreen { get; set; }


	/// <summary>
	/// Last entry of mPageStack, or null when the stack is empty.
	/// </summary>
	public FUIPage TopPage
	{
		get
		{
			if (mPageStack == null || mPageStack.Count <= 0)
			{
				return null;
			}
			return mPageStack[mPageStack.Count-1];
		}
	}

	/// <summary>
	/// True when page is anywhere in the stack, not only on top.
	/// </summary>
	public bool PageOpen(FUIPage page)
	{
		return mPageStack.Contains(page);
	}

	/// <summary>
	/// Exposes the live list, not a copy; changing it directly skips the stage updates and
	/// SyncDarken done by the push and pop methods.
	/// </summary>
	public List<FUIPage> PageStack
	{
		get
		{
			return mPageStack;
		}
	}

	/// <summary>
	/// Set by LoadLevel and cleared at the end of LoadLevelInternal; while set, further LoadLevel
	/// calls are skipped.
	/// </summary>
	protected bool mIsLoading;
	public bool IsLoading
	{
		get
		{
			return mIsLoading;
		}
	}


	public FStage UIStage
	{
		get { return mUIStage; }
	}

	public bool Initialized
	{
		get { return mInitialized; }
	}

	public bool Landscape
	{
		get
		{
			return Futile.Screen.IsLandscape;
		}
	}

	public bool Portrait
	{
		get
		{
			return Futile.Screen.IsPortrait;
		}
	}

	/// <summary>
	/// These read Unity's Input.GetKey, so they reflect key state for the current frame.
	/// </summary>
	public bool IsCommandDown
	{
		get { return Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand); }
	}

	public bool IsShiftDown
	{
		get { return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); }
	}

	public bool IsLeftShiftDown
	{
		get { return Input.GetKey(KeyCode.LeftShift); }
	}

	public bool IsRightShiftDown
	{
		get { return Input.GetKey(KeyCode.RightShift); }
	}

	public bool IsControlDown
	{
		get { return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl); }
	}

	public bool IsLeftControlDown
	{
		get { return Input.GetKey(KeyCode.LeftControl); }
	}

	public bool IsRightControlDown
	{
		get { return Input.GetKey(KeyCode.RightControl); }
	}

	public bool IsAltDown
	{
		get { return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt); }
	}

	/// <summary>
	/// True when any of Shift, Control or Command is held.
	/// </summary>
	public bool IsMultiSelectModifierDown
	{
		get { return IsShiftDown || IsControlDown || IsCommandDown; }
	}

	/// <summary>
	/// This class only clears these record lists, at each successful level load in
	/// LoadLevelInternal.
	/// </summary>
	protected List<string> mShownDialogs = new List<string>();
	public List<string> ShownDialogs
	{
		get { return mShownDialogs; }
	}
	
	protected List<string> mClosedDialogs = new List<string>();
	public List<string> ClosedDialogs
	{
		get { return mClosedDialogs; }
	}

	protected List<string> mCompletedCameraMoves = new List<string>();
	public List<string> CompletedCameraMoves
	{
		get { return mCompletedCameraMoves; }
	}

	/// <summary>
	/// Hooks FUIButton.TopHudPage to GetTopPageAsNode before Start runs, so buttons can query the
	/// current top page.
	/// </summary>
	private void Awake()
	{
		mInitialized = false;

		FUIButton.TopHudPage = GetTopPageAsNode;
	}

	/// <summary>
	/// Delegate target for FUIButton.TopHudPage; returns TopPage as an FNode, so null when no page
	/// is open.
	/// </summary>
	public FNode GetTopPageAsNode()
	{
		return TopPage;
	}

	/// <summary>
	/// Order matters: the stages are fetched first because CreateDebugPages needs mDebugStage and
	/// ShowFPS goes through PageDebug; the touch priority hook is installed last.
	/// </summary>
	private void Start()
	{
		FLog.UnityLog("FHUD.Start");

		mUIStage = Futile.GetStage("UI");
		mDebugStage = Futile.GetStage("Debug");

		CreateUIPages();
		CreateDebugPages();
		ShowFPS(false);

		// Need to relayout page whenever screen is rotated.
		Futile.Screen.AddSignalResize(RelayoutStackedPages);

		mInitialized = true;
		
		// The touch manager calls back into the FSingleTouchableInterface overload of
		// GetOrderedList to get its priority order.
		Futile.TouchManager.OnGetPriorityList = GetOrderedList;
	}

	/// <summary>
	/// Resize callback that re-lays out every open page from bottom to top; pages not in the stack
	/// get laid out again when pushed, since PushPage calls LayoutPage.
	/// </summary>
	private void RelayoutStackedPages()
	{
		for (var i = 0; i < mPageStack.Count; i++) {
			mPageStack[i].LayoutPage();
		}
	}
	
	/// <summary>
	/// Builds each persistent page and lays it out once. None is pushed here, so the stack stays
	/// empty after the Clear.
	/// </summary>
	protected void CreateUIPages()
	{
		mPageStack.Clear();

		PageLegendMainMenu = new FPageLegendMainMenu("PageMainMenu");
		PageLegendMainMenu.LayoutPage();
		
		PageLegendWorld = new FPageLegendWorld("PageLegendWorld");
		PageLegendWorld.LayoutPage();

		PageCharacterPicker = new FPageCharacterPicker("PageCharacterPicker");
		PageCharacterPicker.LayoutPage();

		PageInventory = new FPageInventory("PageInventory");
		PageInventory.LayoutPage();

		PagePause = new FPagePause("Pause");
		PagePause.LayoutPage();

		PageBugReport = new FPageBugReport("PageBugReport");
		PageBugReport.LayoutPage();

		PageWorldMap = new FPageWorldMap("PageWorldMap");
		PageWorldMap.LayoutPage();

		PageSaveSlots = new FPageSaveSlots("PageSaveSlots");
		PageSaveSlots.LayoutPage();

		PageDungeonComplete = new FPageDungeonComplete("PageDungeonComplete");
		PageDungeonComplete.LayoutPage();

		PageGameModeChoice = new FPageGameModeChoice("PageGameModeChoice");
		PageGameModeChoice.LayoutPage();

		PageTheaterWorld = new FPageTheaterWorld("PageTheaterWorld");
		PageTheaterWorld.LayoutPage();

		PagePregameOptions = new FPagePregameOptions("PagePregameOptions");
		PagePregameOptions.LayoutPage();

		PageAbout = new FPageAbout("PageAbout");
		PageAbout.LayoutPage();

		PageLoadingScreen = new FPageLoadingScreen("PageLoadingScreen");
		PageLoadingScreen.LayoutPage();

		PageLoad = new FPageLoad("PageLoad");
		PageLoad.LayoutPage();

		// Setup keyboard, others
		PageKeyboard = new FPageKeyboard();
		PageKeyboard.LayoutPage();

		// Routes Futile's app keyboard requests to PageKeyboard; the lambda reads the property
		// when called, not when assigned.
		Futile.Instance.OpenAppKeyboard = (onFinishCallback, keyboardOptions, text, placeholderText) => {
			PageKeyboard.OpenKeyboard(onFinishCallback, keyboardOptions, text, placeholderText);
		};
	}

	/// <summary>
	/// The debug page goes on its own stage, outside mPageStack, so push, pop and darkening never
	/// touch it.
	/// </summary>
	protected void CreateDebugPages()
	{
		if (mDebugStage != null)
		{
			PageDebug = new FPageDebug("Debug");
			PageDebug.SetParent(mDebugStage);
			PageDebug.LayoutPage();
		}
	}

	/**
	 * Push a page onto the UI stack.
	 * @returns Return true if the page was pushed or return false if the page is already in the stack.
	 */
	public bool PushPage(FUIPage page, bool doTransition = true, bool alreadyInStackOk = false)
	{
		// A null page returns false without logging, unlike the duplicate case below.
		if (page == null)
		{
			return false;
		}

		if (mPageStack.Contains(page))
		{
			// With alreadyInStackOk, pushing an open page counts as success and a requested
			// transition is forced to completion instead of restarting. ShowLoadScreen relies on
			// this when called while PageLoad is already shown.
			if (alreadyInStackOk) {
				if (doTransition) {
					page.ForceTransitionComplete();
				}
				return true;
			}

			FLog.UnityError("Trying to push page '" + page.Name + "', that is already in stack.");
			return false;
		}

		// DoTransition and image preload are set before layout and attachment. The page is added
		// to mPageStack before SyncDarken so it takes part in the dim pass as the new top.
		page.DoTransition = doTransition;
		page.PreloadImages();

		mPageStack.Add(page);
		page.LayoutPage();
		page.SetParent(mUIStage);

		SyncDarken();

		return true;
	}

	/**
	 * Push a page onto the UI stack behind another page (usually to make a pop transition not so noticeable).
	 * @returns Return true if the page was pushed or return false if the page is already in the stack.
	 */
	public bool PushPageUnder(FUIPage page, FUIPage oldPage, bool doTransition = true)
	{
		if (page == null)
		{
			return false;
		}
		if (oldPage == null)
		{
			return false;
		}

		if (mPageStack.Contains(page))
		{
			FLog.UnityError("Trying to push page '" + page.Name + "', that is already in stack.");
			return false;
		}

		if (!mPageStack.Contains(oldPage))
		{
			FLog.UnityError("Trying to push page '" + page.Name + "' under page '" + oldPage.Name + "' that is NOT in stack.");
			return false;
		}

		// Inserting at oldPage's index places page directly below it in the list, and
		// AddChildBefore mirrors that on the stage. For example, stack [A,B,C] with oldPage C
		// becomes [A,B,P,C].
		int index = mPageStack.IndexOf(oldPage);
		if (index < 0)
		{
			return false;
		}

		page.DoTransition = doTransition;
		page.PreloadImages();

		mPageStack.Insert(index, page);
		page.LayoutPage();
		mUIStage.AddChildBefore(page, oldPage);

		SyncDarken();

		return true;
	}

	/**
	 * Pop a speific page from the top of the UI stack.
	 * @returns Return true if the page was successfully popped and false if something went wrong.
	 */
	public bool PopPage(FUIPage page, bool popDown = false)
	{
		// With popDown false, page must be the top, or an error is logged and false returned. With
		// popDown true, every page above it is removed first.
		if (page == null)
		{
			return false;
		}

		if (!mPageStack.Contains(page))
		{
			return false;
		}

		if (!popDown)
		{
			if (mPageStack[mPageStack.Count - 1] != page)
			{
				FLog.UnityError("Trying to pop page '" + page.Name + "', but not top page.");
				return false;
			}
		}
		else
		{
			// Pages above the target are detached from the list and stage here without
			// UnloadImages; only the target page itself gets UnloadImages below.
			while (mPageStack[mPageStack.Count-1] != page)
			{
				FUIPage test = mPageStack[mPageStack.Count-1];
				mPageStack.Remove(test);
				mUIStage.RemoveChild(test);
			}
		}
		page.UnloadImages();
		mPageStack.Remove(page);
		mUIStage.RemoveChild(page);

		SyncDarken();

		return true;
	}

	/**
	 * Removes a page from the UI stack regardless of whether it is on top of the stack or not.
	 * @returns Return true if the page was successfully popped and false if something went wrong.
	 */
	public bool RemovePage(FUIPage page)
	{
		if (page == null)
		{
			return false;
		}

		if (!mPageStack.Contains(page))
		{
			return false;
		}

		page.UnloadImages();
		mPageStack.Remove(page);
		mUIStage.RemoveChild(page);

		SyncDarken();

		return true;
	}

	/// <summary>
	/// Walks from the top down to page, excluding it. With playTransition, those pages only get
	/// TransitionOut and stay in mPageStack here; without it, they are detached, unloaded and
	/// removed at once.
	/// </summary>
	public bool RemovePagesOver(FUIPage page, bool playTransition)
	{
		if (page == null)
		{
			return false;
		}

		if (!mPageStack.Contains(page))
		{
			return false;
		}

		// Walking downward means RemoveAt(i) never shifts the indices still to be visited.
		for(int i=mPageStack.Count-1; i>=0; i--) {
			if (mPageStack[i] == page) {
				break;
			}
			if (playTransition) {
				mPageStack[i].TransitionOut();
			}
			else {
				mUIStage.RemoveChild(mPageStack[i]);
				mPageStack[i].UnloadImages();
				mPageStack.RemoveAt(i);
			}
		}

		SyncDarken();

		return true;
	}

	/**
	 * Removes all pages underneath the specified page except for ignorePage
	 * 
	 * Intended as a final CloseSpot cleanup 
	 */
	public bool RemovePagesUnder(FUIPage page, FUIPage ignorePage)
	{
		if (page == null)
		{
			return false;
		}
		
		if (!mPageStack.Contains(page))
		{
			return false;
		}

		for(int i=0; i<mPageStack.Count; i++) {
			if (mPageStack[i] == page) {
				break;
			}
			if (mPageStack[i] == ignorePage) {
				continue;
			}
			mUIStage.RemoveChild(mPageStack[i]);
			mPageStack[i].UnloadImages();
			mPageStack.RemoveAt(i);
			i--;
		}

		return true;
	}
	
	/**
	 * Remove all pages from the UI stack -- this happens on returning to main menu and across
	 * other major transitions.
	 */
	public void RemoveAllUIPages()
	{
		while (mPageStack.Count > 0)
		{
			int index = mPageStack.Count - 1;

			mPageStack[index].StopAllTransitions();
			mUIStage.RemoveChild(mPageStack[index]);

			mPageStack[index].UnloadImages();

			mPageStack.RemoveAt(index);
		}
	}

	/// <summary>
	/// Pages are refreshed from the top page down.
	/// </summary>
	public void RefreshPages()
	{
		for(int i=mPageStack.Count-1; i>=0; i--) {
			mPageStack[i].Refresh();
		}
	}

	/**
	 * Dim things behind page on the top of stack
	 */
	public void SyncDarken()
	{
		bool dim = false;
		for(int i=mPageStack.Count-1; i>=0; i--) {
			if (dim) {
				mPageStack[i].Darken();
			}
			else {
				mPageStack[i].UnDarken();
			}

			if (mPageStack[i].DarkenLower) {
				dim=true;
			}
		}
		if (FApp.World != null) {
			FApp.World.DimWorld(dim);
		}
	}

	/// <summary>
	/// Two-step use: the caller configures the returned, unpushed picker, then FinishStringPicker
	/// lays it out and pushes it.
	/// </summary>
	public FPageStringPicker StartStringPicker()
	{
		FPageStringPicker p = new FPageStringPicker("StringPickerDialog");
		
		return p;
	}

	public void FinishStringPicker(FPageStringPicker p)
	{
		p.LayoutPage();
		PushPage(p);
	}

	/// <summary>
	/// Each dialog builder follows one order: text, then buttons/model/sprite, SetupFinalize,
	/// transition and back-button settings, and finally PushPage. The dialog is returned so the
	/// caller can keep it, for example to pop it later.
	/// </summary>
	public FPageOkDialog OpenOkDialog(
		string titleText,
		string bodyText,
		Action okPress = null,
		Action returnPress = null,
		Action escapePress = null,
		FUIPage.TransitionStyles transition = FUIPage.TransitionStyles.Fade,
		FPageOkDialog.AndroidBackButtonType androidBackButton = FPageOkDialog.AndroidBackButtonType.Button0)
	{
		// Each call makes a new dialog, so several can stack; CloseOkDialogs pops consecutive ones
		// from the top.
		FPageOkDialog dialog = new FPageOkDialog("OkDialog");
		
		dialog.SetupText(titleText, bodyText, useMarkup:true);
		dialog.SetupSingleButton(FLoc.GetString("OkButton"), 192.0f, okPress, returnPress, escapePress);
		
		dialog.SetupFinalize();
		
		dialog.TransitionStyle = transition;
		dialog.AndroidBackButton = androidBackButton;

		PushPage(dialog);
		
		return dialog;
	}

	/// <summary>
	/// Same as OpenOkDialog except the text is set with useMarkup false.
	/// </summary>
	public FPageOkDialog OpenOkDialogNoMarkup(
		string titleText,
		string bodyText,
		Action okPress = null,
		Action returnPress = null,
		Action escapePress = null,
		FUIPage.TransitionStyles transition = FUIPage.TransitionStyles.Fade,
		FPageOkDialog.AndroidBackButtonType androidBackButton = FPageOkDialog.AndroidBackButtonType.Button0)
	{
		FPageOkDialog dialog = new FPageOkDialog("OkDialog");


		dialog.SetupText(titleText, bodyText, useMarkup:false);
		dialog.SetupSingleButton(FLoc.GetString("OkButton"), 192.0f, okPress, returnPress, escapePress);
		
		dialog.SetupFinalize();
		
		dialog.TransitionStyle = transition;
		dialog.AndroidBackButton = androidBackButton;

		PushPage(dialog);
		
		return dialog;
	}

	/// <summary>
	/// The Android back button defaults to the second button (Button1), while the single-button
	/// builders default to Button0.
	/// </summary>
	public FPageOkDialog OpenYesNoDialog(
		string titleText,
		string bodyText,
		string buttonText0,
		Action press0,
		string buttonText1,
		Action press1,
		Action returnPress,
		Action escapePress,
		FUIPage.TransitionStyles transition = FUIPage.TransitionStyles.Fade,
		FPageOkDialog.AndroidBackButtonType androidBackButton = FPageOkDialog.AndroidBackButtonType.Button1)
	{
		FPageOkDialog dialog = new FPageOkDialog("OkDialog");
		
		dialog.SetupText(titleText, bodyText, useMarkup:true);
		dialog.SetupDoubleButton(buttonText0, press0, buttonText1, press1, returnPress, escapePress);

		dialog.SetupFinalize();

		dialog.TransitionStyle = transition;
		dialog.AndroidBackButton = androidBackButton;

		PushPage(dialog);

		FFont.DF_GlobalCounter++;
		
		return dialog;
	}

	/// <summary>
	/// Single localized Cancel button plus a spinner. With cancelButton false, the button is hidden
	/// and the Android back-button mapping is set to None.
	/// </summary>
	public FPageOkDialog OpenWaitDialog(
		string titleText,
		string bodyText,
		Action cancelPress = null,
		Action returnPress = null,
		Action escapePress = null,
		FUIPage.TransitionStyles transition = FUIPage.TransitionStyles.Fade,
		bool cancelButton = true)
	{
		FPageOkDialog dialog = new FPageOkDialog("WaitDialog");
		
		dialog.SetupText(titleText, bodyText, useMarkup:true);
		dialog.SetupSingleButton(FLoc.GetString("CancelButton"), 192.0f, cancelPress, returnPress, escapePress);
		if (!cancelButton) {
			dialog.SetButton0Visible(false);
		}
		
		dialog.SetupFinalize();
		
		dialog.TransitionStyle = transition;
		dialog.TurnOnSpinner();

		if (cancelButton) {
			dialog.AndroidBackButton = FPageOkDialog.AndroidBackButtonType.Button0;
		}
		else {
			dialog.AndroidBackButton = FPageOkDialog.AndroidBackButtonType.None;
		}
		
		PushPage(dialog);
		
		return dialog;
	}

	/// <summary>
	/// Adds an animated model; the button label and width come from the caller rather than the
	/// localized OK text at width 192. SetupText is called without useMarkup, so its default
	/// applies.
	/// </summary>
	public FPageOkDialog OpenVisualOkDialog(
		FVisualDefinition vd,
		string animName,
		string titleText,
		string bodyText,
		string buttonText,
		int buttonWidth,
		Action okPress = null,
		Action returnPress = null,
		Action escapePress = null,
		FUIPage.TransitionStyles transition = FUIPage.TransitionStyles.Fade,
		FPageOkDialog.AndroidBackButtonType androidBackButton = FPageOkDialog.AndroidBackButtonType.Button0)
	{
		FPageOkDialog dialog = new FPageOkDialog("CharacterDialog");

		dialog.SetupText(titleText, bodyText);
		dialog.SetupModel(vd, animName);
		dialog.SetupSingleButton(buttonText, buttonWidth, okPress, returnPress, escapePress);

		dialog.SetupFinalize();

		dialog.TransitionStyle = transition;
		dialog.AndroidBackButton = androidBackButton;

		PushPage(dialog);

		return dialog;
	}

	/// <summary>
	/// Same flow as the model dialog, but with sprite, back and fore sprite layers sized by
	/// spriteSize.
	/// </summary>
	public FPageOkDialog OpenSpriteOkDialog(
		string sprite,
		string backSprite,
		string foreSprite,
		Vector2 spriteSize,
		string titleText,
		string bodyText,
		string buttonText,
		int buttonWidth,
		Action okPress = null,
		Action returnPress = null,
		Action escapePress = null,
		FUIPage.TransitionStyles transition = FUIPage.TransitionStyles.Fade,
		FPageOkDialog.AndroidBackButtonType androidBackButton = FPageOkDialog.AndroidBackButtonType.Button0)
	{
		FPageOkDialog dialog = new FPageOkDialog("CharacterDialog");
		
		dialog.SetupText(titleText, bodyText);
		dialog.SetupSprite(sprite, backSprite, foreSprite, spriteSize);
		dialog.SetupSingleButton(buttonText, buttonWidth, okPress, returnPress, escapePress);
		
		dialog.SetupFinalize();
		
		dialog.TransitionStyle = transition;
		dialog.AndroidBackButton = androidBackButton;
		
		PushPage(dialog);
		
		return dialog;
	}

	#region Input

	/// <summary>
	/// Page and shortcut input is handled before the Escape check each frame.
	/// </summary>
	protected void Update()
	{
		float deltaTime = Time.deltaTime;
		HandleInput(deltaTime);

		HandleBackKey();
	}

	/// <summary>
	/// An Escape key release goes only to the top page; lower pages never receive it.
	/// </summary>
	protected void HandleBackKey()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (mPageStack != null)
			{
				if (mPageStack.Count > 0)
				{
					if (mPageStack[mPageStack.Count-1] != null) {
						mPageStack[mPageStack.Count-1].HandleBackKey();
					}
				}
			}
		}
	}
	

	/// <summary>
	/// Reused buffers shared by both GetOrderedList overloads and the page traversals, cleared
	/// after each use so no stale entries carry into the next call.
	/// </summary>
	private List<FSingleTouchableInterface> mScratchpadListTouchableInterface = new List<FSingleTouchableInterface>(64);
	private List<FInputHandlerInterface> mScratchpadListInputHandler = new List<FInputHandlerInterface>(64);
	private Queue<FNode> mScratchpadQueue = new Queue<FNode>(32);
	private Stack<FNode> mScratchpadStack = new Stack<FNode>(32);

	/// <summary>
	/// Pages are visited from the top of the stack down, each appending its touchables in the order
	/// GetPriorityOrderListForPage returns. Every open page is included, with no modal cut-off.
	/// </summary>
	public void GetOrderedList(List<FSingleTouchableInterface> orderedList)
	{
		orderedList.Clear();

		// Stack, from back to front
		for(int i=mPageStack.Count-1; i>=0; i--) {
			GetPriorityOrderListForPage(mPageStack[i], mScratchpadStack, mScratchpadListTouchableInterface);
			for(int j=0; j<mScratchpadListTouchableInterface.Count; j++) {
				orderedList.Add(mScratchpadListTouchableInterface[j]);
			}
		}

		mScratchpadListTouchableInterface.Clear();
		mScratchpadQueue.Clear();
		mScratchpadStack.Clear();
	}

	/// Flat list - Not used
	private void RecursiveNodeDepthList(FNode n, List<FSingleTouchableInterface> list)
	{
		if (n is FSingleTouchableInterface) {
			list.Add((FSingleTouchableInterface)n);
		}
		int numChildren = n.GetChildCount();
		for(int i=0; i<numChildren; i++) {
			RecursiveNodeDepthList(n.GetChildAt(i), list);
		}
	}

	/// Page-specific bodies
	/// Depth-first traversal, by z
	public void GetPriorityOrderListForPage(FUIPage p, Stack<FNode> scratchpadStack, List<FSingleTouchableInterface> orderedListForPage)
	{
		orderedListForPage.Clear();
		if (p == null) { return; }

		scratchpadStack.Clear();
		scratchpadStack.Push(p);
		while (scratchpadStack.Count > 0) {
			FNode curr = scratchpadStack.Pop();
			if (curr is FSingleTouchableInterface) {
				orderedListForPage.Add((FSingleTouchableInterface)curr);
			}
			int numChildren = curr.GetChildCount();
			for(int i=numChildren-1; i>=0; i--) {
				scratchpadStack.Push(curr.GetChildAt(i));
			}
		}

		orderedListForPage.Reverse();
	}

	/// <summary>
	/// Same top-down walk as the touch overload, but it stops after the first modal page, so pages
	/// beneath a modal page contribute no input handlers.
	/// </summary>
	public void GetOrderedList(List<FInputHandlerInterface> orderedList)
	{
		orderedList.Clear();

		// Stack, from back to front
		bool doneBecausePageOnTop = false;
		for(int i=mPageStack.Count-1; i>=0; i--) {
			GetPriorityOrderListForPage(mPageStack[i], mScratchpadStack, mScratchpadListInputHandler);
			for(int j=0; j<mScratchpadListInputHandler.Count; j++) {
				orderedList.Add(mScratchpadListInputHandler[j]);
			}
			if (mPageStack[i].Modal) {
				doneBecausePageOnTop=true;
				break;
			}
		}

		mScratchpadListInputHandler.Clear();
		mScratchpadQueue.Clear();
		mScratchpadStack.Clear();
	}

	/// Flat list - Not used
	private void RecursiveNodeDepthList(FNode n, List<FInputHandlerInterface> list)
	{
		if (n is FInputHandlerInterface) {
			list.Add((FInputHandlerInterface)n);
		}
		int numChildren = n.GetChildCount();
		for(int i=0; i<numChildren; i++) {
			RecursiveNodeDepthList(n.GetChildAt(i), list);
		}
	}

	/// Page-specific bodies
	/// Depth-first traversal, by z
	public void GetPriorityOrderListForPage(FUIPage p, Stack<FNode> scratchpadStack, List<FInputHandlerInterface> orderedListForPage)
	{
		orderedListForPage.Clear();
		if (p == null) { return; }

		scratchpadStack.Clear();
		scratchpadStack.Push(p);
		while (scratchpadStack.Count > 0) {
			FNode curr = scratchpadStack.Pop();
			if (curr is FInputHandlerInterface) {
				orderedListForPage.Add((FInputHandlerInterface)curr);
			}
			int numChildren = curr.GetChildCount();
			for(int i=numChildren-1; i>=0; i--) {
				scratchpadStack.Push(curr.GetChildAt(i));
			}
		}

		orderedListForPage.Reverse();
	}

	/// <summary>
	/// Per-frame callbacks registered through AddHandleInputEvent; they are invoked with the frame
	/// delta after the page pass.
	/// </summary>
	protected event Action<float> mHandleInputAction;
	/// <summary>
	/// The page pass runs from the top and stops when a page returns true from HandleInput or is
	/// modal. A modal page therefore blocks lower pages even when it consumed nothing.
	/// </summary>
	protected void HandleInput(float deltaTime)
	{
		GetOrderedList(mInputHandlerOrderedList);

		// Pages handle themselves.
		// Stop looking once we've hit a modal page.
		for(int i=mPageStack.Count-1; i>=0; i--) {
			if (mPageStack[i].HandleInput(deltaTime)) {
				break;
			}
			if (mPageStack[i].Modal) {
				break;
			}
		}

		if (mHandleInputAction != null) {
			mHandleInputAction(deltaTime);
		}

		// Screenshot!
		if (Input.GetKeyDown(KeyCode.F10))
		{
			// Binary mode is the inverse of FConfig.PNGScreenshots, and the current Shift state is
			// passed for both of the last two arguments.
			bool binary = !FConfig.PNGScreenshots;
			FPluginRelay.TakeScreenshot(FPluginRelay.GetScreenshotName(binary), binary, FApp.HUD.IsShiftDown, FApp.HUD.IsShiftDown);
		}

		// Bug report
		if (Input.GetKeyDown(KeyCode.F11))
		{
			FPluginRelay.ReportBug();
		}

		// Logs
		if (Input.GetKeyDown(KeyCode.KeypadPeriod))
		{
			// Logs each key of PlayerData.NewThings on its own line; the bool values are not
			// printed.
			string newThings = "New Things :\n";
			foreach (KeyValuePair<string, bool> kvp in FApp.PlayerData.NewThings)
			{
				newThings += kvp.Key + "\n";
			}
			FLog.UnityLog(newThings);
		}
	}


	protected void TestACharacterDialogAction(float flt, string str)
	{
		Debug.Log("The inputs to the function are :  flt = " + flt + " and str = " + str);
	}

	/// <summary>
	/// Logs the stack from the top (highest index) down to index 0.
	/// </summary>
	protected void TestFoo(int number)
	{
		FLog.UnityLog("TESTFOO:  " + number);
		FLog.UnityLog("  New Stack: " + mPageStack.Count + " Pages:");
		for(int i=mPageStack.Count-1; i>=0; i--) {
			FLog.UnityLog("    [" + i + "]: " +mPageStack[i].Name);
		}
	}
	protected void TestYes(int number)
	{
		FLog.UnityLog("YES:  " + number);
	}
	protected void TestNo(int number)
	{
		FLog.UnityLog("No:  " + number);
	}
	#endregion

	#region Reference to others.

	/// <summary>
	/// Does nothing when the debug stage was missing and PageDebug was never created.
	/// </summary>
	public void ShowFPS(bool show)
	{
		if (PageDebug != null) {
			PageDebug.ShowFPS(show);
		}
	}
	#endregion

	#region Mode Switching
	/// <summary>
	/// Returns at once if a load is running. Otherwise it marks loading, resets quest markers on
	/// the world page and starts the coroutine, so the callbacks fire on later frames, not inside
	/// this call.
	/// </summary>
	public void LoadLevel(string mapName, Action onSuccess, Action onFailure, bool editorStart = false)
	{
		if (IsLoading) {
			FLog.UnityLog("Skip load, already loading");
			return;
		}

		mIsLoading = true;

		PageLegendWorld.ResetQuestMarkers();

		StartCoroutine( LoadLevelInternal(mapName, onSuccess, onFailure, editorStart) );
	}

	public void PushPagesAfterLoad(FGameStartData gameStartData, FUIPage page)
	{
	}

	/// <summary>
	/// Waits one frame, then creates the world only if none exists, waiting for that coroutine to
	/// finish. On success it clears the dialog and camera-move records and calls onSuccess before
	/// clearing mIsLoading, so IsLoading is still true inside onSuccess.
	/// </summary>
	protected IEnumerator LoadLevelInternal(string mapName, Action onSuccess, Action onFailure, bool editorStart)
	{
		yield return null;
		bool ok = true;

		// Load the level contents.
		if (FApp.World == null)
		{
			yield return StartCoroutine(
				FApp.CreateWorld(mapName)
			);
		}

		if (!ok)
		{
			mIsLoading = false;
			if (onFailure != null)
			{
				onFailure();
			}
			yield break;
		}

		mShownDialogs.Clear();
		mClosedDialogs.Clear();
		mCompletedCameraMoves.Clear();

		bool skipPregame = true;
		
		if (onSuccess != null)
		{
			onSuccess();
		}
		
		if (skipPregame)
		{
			// We're done loading in 1-step.
		}
		else
		{
			yield return null;
		}

		mIsLoading = false;
	}
	
	#endregion
	
	#region Tile Populator

	/// <summary>
	/// The point is taken relative to the screen centre and counts as inside within ±HalfWidth and
	/// ±HalfHeight, edges included. With HalfWidth 480, x = 480 is on screen and 480.1 is not.
	/// </summary>
	public bool IsOnScreen(Vector2 point)
	{
		// Cull in X
		if (point.x < -Futile.Screen.HalfWidth || point.x > Futile.Screen.HalfWidth)
		{
			return false;
		}
		
		// Cull in Y
		if (point.y < -Futile.Screen.HalfHeight || point.y > Futile.Screen.HalfHeight)
		{
			return false;
		}
		
		return true;
	}

	#endregion
	
	#region Fireworks

	/// <summary>
	/// When prefab fails FCoreUtil.Valid, a random roll picks one of two built-in firework prefabs.
	/// The node lives 1.5 seconds and is parented directly to the UI stage rather than pushed as a
	/// page.
	/// </summary>
	public void CreateFirework(Vector2 position, string prefab = "")
	{
		FNode node = null;
		if (FCoreUtil.Valid(prefab)) {
			node = new FGameObjectNode(prefab);
		}
		else if (FRandom.Generic.RangeInt(0,1) == 0) {
			node = new FGameObjectNode("Prefabs/FXUI/FXFireworks01");
		}
		else {
			node = new FGameObjectNode("Prefabs/FXUI/FXFireworks02");
		}
		node.sortZ = 1000.0f;		// Give it a lot towards the front
		node.Position = position;
		node.BeginLifespan(1.5f);
		
		node.SetParent(FApp.HUD.UIStage);
	}

	#endregion

	#region HUD to Grid Reports Support

	public FNode GetNodeByName(string name)
	{
		return null;
	}
	
	#endregion


	/**
	 * Need a rain happening for winning hand / sweep
	 */
	public FNode MakeItRain(float duration=30.0f, bool addToUIStage=true)
	{
		if (mRainFX == null) {
			mRainFX = new FGameObjectNode("Prefabs/FXUI/FXDefeat");
			mRainFX.sortZ = 1000.0f;
			Vector2 pos = new Vector2(0.0f, Futile.Screen.HalfHeight);
			mRainFX.Position = pos;
			if (duration > 0.0f) {
				mRainFX.BeginLifespan(duration);
			}
			if (addToUIStage) {
				mRainFX.SetParent(UIStage);
			}
		}
		return mRainFX;
	}

	/// <summary>
	/// Detaches and disposes the rain node and clears the field, so the next MakeItRain builds a
	/// new one.
	/// </summary>
	public void StopRain()
	{
		if (mRainFX != null) {
			mRainFX.Unparent();
			mRainFX.Dispose();
			mRainFX = null;
		}
	}

	public void UpdateUnitUINodes()
	{
	}

	#region Console

	/// <summary>
	/// Stores the value in ConsoleAlpha and also applies it to the console node's Alpha.
	/// </summary>
	public void SetConsoleAlpha(float v)
	{
		if (PageDebug != null && PageDebug.Console != null) {
			PageDebug.Console.ConsoleAlpha = v;
			PageDebug.Console.Alpha = v;
		}
	}

	/// <summary>
	/// v is a fraction of screen height; for example, 0.5 on a 640-high screen gives a full-width
	/// console 320 tall, docked to the top of the debug page.
	/// </summary>
	public void SetConsoleHeight(float v)
	{
		if (PageDebug != null && PageDebug.Console != null) {
			PageDebug.Console.ConsoleHeight = v;
			PageDebug.Console.Size = new Vector2(Futile.Screen.Width, Futile.Screen.Height*v);
			PageDebug.Console.DockInside(PageDebug, FNode.InnerDock.Top, PageDebug.Console.Size, 0.0f, 0.0f);
		}
	}
	#endregion

	/// <summary>
	/// Ranks 0 to 4 map to fixed colors; any other rank gets one shared fallback color.
	/// </summary>
	public static Color GetRankMedalColor(int rank)
	{
		switch(rank) {
		case 0: return FUtil.ColorFromHex("00fd1e");
		case 1: return FUtil.ColorFromHex("00f4fd");
		case 2: return FUtil.ColorFromHex("fde800");
		case 3: return FUtil.ColorFromHex("e800fd");
		case 4: return FUtil.ColorFromHex("fd8f00");
		default:return FUtil.ColorFromHex("888888");
		}
	}

	/// <summary>
	/// Ranks outside 0 to 4 reuse the rank-0 icon.
	/// </summary>
	public static string GetRankMedalIcon(int rank)
	{
		switch(rank) {
		case 0: return "Rank01.png";
		case 1: return "Rank02.png";
		case 2: return "Rank03.png";
		case 3: return "Rank04.png";
		case 4: return "Rank05.png";
		default:return "Rank01.png";
		}
	}

	/// <summary>
	/// Values outside 0 to 4 share the value-0 color.
	/// </summary>
	public static Color GetRarityColor(int v)
	{
		switch(v) {
		case 0: return FUtil.ColorFromHex("ffffff");
		case 1: return FUtil.ColorFromHex("00ed0b");
		case 2: return FUtil.ColorFromHex("2a69c6");
		case 3: return FUtil.ColorFromHex("dc57fb");
		case 4: return FUtil.ColorFromHex("f19110");
		default:return FUtil.ColorFromHex("ffffff");
		}
	}

	/// <summary>
	/// Only the bug report page is checked for active text entry.
	/// </summary>
	public bool IsTextEntryOn()
	{
		if (PageBugReport != null && PageBugReport.IsTextEntryOn()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removing before adding keeps the action registered at most once, since removing an absent
	/// delegate from a C# event does nothing. Two calls with the same action still invoke it once
	/// per frame.
	/// </summary>
	public void AddHandleInputEvent(Action<float> action)
	{
		mHandleInputAction -= action;
		mHandleInputAction += action;
	}

	public void RemoveHandleInputEvent(Action<float> action)
	{
		mHandleInputAction -= action;
	}

	/// <summary>
	/// Reuses the single PageLoad: sets its text and callback, hides cancel, and pushes with
	/// alreadyInStackOk. A repeat call while it is shown then updates the text and completes the
	/// transition instead of logging an error.
	/// </summary>
	public void ShowLoadScreen(string title, string body, Action onFullyVisible=null)
	{
		if (PageLoad == null) {
			FAssert.Fail("Trying to show load screen before it was set up");
			return;
		}
		PageLoad.Title = title;
		PageLoad.Body = body;
		PageLoad.OnFullyVisible = onFullyVisible;
		PageLoad.TurnOffCancelButton();
		
		PushPage(PageLoad, doTransition:true, alreadyInStackOk:true);
	}
	
	/// <summary>
	/// Coroutine variant; clears OnFullyVisible so a callback set by the other overload does not
	/// carry over.
	/// </summary>
	public void ShowLoadScreen(string title, string body, IEnumerator coroutineToWaitFor)
	{
		if (PageLoad == null) {
			FAssert.Fail("Trying to show load screen before it was set up");
			return;
		}
		PageLoad.Title = title;
		PageLoad.Body = body;
		PageLoad.OnFullyVisible = null;
		PageLoad.CoroutineToWaitFor = coroutineToWaitFor;
		PageLoad.TurnOffCancelButton();
		
		PushPage(PageLoad, doTransition:true, alreadyInStackOk:true);
	}

	/// <summary>
	/// Pops from the top while the top page is an FPageOkDialog and stops at the first other page,
	/// so dialogs beneath a non-dialog page stay open.
	/// </summary>
	public void CloseOkDialogs()
	{
		while (true) {
			if (TopPage == null) { break; }
			FPageOkDialog okDialog = TopPage as FPageOkDialog;
			if (okDialog == null) { break; }
			
			PopPage(TopPage, false);
		}
	}

	/// <summary>
	/// Same top-popping loop as CloseOkDialogs, for FPageConversationDialog pages.
	/// </summary>
	public void CloseBubbles()
	{
		while (true) {
			if (TopPage == null) { break; }
			FPageConversationDialog dialog = TopPage as FPageConversationDialog;
			if (dialog == null) { break; }
			
			PopPage(TopPage, false);
		}
	}

	/// <summary>
	/// duration is the total time, split over numberPunches up-and-back pairs; for example, 0.6
	/// with 3 punches gives six tweens of 0.1 each. Scale returns to the value read at call time.
	/// </summary>
	public FEntityAction CreateAndAddPunchScaleAction(FNode node, float amount, float duration, int numberPunches=1)
	{
		/* punched effect */
		float scaleR = node.Scale;
		duration = duration/(2.0f*numberPunches);
		FEntityActionSequence seq = new FEntityActionSequence();
		for(int i=0; i<numberPunches; i++) {
			seq.AddAction(new FEntityActionTweenPropertyToFloat(duration, "Scale", scaleR+amount, GoEaseType.QuadOut));
			seq.AddAction(new FEntityActionTweenPropertyToFloat(duration, "Scale", scaleR, GoEaseType.QuadIn));
		}
		node.AddAction(seq);
		
		return seq;
	}

	/// <summary>
	/// Each punch moves to a random offset within ±amount on each axis, then returns to the
	/// starting position with BackOut easing. Durations are split the same way as in the scale
	/// version.
	/// </summary>
	public FEntityAction CreateAndAddPunchPositionAction(FNode node, float amount, float duration, int numberPunches=1)
	{
		/* punched effect */
		Vector2 positionR = node.Position;
		duration = duration/(2.0f*numberPunches);
		FEntityActionSequence seq = new FEntityActionSequence();
		for(int i=0; i<numberPunches; i++) {
			seq.AddAction(new FEntityActionTweenPropertyToVector2(duration, "Position", positionR + new Vector2(FRandom.Generic.RangeFloat(-amount, amount), FRandom.Generic.RangeFloat(-amount, amount)), GoEaseType.QuadOut));
			seq.AddAction(new FEntityActionTweenPropertyToVector2(duration, "Position", positionR, GoEaseType.BackOut));
		}
		node.AddAction(seq);
		
		return seq;
	}
}
