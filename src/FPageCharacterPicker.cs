using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Legend page for picking your character
/// </summary>
public class FPageCharacterPicker : FPageLegend
{
	// Child nodes
	protected FLabel mCharNameLabel;
	protected FLabel mCharClassLabel;
	protected FSprite mCharWeaponSprite;
	protected FLabel mCharWeaponAmmo;
	protected FLabel mCharWeaponLabel;
	protected FSprite mCharUpgradeSprite;
	protected FLabel mCharUpgradeLabel;

	// Base character buttons
	protected FUIButton[] mCharacters;

	// Stack node for holding character buttons
	protected FNodeStack mCharacterStack;

	// Active character index
	protected int mCurrCharIndex;
	
	protected Vector2 mCharSize = Vector2.zero;

	public FPageCharacterPicker( string name ) : base( name )
	{
		// Set the title
		mTitle.Text = FLoc.GetString( "SelectCharacter" );

		// Create the character class label
		mCharClassLabel = new FLabel( this.Name + ".CharClass", "DefaultStyle", string.Empty, 24.0f );
		mCharClassLabel.Justify( FNode.Sides.Left, FNode.Sides.Bottom );
		mCharClassLabel.SetParent( mBackground );

		// Create the character weapon sprite
		mCharWeaponSprite = new FSprite( this.Name + ".CharWeaponSprite", "BlackSquare.png" );
		mCharWeaponSprite.SetParent( mBackground );

		// Create the character weapon ammo count
		mCharWeaponAmmo = new FLabel( this.Name + ".CharacterAmmo", "DefaultStyle", string.Empty, 16.0f, false );
		mCharWeaponAmmo.Justify( FNode.Sides.Center, FNode.Sides.Top );
		mCharWeaponAmmo.SetParent( mCharWeaponSprite );

		// Create the character weapon label
		mCharWeaponLabel = new FLabel( this.Name + ".CharWeapon", "DefaultStyle", string.Empty, 24.0f );
		mCharWeaponLabel.Justify( FNode.Sides.Left, FNode.Sides.Bottom );
		mCharWeaponLabel.SetParent( mBackground );

		// Create the character upgrade sprite
		mCharUpgradeSprite = new FSprite( this.Name + ".CharWeaponSprite", "BlackSquare.png" );
		mCharUpgradeSprite.SetParent( mBackground );

		// Create the character upgrade
		mCharUpgradeLabel = new FLabel( this.Name + ".CharUpgrade", "DefaultStyle", string.Empty, 24.0f );
		mCharUpgradeLabel.Justify( FNode.Sides.Left, FNode.Sides.Bottom );
		mCharUpgradeLabel.SetParent( mBackground );

		// Create the node stack for the character buttons
		mCharacterStack = new FNodeStack( this.Name + ".CharacterStack", FNodeStack.Modes.FrameFit, 8.0f );
		mCharacterStack.SetParent( mDialog );
		
		// Create the character name label
		mCharNameLabel = new FLabel( this.Name + ".CharName", "DefaultStyle", string.Empty, 16.0f );
		mCharNameLabel.Color = Color.cyan;
		mCharNameLabel.SetParent( mCharacterStack );
		
		// Set the middle button text to 'Select'
		mCloseButton.SetText( FLoc.GetString( "SelectButton" ) );
	}

	#region Layout
	public override void LayoutPage()
	{
		// First layout the base page nodes
		base.LayoutPage();

		// Figure out the button sizes
		Vector2 weaponSize = new Vector2( 64.0f, 64.0f );
		// Label width is what is left of the background after four border margins, the weapon icon
		// and the close button. With a 1024 wide background, a margin of 16 and a 192 wide close
		// button, that is 1024 - 64 - 64 - 192 = 704.
		Vector2 labelSize = new Vector2( mBackgroundSize.x - ( mBorderMargin * 4.0f ) - weaponSize.x - mCloseButtonSize.x, weaponSize.y );

		// Layout the upgrade here
		mCharUpgradeSprite.DockInside( mBackground, InnerDock.BottomLeft, weaponSize, mBorderMargin, mBorderMargin );
		mCharUpgradeLabel.DockOutside( mCharUpgradeSprite, OuterDock.Left, labelSize, mBorderMargin, 0.0f );

		// Dock the weapon sprite above the upgrade
		mCharWeaponSprite.DockOutside( mCharUpgradeSprite, OuterDock.Top, weaponSize, 0.0f, 0.0f );
		mCharWeaponAmmo.DockInside( mCharWeaponSprite, InnerDock.Center, weaponSize, 0.0f, 0.0f );
		mCharWeaponLabel.DockOutside( mCharWeaponSprite, OuterDock.Left, labelSize, mBorderMargin, 0.0f );

		// Dock the class label above the weapon
		mCharClassLabel.DockOutside( mCharWeaponLabel, OuterDock.TopRight, labelSize, 0.0f, 0.0f );

		// Layout the character buttons
		this.LayoutCharacterStack();
	} // LayoutPage
	#endregion

