/*
 * Builds an in-game debug console panel with a row of buttons, a scrolling list of console output
 * and a one-line text entry, all sized and docked once in the constructor from the screen size.
 * Commands typed or run by button go to FConsoleCore.Execute. They are then added to
 * FApp.PlayerData, whose command list also drives the previous/next recall. While the panel is on
 * stage it listens to FConsoleCore's output, warning, error and command-executed events, and
 * rebuilds the list from FConsoleCore.History on each one; leaving the stage unsubscribes.
 * mHistoryIndex is the recall position shared by the select methods and ClearCommandLine.
 */
using System.Collections.Generic;
using UnityEngine;

	public class FPanelConsole : FNode
	{	
		// Defaults
		public static readonly Vector2 cDefaultMargin = new Vector2(8.0f, 8.0f);
		/// <summary>
		/// Fraction of the screen height the panel takes; it seeds mConsoleHeight, which the
		/// constructor multiplies into mSize.y.
		/// </summary>
		public const float cDefaultHeight = 0.3f;
		public const float cDefaultAlpha = 1.0f;
		
		// Constants
		public const float cCommandLineHeight = 36.0f;
		
		// Properties
		protected FSlicedSprite mBackground;
		
		// History List
		protected FSlicedSprite mHistoryBackground;
		/// <summary>
		/// Scroll list whose rows PopulateHistory throws away and rebuilds as a whole; it is
		/// parented to mHistoryBackground and clipped to its extents.
		/// </summary>
		protected FUIScrollList mHistoryList;
		
		// Command Line
		protected FTextEntry mCommandLineEntry;
		protected FSlicedSprite mCommandLineBackground;
		
		// Button Stack
		protected FNodeStack mButtonStack;
		protected FUIButton mCloseButton;
		protected FUIButton mNextCommandButton;
		protected FUIButton mPreviousCommandButton;
		protected FUIButton mExecuteCommandButton;
		protected FUIButton mResetSaveButton;
		protected FUIButton mSaveSlotsButton;
		
		// Sizes
		protected Vector2 mSize = Vector2.zero;
		/// <summary>
		/// These sizes are computed once in the constructor; the history height is what remains of
		/// the panel after the button row, the command line and four vertical margins.
		/// </summary>
		protected Vector2 mHistorySize = Vector2.zero;
		protected Vector2 mButtonStackSize = Vector2.zero;
		protected Vector2 mCommandLineSize = Vector2.zero;
		
		// State
		protected int mHistoryIndex = -1;
		/// <summary>
		/// Only the constructor reads this. It runs before any caller can use the setter, so
		/// assigning ConsoleHeight later does not resize a built panel.
		/// </summary>
		protected float mConsoleHeight = cDefaultHeight;
		protected float mConsoleAlpha = cDefaultAlpha;
		
		// State (Reentrant flags)
		protected bool IsOutputting = false;
				
		// Constructor
		public FPanelConsole() : base("PanelConsole")
		{
		    // Size
		    mSize = new Vector2(Futile.Screen.Width, Futile.Screen.Height * mConsoleHeight);
            mButtonStackSize = new Vector2(Futile.Screen.Width - (cDefaultMargin.x * 2.0f), 64.0f);		    
		    mHistorySize = new Vector2(Futile.Screen.Width - (cDefaultMargin.x * 2.0f), mSize.y - mButtonStackSize.y - cCommandLineHeight - (cDefaultMargin.y * 4.0f));
            mCommandLineSize = new Vector2(Futile.Screen.Width - (cDefaultMargin.x * 2.0f), cCommandLineHeight);
		    		    
		    // Background
		    mBackground = new FSlicedSprite("WhiteSquare.png");
			mBackground.SetParent(this);
			mBackground.Color = new Color(cDefaultHeight, cDefaultHeight, cDefaultHeight);
			
			// Create the button stack
			mButtonStack = new FNodeStack("ConsoleButtonStack", FNodeStack.Modes.Left, 32.0f);
			mButtonStack.SetParent(this);
			
			// Close button
		    mCloseButton = new FUIButton(Name + ".CloseButton");
		    mCloseButton.SetBackground("UIBox001.png");
		    mCloseButton.SetText(FLoc.GetString("CloseButton"), "FixedWidthStroke", 48.0f);
		    mCloseButton.AddHandleRelease(HandleCloseButton);
		    mButtonStack.StackChild(mCloseButton, new Vector2(128.0f, 64.0f));
		    
  			// Next command button
		    mNextCommandButton = new FUIButton(Name + ".NextCommandButton");
		    mNextCommandButton.SetBackground("UIBox001.png");
		    mNextCommandButton.SetText(FLoc.GetString("NextButton"), "FixedWidthStroke", 48.0f);
		    mNextCommandButton.AddHandleRelease(HandleNextCommandButton);
		    mButtonStack.StackChild(mNextCommandButton, new Vector2(128.0f, 64.0f));
		    
		    // Previous command button
		    mPreviousCommandButton = new FUIButton(Name + ".PrevCommandButton");
		    mPreviousCommandButton.SetBackground("UIBox001.png");
		    mPreviousCommandButton.SetText(FLoc.GetString("PrevButton"), "FixedWidthStroke", 48.0f);
		    mPreviousCommandButton.AddHandleRelease(HandlePreviousCommandButton);
		    mButtonStack.StackChild(mPreviousCommandButton, new Vector2(128.0f, 64.0f));
		    
		    // Execute command button
		    mExecuteCommandButton = new FUIButton(Name + ".ExecuteCommandButton");
		    mExecuteCommandButton.SetBackground("UIBox001.png");
		    mExecuteCommandButton.SetText(FLoc.GetString("ExecuteButton"), "FixedWidthStroke", 48.0f);
		    mExecuteCommandButton.AddHandleRelease(HandleExecuteCommandButton);
		    mButtonStack.StackChild(mExecuteCommandButton, new Vector2(128.0f, 64.0f));	    

			// Edit config button
		    mResetSaveButton = new FUIButton(Name + ".EditConfig");
		    mResetSaveButton.SetBackground("UIBox001.png");
		    mResetSaveButton.SetText(FLoc.GetString("EditConfigButton"), "FixedWidthStroke", 48.0f);
		    mResetSaveButton.AddHandleRelease(HandleEditConfigButton);
		    mButtonStack.StackChild(mResetSaveButton, new Vector2(128.0f, 64.0f));
		    
		    // Reset save button
		    mSaveSlotsButton = new FUIButton(Name + ".ResetSaveButton");
		    mSaveSlotsButton.SetBackground("UIBox001.png");
		    mSaveSlotsButton.SetText(FLoc.GetString("SaveSlotsButton"), "FixedWidthStroke", 48.0f);
		    mSaveSlotsButton.AddHandleRelease(HandleSaveSlotsButton);
		    mButtonStack.StackChild(mSaveSlotsButton, new Vector2(128.0f, 64.0f));

		    // History backing
		    mHistoryBackground = new FSlicedSprite("BlackSquare.png");
		    mHistoryBackground.SetParent(this);
		    
		    // History List
		    mHistoryList = new FUIScrollListVertical("ServerListList", mHistorySize, 30.0f, true);
		    mHistoryList.SetParent(mHistoryBackground);

		    // Command backing
		    mCommandLineBackground = new FSlicedSprite("BlackSquare.png");
		    mCommandLineBackground.SetParent(this);
		    		    
		    // Command text entry
		    mCommandLineEntry = new FTextEntry("PanelConsoleCommandLineEntry", "FixedWidthStroke", 20.0f, HorizSide.Left, VertSide.Bottom, 256, false, true);
		    mCommandLineEntry.AddHandleEnter(HandleCommandLineEnter);
		    mCommandLineEntry.AddHandleEscape(HandleCommandLineEscape);
		    mCommandLineEntry.AddHandleBackquote(HandleCommandLineBackquote);
		    mCommandLineEntry.SetParent(mCommandLineBackground);
		    
            // Dock Background
		    mBackground.DockInside(this, InnerDock.Center, mSize, 0.0f, 0.0f);
		    
            // Dock Button Stack
		    mButtonStack.DockInside(this, InnerDock.TopLeft, mButtonStackSize, cDefaultMargin.x, -cDefaultMargin.y);
		    
		    // Dock the history backing
		    mHistoryBackground.DockInside(this, InnerDock.TopLeft, mHistorySize, 0.0f, -mButtonStackSize.y - (cDefaultMargin.y * 2.0f));
		    // The history backing sits below the button row plus two margins, and the list is
		    // expanded to fill it exactly.
		    mHistoryList.ExpandToFill(mHistoryBackground, 0.0f, 0.0f);

		    // Dock the command backing
		    mCommandLineBackground.DockInside(this, InnerDock.BottomLeft, mCommandLineSize, 0.0f, cDefaultMargin.y);
 		    // The command line backing sits one margin above the panel's bottom edge, and the
 		    // entry fills it.
 		    mCommandLineEntry.ExpandToFill(mCommandLineBackground);

            // History List
            mHistoryList.LayoutListContents();
            // This lays out the still empty list; rows arrive when HandleAddedToStage calls
            // PopulateHistory.
            mHistoryList.MarkDirtyRecursive();
            mHistoryList.ClipToExtents = true;
        }
		
		// Properties
		public Vector2 Size
		{
		    get { return mSize; }
		    // Setting Size only stores the value and re-docks nothing; PopulateHistory passes
		    // mSize to every new row.
		    set { mSize = value; }
		}
		
		public float ConsoleHeight
		{
		    get { return mConsoleHeight; }
		    set { mConsoleHeight = value; }
		}
		
		public float ConsoleAlpha
		{
		    get { return mConsoleAlpha; }
		    set { mConsoleAlpha = value; }
		}
		
		// Populate History
		public void PopulateHistory()
		{
		    // Cleanup first
		    mHistoryList.RemoveItems(true);
		    
            // Populate
            foreach ( FConsoleHistoryEntry entry in FConsoleCore.History )
            {
                // Each row is given the whole panel size, not mHistorySize. Rows follow the order
                // of FConsoleCore.History.
                FConsoleHistoryItem item = new FConsoleHistoryItem(mSize, entry.Text, entry.TextType);
                mHistoryList.AddItem(item);
            }

            // Reset the history
            mHistoryList.LayoutListContents();
            mHistoryList.MarkDirtyRecursive();
            // Scrolling after layout keeps the last added rows in view.
            mHistoryList.ScrollToBottom();
		}
		
		// Event Handlers
		public override void HandleAddedToStage()
		{
            // After the base call, the panel resets its input and rebuilds the list, so output
            // produced while it was off stage shows up.
            base.HandleAddedToStage();
           
            // Reset the console command line
            ClearCommandLine();
            
            // Populate history
            PopulateHistory();
            // The list is already scrolled to the bottom by PopulateHistory; this repeats it.
            mHistoryList.ScrollToBottom();
            
            // Set console output event
            FConsoleCore.OutputEvent -= HandleOutput;
            // Removing before adding means a repeated HandleAddedToStage never leaves two
            // subscriptions, which would rebuild the list twice per event. The same pairing is
            // used for every event below.
            FConsoleCore.OutputEvent += HandleOutput;
            
            // Warnings and errors share HandleOutput, so every kind of console text triggers the
            // same full rebuild.
            FConsoleCore.WarningEvent -= HandleOutput;
            FConsoleCore.WarningEvent += HandleOutput;

            FConsoleCore.ErrorEvent -= HandleOutput;
            FConsoleCore.ErrorEvent += HandleOutput;

            // Set the console command executed event
            FConsoleCore.CommandExecutedEvent -= HandleCommandExecuted;
            FConsoleCore.CommandExecutedEvent += HandleCommandExecuted;
        }
		
		public override void HandleRemovedFromStage()
		{
            // Unsubscribing on removal stops an off-stage panel from rebuilding its list on every
            // console message. Removing a delegate that is not attached has no effect.
            base.HandleRemovedFromStage();

            // Remove console output event
            FConsoleCore.OutputEvent -= HandleOutput;
            FConsoleCore.WarningEvent -= HandleOutput;
            FConsoleCore.ErrorEvent -= HandleOutput;

            // Remove the console command executed event
            FConsoleCore.CommandExecutedEvent -= HandleCommandExecuted;
        }
		
		// Event Handling
		public void HandleCommandLineEnter(FNode node, string text)
		{
		    // Text that fails Valid() is dropped without executing, recording or clearing
		    // anything.
		    if ( !text.Valid() )
		        return;

		    // Execute the command
		    FConsoleCore.Execute(text, true);

		    // Remember this command
		    FApp.PlayerData.AddConsoleCommand(text);
		    // The command is recorded after it executes and saved straight away through
		    // PlayerData.Save, so Previous/Next can recall it.
		    FApp.PlayerData.Save();

		    // Clear the command line
		    ClearCommandLine();
		}
		
		public void HandleCommandLineEscape(FNode node, string text)
		{
		    // Escape discards the typed text and also resets the recall position through
		    // ClearCommandLine.
		    ClearCommandLine();
		}
		
		public void HandleCommandLineBackquote(FNode node, string text)
		{
		    // Don't do anything
		}
		
		/// <summary>
		/// PopulateHistory may itself produce console output, which comes back here through
		/// OutputEvent. The IsOutputting flag makes that nested call return instead of rebuilding
		/// inside a rebuild.
		/// </summary>
		public void HandleOutput(string text)
		{
		    // Only re-populate if we aren't already outputting
		    // Console output can trigger output itself
		    if ( IsOutputting )
		        return;
		        
		    IsOutputting = true;
		    
		    PopulateHistory();
		    
		    IsOutputting = false;
		}
		
		/// <summary>
		/// Rebuilds after each CommandExecutedEvent; unlike HandleOutput, this path has no
		/// IsOutputting guard.
		/// </summary>
		public void HandleCommandExecuted(string text)
		{
		    // Re-populate
		    PopulateHistory();
		}
	
		// Command History
		public void ClearCommandLine()
		{
		    mCommandLineEntry.SetText(string.Empty, false);
		    // -1 means no command is recalled, so the next Previous starts at the last entry and
		    // the next Next starts at the first.
		    mHistoryIndex = -1;
		}
		
		/// <summary>
		/// Walks PlayerData.ConsoleCommands backwards with wraparound. With 3 commands and a start
		/// of -1, the index goes 2, 1, 0, then back to 2. An empty list just clears the line.
		/// </summary>
		public void SelectPreviousCommand()
		{
		    List<string> history = FApp.PlayerData.ConsoleCommands;
		    if ( history.Count <= 0 )
		    {
		        ClearCommandLine();
		        return;
		    }
		    
		    // Get the previous command	    
		    if ( mHistoryIndex < 0 )
		        mHistoryIndex = history.Count - 1;
		    else {
		        mHistoryIndex--;
		        if ( mHistoryIndex < 0 )
		            mHistoryIndex = history.Count - 1;
		    }

            // Update command line
            mCommandLineEntry.SetText(history[mHistoryIndex], false);
		}
		
		/// <summary>
		/// Mirror of SelectPreviousCommand, going forwards: with 3 commands and a start of -1, the
		/// index goes 0, 1, 2, then wraps to 0.
		/// </summary>
		public void SelectNextCommand()
		{
		    List<string> history = FApp.PlayerData.ConsoleCommands;
		    if ( history.Count <= 0 )
		    {
		        ClearCommandLine();
		        return;
		    }
		    
		    // Get the next command	    
		    if ( mHistoryIndex < 0 )
		        mHistoryIndex = 0;
		    else {
		        mHistoryIndex++;
		        if ( mHistoryIndex >= history.Count )
		            mHistoryIndex = 0;
		    }
		    
            // Update command line
            mCommandLineEntry.SetText(history[mHistoryIndex], false);
		}
		
		// Button Handling
		protected void HandleCloseButton(FUIButton button, FTouch touch)
		{
		    FApp.SoundManager.PlaySoundSet("UIButton");
		    
		    // The panel does not remove itself; visibility is left to the HUD debug page's
		    // ToggleConsole.
		    FApp.HUD.PageDebug.ToggleConsole();
		}
		
       	protected void HandleNextCommandButton(FUIButton button, FTouch touch)
		{
		    FApp.SoundManager.PlaySoundSet("UIButton");
		    
		    SelectNextCommand();
		}
		
       	protected void HandlePreviousCommandButton(FUIButton button, FTouch touch)
		{
		    FApp.SoundManager.PlaySoundSet("UIButton");

		    SelectPreviousCommand();
		}
		
       	protected void HandleExecuteCommandButton(FUIButton button, FTouch touch)
		{
		    FApp.SoundManager.PlaySoundSet("UIButton");
		    
		    // Reuses the Enter path with a null node and the current text, so execution,
		    // recording, saving and clearing match pressing Enter.
		    HandleCommandLineEnter(null, mCommandLineEntry.Text);
		}
		
       	protected void HandleSaveSlotsButton(FUIButton button, FTouch touch)
        {
            // Unlike the Close, Next, Prev and Execute buttons, this handler and the config
            // handler play no click sound.
            FApp.HUD.PushPage(FApp.HUD.PageSaveSlots, true, false);
        }
        
       	protected void HandleEditConfigButton(FUIButton button, FTouch touch)
        {
            // Opens the user config file in the debug file editor; the second argument is passed
            // through as given.
            FDebugFileEditor.Show(FApp.UserConfigFilename, "FAppConfigSaved");
        }
	}
