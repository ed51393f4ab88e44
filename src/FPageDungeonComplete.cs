using UnityEngine;

/// <summary>
/// Custom HUD page to show when we have won the current level
/// </summary>
public class FPageDungeonComplete : FUIPage
{
	// Should we show the share buttons
	protected const bool cShowShareButtonsInFinalBuild = true;

	// Background collider
	protected FUICollider mCollider;

	// Dialog holder node
	protected FNode mDialog;

	// Continue button
	protected FUIButton mCloseButton;

	// HUD Overlay sprite
	protected FSprite mHUDCover;

	// The name of the dungeon text
	protected FLabelDropshadow mDungeonLabel;

	// Percent complete label
	protected FLabelDropshadow mPercentCompleteLabel;

	// Time completed label
	protected FLabelDropshadow mTimeSpentLabel;

	// Share button
	protected FUIButton mShareButton;

	// Heart sprites and labels
	protected FSprite mHealthSprite;
	protected FLabelDropshadow mHealthLabel;

	// Currency things
	protected FSprite mCurrencySprite;
	protected FUIPinballText mCurrencyLabel;

	// Key Card Stuff
	protected FSprite mKeyCardSprite;
	protected FLabelDropshadow mKeyCardLabel;

	// Override the dungeon name text
	public string OverrideDungeonName;
	
	// Last touch position on page
	protected Vector2 mLastTouchPos = Vector2.zero;

	/// <summary>
	/// Modal fade page. Its constructor builds the node tree, and every HUD element is parented to
	/// mHUDCover so it can be docked as one panel.
	/// </summary>
	public FPageDungeonComplete( string name ) : base( name )
	{
		// This is a modal page
		this.Modal = true;
		this.DarkenLower = true;

		// Show a fade
		this.TransitionStyle = TransitionStyles.Fade;

		// Create the collider
		mCollider = new FUICollider( this.Name + ".BGCollider", false );
		mCollider.SetParent( this );

		// Create the dialog node and the backing
		mDialog = new FNode( this.Name + ".Dialog" );
		mDialog.SetParent( this );

		// Create the background
		mHUDCover = new FSprite( this.Name + ".HUDCover", "BlackSquare.png" );
		mHUDCover.SetParent( mDialog );

		// Create the sprites
		mCloseButton = new FUIButton( this.Name + ".CloseButton" );
		mCloseButton.SetBackground( "ContinueButtonBG.png" );
		mCloseButton.SetForegroundColor( Color.white );
		mCloseButton.SetText( FLoc.GetString( "ContinueButton" ), "DefaultStyle", 24.0f, 0.0f );
		mCloseButton.AddHandleTap( this.HandleCancelButton );
		mCloseButton.SetParent( mDialog );

		// Create the dungeon name label
		mDungeonLabel = new FLabelDropshadow(this.Name + ".DungeonNameLabel", "DefaultStyle", "0", 48.0f);
		mDungeonLabel.Wrap( true );
		mDungeonLabel.SetTextColor( FUI.Colors.Red, FUI.Colors.Black );
		mDungeonLabel.SetParent( mDialog );

		// Create the percent complete label
		mPercentCompleteLabel = new FLabelDropshadow( this.Name + ".PercentCompleteLabel", "DefaultStyle", "0", 24.0f);
		mPercentCompleteLabel.Wrap( true );
		mPercentCompleteLabel.SetTextColor( FUI.Colors.White, FUI.Colors.Black );
		mPercentCompleteLabel.SetParent( mHUDCover );

		// Create the time spent label
		mTimeSpentLabel = new FLabelDropshadow(this.Name + ".TimeSpentLabel", "DefaultStyle", "0", 24.0f);
		mTimeSpentLabel.Wrap( true );
		mTimeSpentLabel.SetTextColor( FUI.Colors.White, FUI.Colors.Black );
		mTimeSpentLabel.SetParent( mHUDCover );

		// Sharing capability
		mShareButton = new FUIButton( this.Name + ".FacebookButton" );
		mShareButton.SetBackground( "ShareButton.png" );
		mShareButton.AddHandleRelease( HandleShareButton );

		// Create the heart bits
		mHealthSprite = new FSprite( this.Name + ".HealthSprite", "HUDHeartFull.png" );
		mHealthSprite.SetParent( mHUDCover );
		mHealthLabel = new FLabelDropshadow( this.Name + ".HealthLabel", "DefaultStyle", "0", 32.0f );
		mHealthLabel.Justify( FNode.Sides.Middle, FNode.Sides.Bottom );
		mHealthLabel.SetParent( mHUDCover );

		// Create the currency bits
		mCurrencySprite = new FSprite( this.Name + ".CurrencySprite", "HUDCoin.png" );
		mCurrencySprite.SetParent( mHUDCover );

		// Create the keycard bits
		mKeyCardSprite = new FSprite( this.Name + ".KeyCardSprite", "HUDKeyCard.png" );
		mKeyCardSprite.SetParent( mHUDCover );

		// Create the cache value labels
		mCurrencyLabel = new FUIPinballText( this.Name + ".CurrencyLabel", "DefaultStyle", "0", 32.0f );
		mCurrencyLabel.Justify( FNode.Sides.Left, FNode.Sides.Bottom );
		mCurrencyLabel.SetParent( mHUDCover );

		// Create the map key label
		mKeyCardLabel = new FLabelDropshadow( this.Name + ".KeyCardLabel", "DefaultStyle", "0", 32.0f );
		mKeyCardLabel.Justify( FNode.Sides.Left, FNode.Sides.Bottom );
		mKeyCardLabel.SetParent( mHUDCover );

		// Setup OS sharing button
		if ( cShowShareButtonsInFinalBuild )
		{
			// The share button only joins the tree when the flag is set. Layout and the entrance
			// animation test the same flag.
			mShareButton.SetParent(mDialog);
		}
	} // Constructor