	#region Stack Layout
	/// <summary>
	/// Layout the character stack buttons
	/// </summary>
	protected void LayoutCharacterStack()
	{
		// Lazily create the character buttons so the stack layouts right
		if ( mCharacters == null )
		{
			// Buttons are built only on the first layout, so later layouts keep the same instances
			// and their locked state. mCharacters must exist before the stack is filled and before
			// HandleAddedToStage runs, and it stays null until this layout pass runs.
			this.InitCharacterList();
		}

		// The width should fill the background, minus the border margin on either side
		Vector2 stackSize = new Vector2( mBackgroundSize.x - ( mBorderMargin * 2.0f ), 128.0f );

		// Init our character size based on the height of the stack
		mCharSize = new Vector2( stackSize.y, stackSize.y );

		// If the stack is too small to fit all the buttons, start shrinking them
		if ( ( mCharacters.Length > 0 ) && ( ((int)mCharSize.y) * mCharacters.Length ) + ( 8 * ( mCharacters.Length - 1 ) ) > stackSize.x )
		{
			// Subtract the width of the gutters
			float buttonSize = stackSize.x - ( 8 * ( mCharacters.Length - 1 ) );

			// Divide by the number of characters
			buttonSize /= mCharacters.Length;

			// Use that as our width/height
			mCharSize.x = buttonSize;
			// Each button shrinks to a square that shares the width evenly with the 8 pixel
			// gutters. With a 600 wide stack and 6 characters, 6 * 128 + 40 = 808 overflows, so
			// each button becomes (600 - 40) / 6 = 93.3.
			mCharSize.y = buttonSize;
		}

		// Clear the stack
		mCharacterStack.ClearStack( false );

		// Layout the stack below the title
		mCharacterStack.DockOutside( mTitle, OuterDock.Bottom, stackSize, 0.0f, -48.0f );

		// Stack all the buttons
		foreach ( FUIButton button in mCharacters )
		{
			// Every button gets the same mCharSize, so the stack's 8 pixel spacing has to match
			// the gutter width used in the shrink check above.
			mCharacterStack.StackChild( button, mCharSize, Vector2.zero );
		}

		// Resize to the extents
		mCharacterStack.SelfResizeExtents();

		// Set the current character
		this.SetCharacter( mCurrCharIndex, false );
	}
	#endregion

	#region Character List
	/// <summary>
	/// Initialize the list of character buttons
	/// </summary>
	public void InitCharacterList()
	{
		// Get all the characters we shipped with
		FProtoUnit[] characterList = FApp.ProtoUnitManager.GetProtoUnitsWithTag( "PlayerCharacter" );

		// Create all our buttons
		mCharacters = new FUIButton[characterList.Length];
		// Button order follows the order the proto unit manager returns, and mCurrCharIndex
		// indexes into that order. Each button's Name holds the proto unit name used for lookups
		// later.
		int buttonIndex = 0;
		foreach ( FProtoUnit character in characterList )
		{
			// Create all of our buttons
			mCharacters[ buttonIndex ] = new FUIButton( string.Empty );
			mCharacters[ buttonIndex ].Name = character.Name;

			// Figure out if this is locked
			if ( character.CheckUnlockRequirements() == false )
			{
				mCharacters[ buttonIndex ].SetBackground( character.Name + "_Icon_White.png" );
				mCharacters[ buttonIndex ].SetBackgroundColor( FColorNames.Get( "DarkGray" ) );
				// Data marks the lock state: 0 means locked and 1 means unlocked. The highlight
				// loops and the press handler branch on this value.
				mCharacters[ buttonIndex ].Data = 0;
			}
			else
			{
				mCharacters[ buttonIndex ].SetBackground( "Button002.png" );
				mCharacters[ buttonIndex ].SetBackgroundColor( Color.white );
				mCharacters[ buttonIndex ].SetForeground( character.Name + "_Icon_Full.png" );
				mCharacters[ buttonIndex ].Data = 1;
			}

			// Add a handler
			mCharacters[ buttonIndex ].AddHandleRelease( HandleCharacterButton );

			// Incrememnt
			++buttonIndex;
		}

		// Set the default one
		mCurrCharIndex = 0;
	}

