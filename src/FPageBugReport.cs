/*
 * Presents a modal bug-report form with a name field, a details field and a submit button, and
 * sends the entered text through FPluginRelay.ReportBug. The constructor builds the node tree and
 * passes the same Tab, Escape and Enter handlers to each of the four focusable controls. mTabNodes
 * fixes the Tab order as close button, name, details, submit. Focus lives in mFocusNode and is
 * mirrored into Futile's focus list only through SetFocus. HandleUpdate restores an initial focus
 * whenever none is held, and enables submit only while both fields have text. The reporter's name
 * is prefilled from FApp.PlayerData and saved back there when it changes.
 */
using UnityEngine;

public class FPageBugReport : FUIPage
{
	protected FUICollider mCollider;
	protected FNode mDialog;
	protected FSlicedSprite mBackground;

	protected FNode mTitleBar;
	protected FUIButton mCloseButton;
	protected FLabel mTitleLabel;

	protected FNodeStack mContents;

	protected FNode mNameNode;
	protected FLabel mNameLabel;
	protected FSlicedSprite mNameTextBackground;
	protected FTextEntry mNameTextEntry;

	protected FNode mDetailsNode;
	protected FLabel mDetailsLabel;
	protected FSlicedSprite mDetailsTextBackground;
	protected FTextEntry mDetailsTextEntry;

	protected FUIButton mSubmitButton;

	protected FNode mFocusNode;
	/// <summary>
	/// The order here is the Tab order used by HandleTab, and only members of this list can take
	/// focus through HandleChildWantFocus.
	/// </summary>
	protected System.Collections.Generic.List<FNode> mTabNodes = new System.Collections.Generic.List<FNode>();





	//============================================================================
	// Static constants


	public static readonly float cMargin = 24.0f;
	public static readonly float cTitleBarHeight = 96.0f;

	public static readonly float cNameNodeHeight = 96.0f;

	public static readonly float cSubmitButtonHeight = 96.0f;





	//============================================================================
	// Construction




	public 
	FPageBugReport( string name )
	: base( name )
	{
		Modal = true;

		TransitionStyle = TransitionStyles.Scale;

		
		mCollider = new FUICollider( Name + ".Collider", false );
		mCollider.SetParent( this );

		mDialog = new FNode( Name + ".Dialog" );
		mDialog.SetParent( this );
		
		mBackground = new FSlicedSprite( Name + ".Background", "BlackSquare.png" );
		mBackground.SetParent( mDialog );

		mTitleBar = new FNode( Name + ".TitleBar" );
		mTitleBar.SetParent( mDialog );
		
		mCloseButton = new FUIButton( Name + ".TitleBar.CloseButton" );
		mCloseButton.SetParent( mTitleBar );
		mCloseButton.SetBackground( "ButtonClose.png" );
		mCloseButton.FocusBackgroundSprite = "ButtonClose.png";
		mCloseButton.NonFocusBackgroundSprite = "ButtonClose.png";
		mCloseButton.WantsFocus = true;
		mCloseButton.AddHandleRelease( HandleCloseButton );
		mCloseButton.AddHandleTab( HandleTab );
		mCloseButton.AddHandleEscape( HandleEscape );
		mCloseButton.AddHandleEnter( HandleEnter );
		
		mTitleLabel = new FLabel( Name + ".TitleBar.TitleLabel", "DefaultStyle", string.Empty, 64, true, true );
		mTitleLabel.SetParent( mTitleBar );
		mTitleLabel.Text = FLoc.GetString("BugReport.Title");
		mTitleLabel.Color = FUI.Colors.UITitle;
	

		mContents = new FNodeStack( Name + ".Contents", FNodeStack.Modes.VERTICAL, cMargin );
		mContents.SetParent( mDialog );


		mNameNode = new FNode( Name + ".NameNode" );

		mNameLabel = new FLabel( Name + ".NameNode.NameLabel", "DefaultStyle", string.Empty, 48, true, true );
		mNameLabel.SetParent( mNameNode );
		mNameLabel.Justify( FNode.Sides.LEFT, FNode.Sides.MID );
		mNameLabel.Text = FLoc.GetString("BugReport.Name");
		mNameLabel.Color = FUI.Colors.UITitle;

		mNameTextBackground = new FSlicedSprite( Name + ".NameNode.NameTextBackground", "WhiteSquare.png" );
		mNameTextBackground.Color = FColorNames.Get( "DarkGray" );
		mNameTextBackground.SetParent( mNameNode );

		// The name entry is capped at FPlayerData.cBugReportNameMaxLength characters, while the
		// details entry below uses a fixed 512.
		mNameTextEntry = new FTextEntry( Name + ".NameNode.TextEntry", "DefaultStyle", 48, HorizSide.LEFT, VertSide.BOTTOM, FPlayerData.cBugReportNameMaxLength, false, true );
		mNameTextEntry.SetParent( mNameNode );

		mNameTextEntry.AddHandleEnter( HandleEnter );
		mNameTextEntry.AddHandleTab( HandleTab );
		mNameTextEntry.AddHandleEscape( HandleEscape );
		mNameTextEntry.AddHandleWantFocus( HandleChildWantFocus );


		mDetailsNode = new FNode( Name + ".DetailsNode" );

		mDetailsLabel = new FLabel( Name + ".DetailsNode.DetailsLabel", "DefaultStyle", string.Empty, 48, true, true );
		mDetailsLabel.Justify( FNode.Sides.LEFT, FNode.Sides.MID );
		mDetailsLabel.SetParent( mDetailsNode );
		mDetailsLabel.Text = FLoc.GetString("BugReport.Details");
		mDetailsLabel.Color = FUI.Colors.UITitle;

		mDetailsTextBackground = new FSlicedSprite( Name + ".DetailsNode.DetailsTextBackground", "WhiteSquare.png" );
		mDetailsTextBackground.Color = FColorNames.Get( "DarkGray" );
		mDetailsTextBackground.SetParent( mDetailsNode );

		mDetailsTextEntry = new FTextEntry( Name + ".DetailsNode.TextEntry", "DefaultStyle", 48, HorizSide.LEFT, VertSide.BOTTOM, 512, false, true );
		mDetailsTextEntry.SetParent( mDetailsNode );

		mDetailsTextEntry.AddHandleEnter( HandleEnter );
		mDetailsTextEntry.AddHandleTab( HandleTab );
		mDetailsTextEntry.AddHandleEscape( HandleEscape );
		mDetailsTextEntry.AddHandleWantFocus( HandleChildWantFocus );


		// The standard button gets the same Tab, Escape and Enter handlers as the other controls,
		// so keyboard navigation behaves the same on each.
		mSubmitButton = FUI.Buttons.AllocateStandardButton( "SubmitButton", HandleSubmitButton, HandleTab, HandleEscape, HandleEnter );
		mSubmitButton.SetParent( mDialog );


		mTabNodes.Add( mCloseButton );
		mTabNodes.Add( mNameTextEntry );
		mTabNodes.Add( mDetailsTextEntry );
		mTabNodes.Add( mSubmitButton );
	}