	#region Layout
	public override void LayoutPage()
	{
		// First layout the base legend page
		base.LayoutPage();

		// The background collider is the full screen
		mCollider.DockInside( this, InnerDock.Center, Futile.Screen.Size, 0.0f, 0.0f );

		// Layout the center around the screen
		mDialog.DockInside( this, InnerDock.Center, Futile.Screen.Size, 0.0f, 0.0f );

		// Get the HUD size
		Vector2 HUDSize = FApp.HUD.PageLegendWorld.HUDSize;

		// Store the sidebar width
		float finalScreenWidth = Futile.Screen.Width;

		// Store the height of the top bar if we decide to give it some padding
		float topHeight = 0.0f;

		// Store a fixed padding size for the top bars
		Vector2 HUDHeartSize = new Vector2( 96.0f, 96.0f );
		Vector2 HUDLabelSize = new Vector2( 256.0f, 96.0f );
		// The HUD metrics scale with the HUD height, at 8 per 100 units. A HUD 120 tall gives a
		// padding of 9.6.
		float HUDTopPadding = 8.0f * HUDSize.y / 100.0f;

		// Check to see if we should layout vertically or horizontally
		if ( Futile.Screen.IsWidescreen )
		{
			// Setup the size of the legend in the scene
			HUDSize.x = 256.0f;
			// On widescreen the HUD becomes a 256 wide sidebar on the left, and the level name and
			// continue button shift into the space that remains.
			mHUDCover.DockInside( mDialog, InnerDock.Left, HUDSize, 0.0f, 0.0f );

			// Adjust the size of the dialog window
			finalScreenWidth -= HUDSize.x;

			// Setup the currency display stuff
			Vector2 HUDCoinSize = new Vector2( 64.0f, 64.0f );
			// The label gets the sidebar width minus three 8 pixel gaps and the coin icon, so 256
			// - 24 - 64 = 168.
			Vector2 labelSize = new Vector2( HUDSize.x - 8.0f - 8.0f - 8.0f - HUDCoinSize.x, HUDCoinSize.y );

			mCurrencySprite.DockInside( mHUDCover, InnerDock.TopLeft, HUDCoinSize, 8.0f, -8.0f );
			mCurrencyLabel.DockOutside( mCurrencySprite, OuterDock.Left, labelSize, 8.0f, -6.0f );

			// Layout the map key below the currency
			mKeyCardSprite.DockOutside( mCurrencySprite, OuterDock.BottomLeft, HUDCoinSize, 0.0f, -8.0f );
			mKeyCardLabel.DockOutside( mKeyCardSprite, OuterDock.Left, labelSize, 8.0f, -6.0f );

			mHealthSprite.DockOutside( mKeyCardLabel, OuterDock.Bottom, HUDHeartSize, -HUDHeartSize.x / 2.0f, -4.0f );
			mHealthLabel.DockInside( mHealthSprite, InnerDock.Center, HUDHeartSize, 0.0f, -4.0f );

			// Layout the continue button
			mCloseButton.DockInside( mDialog, InnerDock.BottomCenter, 288.0f, 96.0f, -HUDSize.x / 2.0f, 64.0f );

			// Position the time spent and percent complete labels below the key
			mTimeSpentLabel.DockOutside( mKeyCardSprite, OuterDock.BottomLeft, HUDLabelSize, -16.0f, -HUDHeartSize.y - 32.0f - 4.0f );
			mPercentCompleteLabel.DockOutside( mTimeSpentLabel, OuterDock.BottomLeft, HUDLabelSize, 2.0f, -4.0f );
		}
		else
		{
			mHUDCover.DockInside( mDialog, InnerDock.Top, HUDSize, 0.0f, 0.0f );

			// Update the top height
			topHeight = HUDSize.y;

			// Setup the currency display stuff
			Vector2 HUDCoinSize = new Vector2( 72.0f * HUDSize.y / 100.0f, 72.0f * HUDSize.y / 100.0f );
			// In the top bar, a HUD 100 tall gives a 72 square coin and a label 120 wide. Both
			// scale linearly with the HUD height.
			Vector2 labelSize = new Vector2( 120.0f * HUDSize.y / 100.0f, HUDCoinSize.y );

			mCurrencySprite.DockInside( mHUDCover, InnerDock.Right, HUDCoinSize, HUDTopPadding, 0.0f );
			mCurrencyLabel.DockOutside(mCurrencySprite, OuterDock.Left, labelSize, HUDTopPadding, -HUDTopPadding * 0.75f );

			// Layout the map key left of the currency
			mKeyCardSprite.DockOutside( mCurrencyLabel, OuterDock.Left, HUDCoinSize, HUDTopPadding, HUDTopPadding * 0.75f );
			mKeyCardLabel.DockOutside( mKeyCardSprite, OuterDock.Left, labelSize, HUDTopPadding, -HUDTopPadding * 0.75f );

			mHealthSprite.DockOutside( mKeyCardLabel, OuterDock.Left, HUDHeartSize, HUDTopPadding * 4.0f, HUDTopPadding * 0.75f );
			mHealthLabel.DockInside( mHealthSprite, InnerDock.Center, HUDHeartSize, 2.0f, -4.0f );

			// Layout the continue button
			mCloseButton.DockInside( mDialog, InnerDock.BottomCenter, 288.0f, 96.0f, 0.0f, 64.0f );

			// Position the time spent and percent complete labels left of the health
			mTimeSpentLabel.DockOutside( mHealthSprite, OuterDock.Left, HUDLabelSize, HUDTopPadding * 2.0f, 0.0f );
			mPercentCompleteLabel.DockOutside( mTimeSpentLabel, OuterDock.Left, HUDLabelSize, HUDTopPadding * 2.0f, 0.0f );
		}

		// Layout the name of the level
		mDungeonLabel.DockInside( mDialog, InnerDock.TopLeft, finalScreenWidth, 128.0f, 0.0f, -32.0f - topHeight );

		// Layout the share button
		if (cShowShareButtonsInFinalBuild)
		{
			mShareButton.DockOutside( mCloseButton, OuterDock.BottomRight, 96.0f, 96.0f, -16.0f, 0.0f );
		}

		// Reflush the layout
		this.MarkDirtyRecursive();
	} // LayoutPage
	#endregion