	/// <summary>
	/// Set the active character
	/// </summary>
	/// <param name="charIndex"></param>
	/// <param name="closeIfSame"></param>
	protected void SetCharacter( int charIndex, bool closeIfSame )
	{
		// Make sure the index is valid
		if ( charIndex < 0 ||
			charIndex >= mCharacters.Length )
		{
			// An empty character list also returns here, so the labels keep their previous text.
			return;
		}

		// If they choose they same index, close the page
		if ( ( closeIfSame == true ) &&
			( mCurrCharIndex == charIndex ) )
		{
			// A second press on the already selected character acts as the confirm.
			// HandleRemovedFromStage then applies that choice.
			this.ClosePage( "UI.CharSelect.Select" );
			return;
		}
		
		// Record the new current character
		mCurrCharIndex = charIndex;

		// First layout the character information
		FUIButton button = mCharacters[ mCurrCharIndex ];

		// Get the character information
		FProtoUnit characterInfo = FApp.ProtoUnitManager.GetProtoUnit( button.Name, true );
		// This lookup uses the button Name, which was set from the proto unit's Name in
		// InitCharacterList.
		if ( characterInfo != null )
		{
			// See if we have a default weapon to display for this guy
			FProtoWeapon displayWeapon = characterInfo.GetProtoWeapon();
			if ( displayWeapon != null )
			{				
				// Set weapon icon override
				if ( FCoreUtil.Valid( displayWeapon.IconOverride ) )
				{
					mCharWeaponSprite.SetSprite( displayWeapon.IconOverride );
				}
				else
				{
					mCharWeaponSprite.SetSprite( button.Name + "_Icon_Weapon.png" );
				}

				
				// See if we have an alternate weapon that we can display instead
				if ( characterInfo.AlternateWeapons != null )
				{
					// Get the first weapon that has an ammo resource
					FProtoWeapon ammoWeapon = characterInfo.AlternateWeapons.Select( w => FApp.ProtoWeaponManager.GetProtoWeapon( w ) ).FirstOrDefault( w => w != null && w.HasAmmoResource );
					// The icon still comes from the default weapon. Only the ammo count can come
					// from the first alternate weapon that uses an ammo resource.
					if ( ammoWeapon != null )
					{
						displayWeapon = ammoWeapon;
					}
				}

				// See if we need to disable the weapon ammo count, or if we need to update it
				if ( displayWeapon.HasAmmoResource == false )
				{
					// Detaching the ammo label hides it. The else branch reattaches it, because
					// each call may switch between a weapon with ammo and one without.
					mCharWeaponAmmo.Unparent();
				}
				else
				{
					mCharWeaponAmmo.SetParent( mCharWeaponSprite );

					// Get the ammo for this guy
					int ammo = FApp.PlayerStats.GetAmmoAmount( displayWeapon.AmmoResource );

					// Set it
					mCharWeaponAmmo.Text = ammo.ToString();
				}
			}
			else
			{
				// Disable sprites
				mCharWeaponSprite.SetSprite( "BlackSquare.png" );
			}
		}
		else
		{
			// Disable sprites
			mCharWeaponSprite.SetSprite( "BlackSquare.png" );
		}

		// Set the upgrade sprite for them
		mCharUpgradeSprite.SetSprite( "BlackSquare.png" );

		// Go through and highlight the current character    
		for ( int charButton = 0; charButton < mCharacters.Length; ++charButton )
		{
			// Continue if this is a locked character
			if ( mCharacters[ charButton ].Data == 0 )
			{
				// Locked buttons keep their gray icon background and never get the highlight
				// frame.
				continue;
			}

			// If this is the current charcter then highlight it
			if ( this.mCurrCharIndex == charButton )
			{
				mCharacters[ charButton ].SetBackground( "Button003.png" );
			}
			else
			{
				mCharacters[ charButton ].SetBackground( "Button002.png" );
			}
		}

		// Set the label
		mCharClassLabel.Text = FLoc.GetString( button.Name + ".Class" );
		mCharWeaponLabel.Text = FLoc.GetString( button.Name + ".Weapon" );
		mCharUpgradeLabel.Text = FLoc.GetString( button.Name + ".Upgrade" );
		mCharNameLabel.Text = FLoc.GetString( button.Name + ".Name" );
		// The name label moves under whichever button is selected, using the size from the latest
		// stack layout.
		mCharNameLabel.DockOutside( button, OuterDock.Bottom, mCharSize.x, 64.0f, 0.0f, 0.0f );
	} // SetCharacter