	//============================================================================
	// Public interface




	public override void
	LayoutPage()
	{
		base.LayoutPage();

		Vector2 dialogSize = new Vector2( 1200, 800 );

		mCollider.DockInside( this, InnerDock.CENTER, Futile.Screen.Size, 0, 0 );

		mDialog.DockInside( this, InnerDock.CENTER, dialogSize, 0, 0 );

		mBackground.DockInside( mDialog, InnerDock.CENTER, dialogSize, 0, 0 );
		
		// Worked sizes with a margin of 24: the title bar is 1152 x 96, the close button 96 x 96,
		// and the title label 1152 - 96 - 24 = 1032 wide.
		Vector2 titleBarSize = new Vector2( dialogSize.x - (cMargin*2.0f), cTitleBarHeight );

		mTitleBar.DockInside( mDialog, InnerDock.TOP, titleBarSize, new Vector2(0, -cMargin) );

		Vector2 closeButtonSize = new Vector2( titleBarSize.y, titleBarSize.y );

		mCloseButton.DockInside( mTitleBar, InnerDock.LEFT, closeButtonSize, Vector2.zero );

		Vector2 titleLabelSize = new Vector2( titleBarSize.x - closeButtonSize.x - cMargin, titleBarSize.y );
		
		mTitleLabel.DockInside( mTitleBar, InnerDock.RIGHT, titleLabelSize, Vector2.zero );

		// Contents height is 800 - 24 - 96 - 24 - 24 = 632, leaving a margin above and below the
		// title bar and at the bottom.
		Vector2 contentsSize = new Vector2( dialogSize.x - (cMargin*2.0f), dialogSize.y - cMargin - titleBarSize.y - cMargin - cMargin );
		
		mContents.DockInside( mDialog, InnerDock.BOTTOM, contentsSize, new Vector2(0, cMargin) );
		// Clearing first lets every layout pass restack the same three nodes.
		mContents.ClearStack( false );
		

		// layout - name
		Vector2 nameNodeSize = new Vector2( dialogSize.x - (cMargin*2.0f), cNameNodeHeight );
		
		mContents.StackChild( mNameNode, nameNodeSize );
		
		// The label takes a fifth of the row (230.4 of 1152), and the entry and its background
		// share the remaining 921.6 on the right.
		Vector2 nameLabelSize = new Vector2( nameNodeSize.x * 0.2f, nameNodeSize.y );
		
		mNameLabel.DockInside( mNameNode, InnerDock.LEFT, nameLabelSize, Vector2.zero );

		Vector2 nameEntrySize = new Vector2( nameNodeSize.x - nameLabelSize.x, nameNodeSize.y );

		mNameTextBackground.DockInside( mNameNode, InnerDock.RIGHT, nameEntrySize, Vector2.zero );

		mNameTextEntry.DockInside( mNameNode, InnerDock.RIGHT, nameEntrySize, Vector2.zero );
		
				
		// layout - details node
		Vector2 detailsNodeSize = new Vector2( dialogSize.x - (cMargin*2.0f), contentsSize.y - nameNodeSize.y - cMargin - cSubmitButtonHeight - cMargin );

		mContents.StackChild( mDetailsNode, detailsNodeSize );


		Vector2 detailsLabelSize = new Vector2( detailsNodeSize.x, cNameNodeHeight );
		
		mDetailsLabel.DockInside( mDetailsNode, InnerDock.TOPLEFT, detailsLabelSize, Vector2.zero );

		// Below the 96-high caption, the entry and its background get 392 - 96 = 296.
		Vector2 detailsEntrySize = new Vector2( detailsNodeSize.x, detailsNodeSize.y - detailsLabelSize.y );

		mDetailsTextBackground.DockInside( mDetailsNode, InnerDock.BOTTOM, detailsEntrySize, Vector2.zero );

		mDetailsTextEntry.DockInside( mDetailsNode, InnerDock.BOTTOM, detailsEntrySize, Vector2.zero );


		// layout - submit button
		Vector2 submitButtonSize = new Vector2( cSubmitButtonHeight * 3, cSubmitButtonHeight );

		mContents.StackChild( mSubmitButton, submitButtonSize );

		
		MarkDirtyRecursive();
	}