	#region Stage Handlers
	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		// Get the world we are in right now
		string dungeonName = FCoreUtil.Valid( this.OverrideDungeonName ) ? this.OverrideDungeonName : FLoc.GetString( "Dungeon." + FApp.World.ProtoWorld.Name );
		if ( FCoreUtil.Valid( dungeonName ) == false )
		{
			// With no readable dungeon name the page closes immediately, before the world is
			// paused or the share handler is added. HandleRemovedFromStage may then unpause and
			// unsubscribe without a matching pause or subscribe.
			this.Close();
			return;
		}
		// The override is used for a single showing only and is cleared once it has been read.
		this.OverrideDungeonName = null;

		// Transition in our dialog
		TransitionIn( mDialog );

		// Pause the world
		FApp.World.Pause( true, true );

		// Update page content with real values
		this.SyncUIBits( dungeonName );

		// Hide everything for doing animations
		mPercentCompleteLabel.SetVisibleRecursive( false );
		// Each animated element starts hidden and becomes visible through its own sequence.
		mTimeSpentLabel.SetVisibleRecursive( false );
		mDungeonLabel.SetVisibleRecursive( false );
		mShareButton.SetVisibleRecursive( false );

		// Start up our random animation
		mPercentCompleteLabel.StopAllActions( false );
		mTimeSpentLabel.StopAllActions( false );
		mDungeonLabel.StopAllActions( false );
		// Actions from an earlier showing are stopped first, so reopening the page does not stack
		// sequences.
		mShareButton.StopAllActions( false );