	/// <summary>
	/// Set a locked character in the menu
	/// </summary>
	/// <param name="charIndex"></param>
	protected void SetLockedCharacter( int charIndex )
	{
		// First layout the character information
		FUIButton button = mCharacters[ charIndex ];
		
		// Go through and highlight the current character    
		for ( int charButton = 0; charButton < mCharacters.Length; ++charButton )
		{
			// Continue if this is a locked character
			if ( mCharacters[ charButton ].Data == 0 )
			{
				// This only highlights the pressed button. mCurrCharIndex is left as it is, so
				// closing the page still applies the last unlocked pick.
				continue;
			}

			// If this is the current charcter then highlight it
			if ( charIndex == charButton )
			{
				mCharacters[ charButton ].SetBackground( "Button003.png" );
			}
			else
			{
				mCharacters[ charButton ].SetBackground( "Button002.png" );
			}
		}

		// We don't have a weapon, so remove the ammo count
		mCharWeaponAmmo.Unparent();

		// Set the weapon icon override
		mCharWeaponSprite.SetSprite( "BlackSquare.png" );

		// Set the upgrade sprite for them
		mCharUpgradeSprite.SetSprite( "BlackSquare.png" );

		// Set the label
		mCharClassLabel.Text = FLoc.GetString( "LockedCharacter.Title" );
		mCharWeaponLabel.Text = FLoc.GetString( button.Name + ".Locked.Details" );
		mCharUpgradeLabel.Text = string.Empty;
		mCharNameLabel.Text = FLoc.GetString( "LockedCharacter.Name" );
		mCharNameLabel.DockOutside( button, OuterDock.Bottom, mCharSize.x, 64.0f, 0.0f, 0.0f );
	}
	#endregion

	#region Character Button Handlers
	/// <summary>
	/// Change the chracter icon on release
	/// </summary>
	/// <param name="button"></param>
	/// <param name="touch"></param>
	protected void HandleCharacterButton( FUIButton button, FTouch touch )
	{
		// Unique handling based on the button type
		string buttonName = button.Name;
		// The press is matched by reference in the loop below. These checks only stop names that
		// are not valid proto units.
		if ( FCoreUtil.Valid( buttonName ) == false )
		{
			return;
		}

		// Get the proto unit to make sure it's a valid name
		FProtoUnit protoUnit = FApp.ProtoUnitManager.GetProtoUnit( buttonName, true );
		if ( protoUnit == null )
		{
			return;
		}

		// See if we are locked
		for ( int butt = 0; butt < mCharacters.Length; ++butt )
		{
			// Find the button
			if ( mCharacters[ butt ] != button )
			{
				continue;
			}

			// See if we are locked first
			if ( mCharacters[ butt ].Data == 0 )
			{
				FApp.SoundManager.PlaySoundSet( "UIFail" );
				// A locked character shows its unlock details but is never made current.
				this.SetLockedCharacter( butt );
				break;
			}
			else
			{
				// Play a success sound
				if ( mCurrCharIndex != butt )
				{
					// The success sound plays only when the selection changes. A second press
					// closes the page through SetCharacter without this sound.
					FApp.SoundManager.PlaySoundSet( "UISuccess" );
				}

				// Set the current character
				this.SetCharacter( butt, true );

				// Done
				break;
			}
		}
	}
	#endregion

	#region Stage Handlers
	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		// Play the open sound
		FApp.SoundManager.PlaySoundSet( "UI.CharSelect.Open" );

		// Check to see what the player character is right now
		if ( FWorld.Player != null )
		{
			// Find it and go to it
			for ( int characterIndex = 0; characterIndex < mCharacters.Length; ++characterIndex )
			{
				// When the page opens, the selection moves to the character stored in the stats,
				// but only while a player exists in the world. Otherwise the selection stays where
				// it last was.
				if ( mCharacters[ characterIndex ].Name == FApp.PlayerStats.CurrentCharacter )
				{
					this.SetCharacter( characterIndex, false );
					break;
				}
			}
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();

		// Get the active character profile
		FProtoUnit protoUnit = FApp.ProtoUnitManager.GetProtoUnit( mCharacters[ mCurrCharIndex ].Name, true );
		if ( protoUnit == null )
		{
			// If the name no longer resolves, the current player character is kept.
			return;
		}

		// Swap out the active character
		FApp.World.SetPlayerCharacter( protoUnit, false );
	}
	#endregion
}
