/*
 * Provides a scrolling log panel for gameplay messages and chat, together with the data record and
 * list row it displays. FPanelHistoryItemData holds one message, filled from constructor arguments
 * or XML attributes; FPanelHistoryItem turns one record into a wrapped, colored label row sized to
 * its measured text. FPanelHistoryLog keeps the records and rebuilds the scroll list from them on
 * each add. It appears by parenting itself under the node given at construction. While on stage it
 * counts down a timeout each frame and unparents itself when the timeout runs out, unless typed
 * chat or WaitForChat holds it open.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

	/// <summary>
	/// Plain record for one log message. The parameterless constructor only sets white text,
	/// leaving strings null, numbers zero and flags false.
	/// </summary>
	public class FPanelHistoryItemData
	{
		public FPanelHistoryItemData()
		{
			TextColor = Color.white;
		}

		public FPanelHistoryItemData(string text, FPanelHistoryItem.Types textType, Color color, bool indent, bool bold)
		{
		    Text = text;
            Type = textType;
            TextColor = color;
            Indented = indent;
            Bold = bold;
		}

		/// <summary>
		/// Reads each field from an attribute with a fallback: a missing Duration becomes -1, and a
		/// missing MinHeight becomes FPanelHistoryItem.cHeight (32). Type, Indented and Bold are
		/// not read, so they keep None and false.
		/// </summary>
		public static FPanelHistoryItemData CreateFromXml(XmlElement root)
		{
		    FPanelHistoryItemData output = new FPanelHistoryItemData();
		    
		    output.Text = root.GetAttrib("Text", string.Empty);
		    output.Localized = root.GetAttrib("Loc", false);
		    output.Sender = root.GetAttrib("Sender", string.Empty);
		    output.SenderLocalized = root.GetAttrib("SenderLoc", false);
		    output.Duration = root.GetAttrib("Duration", cDefaultDuration);
            output.WaitForInput = root.GetAttrib("WaitForInput", false);
            output.ActivateTrigger = root.GetAttrib("ActivateTrigger", string.Empty);
            output.ActivateTag = root.GetAttrib("ActivateTag", string.Empty);
            output.Pic = root.GetAttrib("Pic", string.Empty);
            output.SoundSet = root.GetAttrib("SoundSet", string.Empty);
		    output.MinHeight = root.GetAttrib("MinHeight", FPanelHistoryItem.cHeight);
		    output.PingObject = root.GetAttrib("PingObject", string.Empty);
				
		    // Deal with color
		    string szColor = root.GetAttrib("Color");
		    // A missing or empty Color attribute gives white; otherwise FUtil.ColorFromHex
		    // converts the string.
		    if ( !string.IsNullOrEmpty(szColor) == true )
		        output.TextColor = FUtil.ColorFromHex(szColor);
		    else
		        output.TextColor = Color.white;
		    
		    return output;
		}
		
		// Members
		public FPanelHistoryItem.Types Type { get; set; }
		public string Text { get; set; }
		public bool Localized { get; set; }
		public string Sender { get; set; }
		public bool SenderLocalized { get; set; }
		public float Duration { get; set; }
		public Color TextColor { get; set; }
		public bool Indented { get; set; }
		public bool Bold { get; set; }
		public bool WaitForInput { get; set; }
		public string ActivateTrigger { get; set; }
		public string ActivateTag { get; set; }
		public string Pic { get; set; }
		public string SoundSet { get; set; }
		public float MinHeight { get; set; }
		public string PingObject { get; set; }

		// Defaults
		public static float cDefaultDuration = -1.0f;
	}
	
	/// <summary>
	/// One list row: a left- and bottom-justified wrapped label whose row height follows the
	/// label's measured text height.
	/// </summary>
	public class FPanelHistoryItem : FUIScrollListItem
	{
		public static Vector2 cDefaultMargin = new Vector2(12.0f, 12.0f);
		public static Vector2 cDefaultMarginIndented = new Vector2(32.0f, 8.0f);
		public static float cIndentedOffset = 12.0f;
		public static float cHeight = 32.0f;

		public static Vector2 cPicSize = new Vector2(48.0f, 48.0f);
		public static Vector2 cFrameSize = new Vector2(52.0f, 59.0f);
		/// <summary>
		/// 12 * 2 + 52 = 76 pixels.
		/// </summary>
		public static float cTextXOffset = cDefaultMargin.x * 2.0f + cFrameSize.x;

		/// <summary>
		/// Both widths derive from FPanelHistoryLog.cDefaultSize.x (900): 900 - 32 = 868 here, and
		/// 900 - 76 - 20 = 804 below. Both use the 32 row height.
		/// </summary>
		public static Vector2 cDefaultTextSize = new Vector2(FPanelHistoryLog.cDefaultSize.x - (FPanelHistoryLog.cDefaultMargin.x * 2.0f), cHeight);
		public static Vector2 cPicTextSize = new Vector2(FPanelHistoryLog.cDefaultSize.x - cTextXOffset - 20.0f, cHeight);

		public static Color cColorNormal = Color.white;
		public static Color cColorError = Color.red;

		// Constants
		public readonly float cItemWidth = 0.0f;

		// My data
		protected FPanelHistoryItemData mItemData = null;

		// Display (misc)
		protected FLabel mTextDisplay;

		/// <summary>
		/// Error is the only type that AddHistoryItem treats differently.
		/// </summary>
		public enum Types : int
		{
			None = 0,
			Error = 1,
			Chat = 2,
			Normal = 3
		}	
		
		// Constructor
		public FPanelHistoryItem(Vector2 size, FPanelHistoryItemData data)
		{
			// A readonly field can only be assigned here, so each row's width is fixed at
			// construction from size.x.
			cItemWidth = size.x;
			mItemData = data;

			// Create the display
			string sender = (mItemData.SenderLocalized == true) ? FLoc.GetString(mItemData.Sender) : mItemData.Sender;
			// The body is localized according to its own Localized flag.
			string body = (mItemData.Localized == true) ? FLoc.GetString(mItemData.Text) : mItemData.Text;
			
			// When the sender passes Valid(), sender and body go through the
			// PageGame.History.ChatFormat string; otherwise only the body is shown.
			string printText = sender.Valid() == true ? FLoc.Format("PageGame.History.ChatFormat", sender, body) : body;
			
		    mTextDisplay = new FLabel("DefaultStyle", string.Empty, 36.0f, false, true, false);
		    mTextDisplay.SetParent(this);
		    mTextDisplay.JustificationX = FNode.Sides.Left;
		    mTextDisplay.JustificationY = FNode.Sides.Bottom;
			mTextDisplay.Text = printText;
			mTextDisplay.Color = mItemData.TextColor;
			mTextDisplay.Wrap = true;

		    // Dock the display
		    mTextDisplay.DockInside(this, InnerDock.Left, size);
		    // The label is docked a second time now that its text and wrap are set, this time at
		    // the row width and the label's TextHeight. RefreshItemSize repeats that dock and sets
		    // ItemSize.
		    mTextDisplay.DockInside(this, InnerDock.Left, cItemWidth, mTextDisplay.TextHeight);
		    RefreshItemSize();
		}
		
		// Properties
		public FPanelHistoryItemData Data { get { return mItemData; } }
		
		// Update the size based on the contents
		public void RefreshItemSize()
		{
			// An empty label counts as zero height, so its row gets a height of 0 rather than the
			// label's TextHeight.
			float textHeight = 0.0f;
			if ( !string.IsNullOrEmpty(mTextDisplay.Text) )
			{
				textHeight = mTextDisplay.TextHeight;
			}

		    // Docking
		    mTextDisplay.DockInside(this, InnerDock.Left, cItemWidth, textHeight);
		   
		    // Set the size
		    ItemSize = new Vector2(cItemWidth, textHeight);		
		}
		
		// Parent collider
		public override void SetParentContainerCollider(FUICollider parentCollider)
		{
		    // Not used
		}
	}
	
	// The history log displays the last N entries, these entries automatically scroll/remove
    public class FPanelHistoryLog : FNode
    {
        /// <summary>
        /// Every log size is derived from this. Worked: history 868x452 (900 - 32 wide, 536 - 36 -
        /// 48 tall), command strip 868x36, entry 836x36.
        /// </summary>
        public static readonly Vector2 cDefaultSize = new Vector2(900f, 536.0f);
        public static readonly Vector2 cDefaultMargin = new Vector2(16.0f, 16.0f);
				
		// Sizes
		public static readonly Vector2 cHistorySize = new Vector2(cDefaultSize.x - cDefaultMargin.x * 2.0f, cDefaultSize.y - cCommandLineHeight - (cDefaultMargin.y * 3.0f));
		public static readonly Vector2 cCommandLineSize = new Vector2(cDefaultSize.x - cDefaultMargin.x * 2.0f, cCommandLineHeight);
		public static readonly Vector2 cCommandLineEntrySize = new Vector2(cCommandLineSize.x - cDefaultMargin.x * 2.0f, cCommandLineHeight);
		
        // Constants
        public const float cCommandLineHeight = 36f;
        /// <summary>
        /// Seconds the panel stays up after the two-argument TurnOn.
        /// </summary>
        public const float cDefaultTimeout = 5f;
        
        // Properties
        protected System.Collections.Generic.List<FPanelHistoryItemData> mHistoryItems = new System.Collections.Generic.List<FPanelHistoryItemData>();
        protected int mHistoryIndex = -1;
        protected List<FPanelHistoryItemData> mDialogEntries = new List<FPanelHistoryItemData>();
        
		/// <summary>
		/// While true, HandleUpdate does not count down and TurnOff does nothing; the constructor
		/// sets it to false.
		/// </summary>
		protected bool WaitForChat { get; set; }
        
        // Parent Node
        protected FNode mPanelHistoryLogParent = null;
        
        // Display (misc)
        protected FSlicedSprite mBackground;
        protected FSlicedSprite mBackgroundBorder;
        protected FUIScrollList mHistoryList;

		/// <summary>
		/// Seconds left before an automatic TurnOff; a value of zero or less stops the countdown.
		/// </summary>
		protected float mTimeout;

		// Command Line
		protected FTextEntry mCommandLineEntry;
		protected FSlicedSprite mCommandLineBackground;
		
		// Turning Off
		protected bool mTurningOff = false;

		/// <summary>
		/// StartGame resets this to null.
		/// </summary>
		protected FPanelHistoryItemData mLastEntry = null;
		protected FEntityActionSequence mCurWaitSeq = null;
		
		protected DateTime mLastChatContinueTime = DateTime.Now;
		protected bool mLastChatContinueIsTimer = false;
	        
        /// <summary>
        /// Builds all nodes once, but the panel only reaches the stage when TurnOn parents it under
        /// parentNode. The background is centered at cDefaultSize, the border fills it, the history
        /// list sits one margin below its top, and the command strip sits one margin above its
        /// bottom.
        /// </summary>
        public FPanelHistoryLog(FNode parentNode) : base("PanelHistoryLog")
        {
			HackEnterHandled = false;
			WaitForChat = false;
			
		    // Remember the parent
		    mPanelHistoryLogParent = parentNode;
		    
		    // Create the background first so we know both the center that we're gonna have
            mBackground = new FSlicedSprite("UIBox001.png");
            mBackground.SetParent(this);
		    
		    // Dock it
		    mBackground.DockInside(this, InnerDock.Center, cDefaultSize);
		   		
            // Create the background border
            mBackgroundBorder = new FSlicedSprite("UIBorder001.png");
            mBackgroundBorder.SetParent(mBackground);
            
            // Dock it
            mBackgroundBorder.ExpandToFill(mBackground);

		    // History List
		    mHistoryList = new FUIScrollListVertical("PanelHistoryLogHistoryList", cHistorySize, 30.0f, true);
		    mHistoryList.SetParent(mBackground);
		    mHistoryList.DockInside(mBackground, InnerDock.TopLeft, cHistorySize, 0.0f, -cDefaultMargin.y);

		    // Create command line backing
		    mCommandLineBackground = new FSlicedSprite("BlackSquare.png");
		    mCommandLineBackground.SetParent(mBackground);
		    mCommandLineBackground.DockInside(mBackground, InnerDock.BottomLeft, cCommandLineSize, 0.0f, cDefaultMargin.y);
		    mCommandLineBackground.Alpha = 0.6f;
		    
		    // Create the command line
		    mCommandLineEntry = new FTextEntry("PanelHistoryLogCommandLineEntry", "DefaultStyle", cCommandLineHeight, HorizSide.Left, VertSide.Bottom, 256, false, true);
		    mCommandLineEntry.SetParent(mCommandLineBackground);
		    mCommandLineEntry.ExpandToFill(mCommandLineBackground);
		    mCommandLineEntry.AddHandleEnter(HandleCommandLineEnter);
		    mCommandLineEntry.AddHandleEscape(HandleCommandLineEscape);
		    mCommandLineEntry.AddHandleBackquote(HandleCommandLineBackquote);
		    // The entry is first expanded to its backing, then re-docked centered at
		    // cCommandLineEntrySize, leaving one margin on each side (868 - 32 = 836).
		    mCommandLineEntry.DockInside(mCommandLineBackground, InnerDock.Center, cCommandLineEntrySize);
		    
		    // Force grid recalculation
            mHistoryList.LayoutListContents();
            mHistoryList.MarkDirtyRecursive();
            mHistoryList.ClipToExtents = true;
        }
		               
		public bool IsChatOn
		{
			// Chat mode is only whether the command line backing is attached to the background;
			// TurnOn attaches or detaches it.
			get { return mCommandLineBackground.HasParent; }
		}

		public bool IsTurningOff
		{
			// Set when Enter is pressed on an empty line while chat is open, and cleared whenever
			// the panel enters or leaves the stage.
			get { return mTurningOff; }
		}
		
		/// <summary>
		/// Set to true when a non-empty Enter is consumed by the chat line; the only reset to false
		/// is in the constructor.
		/// </summary>
		public bool HackEnterHandled { get; set; }
        
        // Population (Chronological Order)
        public void PopulateHistory()
        {
            // Clear the list first
            mHistoryList.RemoveItems(true);

            // Populate
            foreach (FPanelHistoryItemData itemData in mHistoryItems)
            {
                // Every record becomes a fresh row at cHistorySize, so each call creates one row
                // per stored record.
                FPanelHistoryItem item = new FPanelHistoryItem(cHistorySize, itemData);
                mHistoryList.AddItem(item);
            }

            // Recalc the history and ready it for display
            mHistoryList.LayoutListContents();
            mHistoryList.MarkDirtyRecursive();
            // After layout, scrolls to the last record.
            mHistoryList.ScrollToBottom();
        }

        // Event Handlers
        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();

            // Removing before adding keeps a repeated stage entry from registering HandleUpdate
            // twice, which would run the countdown twice per frame.
            Futile.Instance.RemoveSignalUpdate(HandleUpdate);
            Futile.Instance.AddSignalUpdate(HandleUpdate);

            PopulateHistory();
            // mTurningOff is reset on every stage change.
            mTurningOff = false;
        }

        public override void HandleRemovedFromStage()
        {
            base.HandleRemovedFromStage();

            // With the update handler removed, mTimeout stops counting while off stage and keeps
            // its remaining value.
            Futile.Instance.RemoveSignalUpdate(HandleUpdate);
            mTurningOff = false;
        }

        /// <summary>
        /// Worked example: with mTimeout at 5 and 60 frames a second, about 300 frames of deltaTime
        /// take it below Mathf.Epsilon, and TurnOff unparents the panel.
        /// </summary>
        protected override void HandleUpdate()
        {
            base.HandleUpdate();

			// Grab the time
			float curTime = Time.deltaTime;

			// If we have a timeout, update it
			if ( mTimeout > 0.0f )
			{
				// Don't time out if we have a command line visible and are in a paused state
				bool hasCommandLine = false;
				// A chat line that is open and has typed text pauses the countdown, as do
				// WaitForChat and being off stage. The remaining time is kept, not reset.
				if ( mCommandLineBackground.HasParent == true && string.IsNullOrEmpty(mCommandLineEntry.Text) == false )
					hasCommandLine = true;
				
				if ( OnStage == true && hasCommandLine == false && WaitForChat == false )
				{
					// Decrement the timer
			        mTimeout -= curTime;
					
					// Timeout has occurred, turn off the box
					if ( mTimeout < Mathf.Epsilon )
						TurnOff();
				}
			}
        }

		// Event Handling
		public void HandleCommandLineEnter(FNode node, string text)
		{
		    // Just turn off the command line (if it wasn't blank)
		    if ( text.Valid() == false )
		    {
		        // If we are on then we just want to empty it
		        if ( mCommandLineBackground.HasParent == true )
		            mTurningOff = true;
		        else
		            TurnOn(true, true);
		            
                // Empty Enter: with chat open it only sets mTurningOff; with chat closed it opens
                // chat with the background and the 5 second default timeout.
                return;
		    }
		
		   	// Handle the "Chat" option, no hop
		   	if ( mCommandLineBackground.HasParent == true )
		   	{	   		
				// A non-empty line with chat open is cleared without being added to the history,
				// and HackEnterHandled is set.
				ClearCommandLine();
				HackEnterHandled = true;
		   	}
		}
		
		/// <summary>
		/// Escape only empties the entry; the chat line stays attached.
		/// </summary>
		public void HandleCommandLineEscape(FNode node, string text)
		{
		    // If we're not empty, clear the command line
		    ClearCommandLine();
		}
		
		public void HandleCommandLineBackquote(FNode node, string text)
		{
		    // Don't do anything
		}

		// Output		
		public void AddOutput(string text)
		{
		    // Add to the history
            AddHistoryItem(text, FPanelHistoryItem.Types.Normal, FPanelHistoryItem.cColorNormal, false, false);
		}
		
		/// <summary>
		/// Both AddOutput forms add an unindented Normal record; this one also takes a color and
		/// bold flag.
		/// </summary>
		public void AddOutput(string text, Color color, bool bold)
		{
		    // Add to the history
            AddHistoryItem(text, FPanelHistoryItem.Types.Normal, color, false, bold);
		}
		
		/// <summary>
		/// Chat lines are typed Chat and indented.
		/// </summary>
		public void AddChat(string text, Color color)
		{
		    // Add to the history
            AddHistoryItem(text, FPanelHistoryItem.Types.Chat, color, true, false);
		}

		// History        
        public void AddHistoryItem(string text, FPanelHistoryItem.Types textType, Color color, bool indent, bool bold)
        {
            // Before adding error, validate there's not already one present
            if ( textType == FPanelHistoryItem.Types.Error && mHistoryItems.Count > 0 )
            {
                // Only a back-to-back repeat is dropped, meaning an Error whose text matches a
                // last record that is also an Error. Errors A, A keep one; A, B, A keep all three.
                FPanelHistoryItemData lastItem = mHistoryItems.GetLastObject();
                if ( lastItem != null && lastItem.Type == FPanelHistoryItem.Types.Error && lastItem.Text == text )
                    return;
            }
            
            // Create the entry
            FPanelHistoryItemData itemData = new FPanelHistoryItemData(text, textType, color, indent, bold);
            if ( itemData == null )
                return;
                            
            // Add to the end of the list
            mHistoryItems.Add(itemData);
         
            // Repopulate
            PopulateHistory();
        }
        
        /// <summary>
        /// Appends one row to the displayed list without adding to mHistoryItems, so the next
        /// PopulateHistory drops that row.
        /// </summary>
        protected void AddToList(FPanelHistoryItemData data)
        {
            // Make a wee history item      
            FPanelHistoryItem item = new FPanelHistoryItem(cHistorySize, data);
            mHistoryList.AddItem(item);

            mHistoryList.LayoutListContents();
            mHistoryList.MarkDirtyRecursive();

            // Scroll to bottom
            mHistoryList.ScrollToBottom();
        }
        
        /// <summary>
        /// Clears both the stored records and the displayed rows.
        /// </summary>
        public void ClearHistory()
        {
            mHistoryItems.Clear();
            mHistoryList.RemoveItems(true);
            mHistoryList.MarkDirtyRecursive();
        }
        
        public void ClearCommandLine()
        {
            mCommandLineEntry.SetText(string.Empty, false);
        }
        
        /// <summary>
        /// Keeps chat open only if it is already attached with typed text. Otherwise it calls
        /// TurnOn(false, false), which detaches the chat line and hides the background.
        /// </summary>
        public void TurnOnLeaveChatOpen()
        {
            bool hasChat = false;
            if ( mCommandLineBackground.HasParent == true && string.IsNullOrEmpty(mCommandLineEntry.Text) == false )
                hasChat = true;
                
            TurnOn(hasChat, hasChat);
        }
        
        public void TurnOn(bool chat, bool showBackground)
        {
            TurnOn(chat, showBackground, cDefaultTimeout);
        }
        
        /// <summary>
        /// Every call restarts the countdown with the given timeout, even when the panel is already
        /// on stage. Coming on stage also scrolls to the last row and empties the entry.
        /// </summary>
        public void TurnOn(bool chat, bool showBackground, float timeout)
        {
			mTimeout = timeout;

			// Make sure we're on
			if ( OnStage == false )
			{
				SetParent(mPanelHistoryLogParent);

				if (mHistoryList != null) {
					mHistoryList.ScrollToBottom();
				}

				ClearCommandLine();
			}

            // Do the chat thing
            if ( chat == true )
            {
                // Make sure there's no input
                ClearCommandLine();

				// Set the command line
				mCommandLineBackground.SetParent(mBackground);
            }
            else
                mCommandLineBackground.Unparent();
            
            // Visibility
            if ( chat == true || showBackground == true )
                mBackground.Visible = true;
            else
                mBackground.Visible = false;
        }
        
        /// <summary>
        /// With WaitForChat set, this does nothing and the timer keeps its value. Otherwise the
        /// timer is zeroed so HandleUpdate stops counting, and unparenting runs
        /// HandleRemovedFromStage.
        /// </summary>
        public void TurnOff()
        {
			if ( WaitForChat == false )
			{
				mTimeout = 0f;
				
				// Yank us
				Unparent();
			}
        }
        
        /// <summary>
        /// Scrolls by 452 - 32 = 420 pixels. It also makes the background visible even if TurnOn
        /// hid it.
        /// </summary>
        public void PageUp()
        {		 
			// Scrolls by one list height less one line, so one line from the previous page stays
			// in view.
			if (mHistoryList.IsAtTop() == false)
				mHistoryList.ScrollUp(cHistorySize.y - FPanelHistoryItem.cHeight);
			
			// Make sure it's visible
			mBackground.Visible = true;
        }
        
        /// <summary>
        /// Scrolls down by the same 420 pixel step, skipped when already at the bottom, and also
        /// shows the background.
        /// </summary>
        public void PageDown()
        {	   
            if (mHistoryList.IsAtBottom() == false)
				mHistoryList.ScrollDown(cHistorySize.y - FPanelHistoryItem.cHeight);

            // Make sure it's visible
            mBackground.Visible = true;
        }

		/// <summary>
		/// Resets for a new game: stops this node's actions, empties the records, rows and dialog
		/// entries, drops mLastEntry, and unpauses FEntityActionDelay.
		/// </summary>
		public void StartGame()
		{
			// Stop any actions the entity was doing
			StopAllActions(false);
		
			// Clear all data
			ClearHistory();
			mDialogEntries.Clear();
			mHistoryItems.Clear();
			mLastEntry = null;

			FEntityActionDelay.SetPaused(false);
		}
		
		/// <summary>
		/// Pausing goes through FEntityActionDelay's static SetPaused; DoResumeGameUI undoes it.
		/// </summary>
		public void DoPauseGameUI()
		{
			// Pause all game actions (just the panel actually)
			FEntityActionDelay.SetPaused(true);
		}
		
		public void DoResumeGameUI()
		{
			FEntityActionDelay.SetPaused(false);
		}
    }