		// Dungeon name
		FEntityActionSequence nameShakeSequence = new FEntityActionSequence();
		nameShakeSequence.AddAction( new FEntityActionDelay( 0.25f ) );
		nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { mDungeonLabel.SetVisibleRecursive( true ); } ) );
		nameShakeSequence.AddAction( new FEntityActionTweenPropertyToFloat( 0.25f, "Scale", 5.00f, 1.00f, GoEaseType.BackOut ) );
		nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { FApp.HUD.CreateAndAddPunchPositionAction( mDungeonLabel, 10, 0.3f, 3 ); } ) );
		mDungeonLabel.AddAction( nameShakeSequence );
		
		// Time spent shake sequence
		nameShakeSequence = new FEntityActionSequence();
		// Delays of 0.25, 0.75, 1.25 and 1.5 seconds stagger the reveals. Each pop lasts 0.25
		// seconds, scaling from 5 down to 1 before the punch shake.
		nameShakeSequence.AddAction( new FEntityActionDelay( 0.75f ) );
		nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate() { mTimeSpentLabel.SetVisibleRecursive( true ); } ) );
		nameShakeSequence.AddAction( new FEntityActionTweenPropertyToFloat( 0.25f, "Scale", 5.00f, 1.00f, GoEaseType.BackOut ) );
		nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { FApp.HUD.CreateAndAddPunchPositionAction( mTimeSpentLabel, 10, 0.3f, 3 ); } ) );
		mTimeSpentLabel.AddAction( nameShakeSequence );

		// Percent complete shake sequence
		nameShakeSequence = new FEntityActionSequence();
		nameShakeSequence.AddAction( new FEntityActionDelay( 1.25f ) );
		nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { mPercentCompleteLabel.SetVisibleRecursive( true ); } ) );
		nameShakeSequence.AddAction( new FEntityActionTweenPropertyToFloat( 0.25f, "Scale", 5.00f, 1.00f, GoEaseType.BackOut ) );
		nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { FApp.HUD.CreateAndAddPunchPositionAction( mPercentCompleteLabel, 10, 0.3f, 3 ); } ) );
		mPercentCompleteLabel.AddAction( nameShakeSequence );


		if (cShowShareButtonsInFinalBuild)
		{
			// Enable the share button
			mShareButton.Enable( true );

			// Share button shake sequence
			nameShakeSequence = new FEntityActionSequence();
			nameShakeSequence.AddAction( new FEntityActionDelay( 1.50f ) );
			nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { mShareButton.SetVisibleRecursive( true ); } ) );
			nameShakeSequence.AddAction( new FEntityActionTweenPropertyToFloat( 0.25f, "Scale", 5.00f, 1.00f, GoEaseType.BackOut ) );
			nameShakeSequence.AddAction( new FEntityActionCallMethod( delegate () { FApp.HUD.CreateAndAddPunchPositionAction( mShareButton, 10, 0.3f, 3 ); } ) );
			mShareButton.AddAction( nameShakeSequence );

			// Add the completion handler
			FSocialManager.ShareCompleteAction += ShareComplete;
		}
	} // HandleAddedToStage

	/// <summary>
	/// Update the values on the gui
	/// </summary>
	/// <param name="dungeonName">The name of the dungeon we have completed</param>
	protected void SyncUIBits( string dungeonName )
	{
		// Make sure we have a valid player first
		if ( FApp.PlayerStats == null )
		{
			// Without player stats, the labels keep their earlier or default "0" text.
			return;
		}

		// Sync the heart counter
		this.SyncHearts( FApp.PlayerStats.Health, FApp.PlayerStats.MaxHealth );

		// Sync the currency
		this.SyncCurrency( FApp.PlayerStats.Coins );

		// Sync the map key counter
		this.SyncKeyCards( FApp.PlayerStats.KeyCards );

		// Get the percent complete
		string percentComplete = FLoc.Format( "PercentCompleteFormat", FApp.PlayerStats.GetPercentComplete() );
		mPercentCompleteLabel.Text = percentComplete;

		// Get "time spent" string
		string timeSpent = FLoc.Format( "TimeSpentFormat", FLoc.GetFormattedTime( FApp.PlayerStats.TotalGameTime ) );
		mTimeSpentLabel.Text = timeSpent;

		// Display the name of this level
		mDungeonLabel.Text = dungeonName;
	} // SyncUIBits

	/// <summary>
	/// Update the little boneworm heart gui display
	/// </summary>
	/// <param name="health">The health of the player</param>
	/// <param name="maxHealth">The maximum health of the player</param>
	protected void SyncHearts( int health, int maxHealth )
	{
		// Set the health label
		mHealthLabel.Text = health.ToString();

		// At or above max the heart is full, at zero or below it is empty, and anything in between
		// shows as half.
		if ( health >= maxHealth )
		{
			mHealthSprite.SetSprite( "HUDHeartFull.png" );
		}
		else if ( health <= 0 )
		{
			mHealthSprite.SetSprite( "HUDHeartEmpty.png" );
		}
		else
		{
			mHealthSprite.SetSprite( "HUDHeartHalf.png" );
		}
	}

	/// <summary>
	/// Update the currency display on the gui
	/// </summary>
	/// <param name="currency">The currency of the player</param>
	protected void SyncCurrency( int currency )
	{
		// Set the label right away since we are explicitly syncing this
		mCurrencyLabel.SetNumber( currency );
	}

	/// <summary>
	/// Update the map keycards display for the user
	/// </summary>
	/// <param name="keyCards"></param>
	protected void SyncKeyCards( int keyCards )
	{
		mKeyCardLabel.Text = keyCards.ToString();
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();

		// Transition out our dialog
		TransitionOut( mDialog );

		// Restart the world
		FApp.World.UnPause();

		// Remove the completion handler
		FSocialManager.ShareCompleteAction -= ShareComplete;
	}
	#endregion

	#region Physical Events
	/// <summary>
	/// Handle a tap on the close button
	/// </summary>
	/// <param name="button">The button that was pressed</param>
	/// <param name="touch">The data associated win the event</param>
	protected void HandleCancelButton( FUIButton button, FTouch touch )
	{
		// Close ourselves, no need to track the handled state heree
		this.Close();
	}

	/// <summary>
	/// Share to the OS when the share button is released
	/// </summary>
	/// <param name="button">The button that was pressed</param>
	/// <param name="touch">The data associated win the event</param>
	protected void HandleShareButton( FUIButton button, FTouch touch )
	{
		// Disabled
		button.Enable( false );
		// The button stays disabled with a spinner until ShareComplete runs, which blocks repeat
		// shares. This happens whether or not the share succeeded.
		button.TurnOnSpinner();

		// Invoke the OS share function on the activity
		FSocialManager.ShareToOS();

		// Send a custom analytic to measure our performance
		FAnalytics.SendCustomDesignEvent( "Social:Share" );
	}

	/// <summary>
	/// Handle the share action being completed on OS
	/// </summary>
	/// <param name="success"></param>
	public void ShareComplete( bool success )
	{
		// Disable the spinner
		mShareButton.TurnOffSpinner();
		mShareButton.Enable( true );
	}

	/// <summary>
	/// Close the dungeon complete page
	/// </summary>
	protected void Close()
	{
		FApp.HUD.PopPage( this );
		FApp.SoundManager.PlaySoundSet( "UI.Inventory.Close" );
	} // Close
	#endregion
}