	//============================================================================
	// UI handlers



	public bool
	IsTextEntryOn()
	{
		// Returns true whenever the page is on stage, regardless of which control has focus.
		return OnStage;
	}




	public override void 
	TransitionOut()
	{
		// Routes the no-argument transition to the dialog node, the same node that
		// HandleAddedToStage and CloseDialog animate.
		TransitionOut( mDialog );
	}




	public override void 
	HandleAddedToStage()
	{
		base.HandleAddedToStage();

		TransitionIn( mDialog );
	
		// Focus is dropped here, and the next HandleUpdate sees no focus and calls
		// SetInitialFocus.
		SetFocus( null );

		if ( mNameTextEntry != null && mDetailsTextEntry != null )
		{
			// Each opening starts with the saved name and an empty details field.
			mNameTextEntry.SetText( FApp.PlayerData.BugReportName );
			mDetailsTextEntry.SetText( string.Empty );
		}
	}




	public override void 
	HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();

		// Clearing focus leaves no control of this page registered with Futile after removal.
		SetFocus( null );
	}




	protected override void 
	HandleUpdate()
	{
		base.HandleUpdate();

		// This runs every update, so it also recovers focus that was cleared elsewhere, such as by
		// HandleAddedToStage.
		if ( mFocusNode == null )
		{
			SetInitialFocus();
		}

		if ( mNameTextEntry != null && mDetailsTextEntry != null && mSubmitButton != null )
		{
			// Submit stays disabled while either field is empty, matching the guard in SubmitBug.
			if ( string.IsNullOrEmpty( mNameTextEntry.Text ) || string.IsNullOrEmpty( mDetailsTextEntry.Text ) )
			{	
				mSubmitButton.Disable( true, false );	
			}
			else
			{
				mSubmitButton.Enable( true, false );	
			}
		}
	}





	protected void 
	HandleCloseButton( FUIButton button, FTouch touch )
	{
		CloseDialog();
	}




	protected void 
	HandleSubmitButton( FUIButton button, FTouch touch )
	{
		FApp.SoundManager.PlaySoundSet( "UIButton" );

		// SubmitBug may return without reporting if a field is empty, but the dialog closes either
		// way.
		SubmitBug();
		CloseDialog();
	}




	protected void 
	SetInitialFocus()
	{
		if ( mNameTextEntry != null && mDetailsTextEntry != null )
		{
			// A reporter with no saved name starts on the name field; one with a saved name goes
			// straight to details.
			if ( string.IsNullOrEmpty( FApp.PlayerData.BugReportName ) )
			{
				SetFocus( mNameTextEntry );
			}
			else
			{
				SetFocus( mDetailsTextEntry );
			}
		}
	}




	protected void 
	SetFocus( FNode node )
	{
		// At most one node from this page is registered with Futile at a time, because the old
		// node is removed before the new one is added. Passing null only clears focus.
		if ( mFocusNode != null )
		{
			Futile.Instance.RemoveFocusNode( mFocusNode );
		}

		mFocusNode = node;

		if ( mFocusNode != null )
		{
			Futile.Instance.AddFocusNode( mFocusNode );
		}
	}




	protected int 
	GetTabIndex( FNode node )
	{
		for (int i = 0; i < mTabNodes.Count; ++i)
		{
			if (mTabNodes[i] == node)
			{
				return i;
			}
		}

		// -1 means the node is not in the Tab order, which includes a null focus.
		return -1;
	}




	public void 
	HandleTab( FNode node, string text, bool forward )
	{
		// Focus outside the Tab order, or no focus at all, is not stepped; the initial focus is
		// restored instead.
		int currTabIndex = GetTabIndex( mFocusNode );
		if ( currTabIndex < 0 )
		{
			// Focus has been lost. Restore it.
			SetInitialFocus();
			return;
		}

		int direction = 1;
		if (forward == false)
		{
			direction = -1;
		}

		// Steps in the chosen direction, wrapping at both ends, and stops at the first node that
		// can take focus. With four nodes, forward from submit (3) tries 4, wraps to 0 and focuses
		// the close button, and backward from close (0) wraps to 3. If no other node can take
		// focus, the loop comes back to the start index and focus stays unchanged.
		int tabIndex = currTabIndex + direction;
		while ( tabIndex != currTabIndex )
		{

			if ( tabIndex >= mTabNodes.Count )
			{
				tabIndex = 0;
			}
			else if ( tabIndex < 0 )
			{
				tabIndex = mTabNodes.Count-1;
			}

			if ( mTabNodes[tabIndex].CanGainFocus() == true )
			{
				SetFocus( mTabNodes[tabIndex] );
				break;
			}

			tabIndex += direction;
		}
	}




	public void
	HandleChildWantFocus( FNode childNode )
	{
		if (childNode == null)
		{
			return;
		}

		// Requests from controls outside the Tab order are ignored.
		if ( ! mTabNodes.Contains( childNode ) )
		{
			return;
		}
	
		SetFocus( childNode );
	}




	public void 
	HandleEscape( FNode node, string text )
	{
		FApp.SoundManager.PlaySoundSet( "UIButton" );

		// Escape discards unsaved edits: the name reverts to the saved value and the details are
		// cleared before the dialog closes.
		if ( node == mNameTextEntry )
		{
			mNameTextEntry.SetText( FApp.PlayerData.BugReportName );
		}
		else if ( node == mDetailsTextEntry )
		{
			mDetailsTextEntry.SetText( string.Empty );
		}
		
		CloseDialog();
	}




	protected void 
	HandleEnter( FNode node, string text )
	{
		FApp.SoundManager.PlaySoundSet( "UIButton" );

		// In the name field, Enter saves a non-empty name to player data or restores the saved
		// name if the field was emptied. In the details field, Enter only plays the sound.
		if ( node == mNameTextEntry )
		{
			if ( string.IsNullOrEmpty( text ) )
			{
				mNameTextEntry.SetText( FApp.PlayerData.BugReportName );
			}
			else
			{
				SaveBugReporterName();
			}
		}
		else if ( node == mCloseButton )
		{
			CloseDialog();
		}
		else if ( node == mSubmitButton )
		{
			SubmitBug();
			CloseDialog();
		}
	}




	protected void 
	SaveBugReporterName()
	{
		if ( mNameTextEntry == null )
		{
			return;
		}

		// An unchanged name skips the player-data save.
		if ( mNameTextEntry.Text == FApp.PlayerData.BugReportName )
		{
			return;
		}

		FApp.PlayerData.BugReportName = mNameTextEntry.Text;
		FApp.PlayerData.Save();
	}




	public void 
	ScreenShotOn()
	{
		if ( OnStage )
		{
			// Hides only the dialog, and only while the page is on stage; ScreenShotOff reverses
			// it.
			mDialog.Visible = false;
		}
	}


	
	
	public void 
	ScreenShotOff()
	{
		if ( OnStage )
		{
			mDialog.Visible = true;
		}
	}




	protected void 
	SubmitBug()
	{
		if ( mNameTextEntry == null || mDetailsTextEntry == null )
		{
			return;
		}

		// Both fields must hold text; otherwise nothing is saved or sent.
		if ( string.IsNullOrEmpty( mNameTextEntry.Text ) || string.IsNullOrEmpty( mDetailsTextEntry.Text ) )
		{
			return;
		}

		// The name is saved before sending, so it prefills the next report.
		SaveBugReporterName();
		
		FPluginRelay.ReportBug( mNameTextEntry.Text, mDetailsTextEntry.Text );
	}




	protected void 
	CloseDialog()
	{
		// The close button, the submit button, Escape, and Enter on close or submit all end here.
		FApp.SoundManager.PlaySoundSet( "UIButtonClose" );

		TransitionOut( mDialog );
	}
	
}
