/*
 * Shows a modal dialog listing titled text entries read from the "Data/TextNuggets" XML asset,
 * keeping only those whose Category attribute matches mCategory. The constructor builds an
 * input-blocking collider, the dialog background, a close button, a button that opens an external
 * web page and a vertical scroll list, then fills the list. LayoutPage docks everything,
 * recomputes each item's height from its wrapped text, relays the list and scrolls it back to the
 * start. HandleAddedToStage calls LayoutPage before the fade-in, so the dialog appears already in
 * position. Subclasses change mCategory and call AddAboutItemsToList again to show a different
 * set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public class FPageAbout : FUIPage
{
	protected static readonly Vector2 cDialogSize = new Vector2(860, 640);
	protected static readonly Vector2 cTitleLabelSize = new Vector2(860, 72);
	protected static readonly Vector2 cTitleLabelOffset = new Vector2(0, -32);
	protected static readonly Vector2 cScrollListSize = new Vector2(800, 480);
	protected static readonly Vector2 cScrollListOffset = new Vector2(0, 32);
	/// <summary>
	/// Items are as wide as the list minus the scrollbar button, so text does not run under the
	/// scrollbar; 200 is only the starting row height passed to the list.
	/// </summary>
	protected static readonly Vector2 cScrollListItemSize = new Vector2( cScrollListSize.x - FUIScrollbar.GetButtonSize().x, 200 );

	protected FUICollider mCollider;
	protected FNode mDialog;
	protected FSlicedSprite mBackground;

	protected FUIButton mCloseButton;
	protected FUIButton mLinkedPageButton;

	protected FUIScrollListVertical mScrollList;
	
	protected string mCategory = string.Empty;

	
	
	public 
	FPageAbout( string name )
	: base( name )
	{
		// The category must be set before AddAboutItemsToList below, because that method filters
		// on it.
		mCategory = "About";

		Modal = true;
		DarkenLower = true;

		// Make a collider so we can block input.
		mCollider = new FUICollider( "AboutCollider", false );
		mCollider.SetParent( this );

		// Make the background.
		mDialog = new FNode( "AboutDialog" );
		mDialog.SetParent( this );
		mBackground = new FSlicedSprite( "Dialog003.png" );
		mBackground.SetParent( mDialog );
		mBackground.ExpandToFill( mDialog );
		
		// Close button.
		mCloseButton = new FUIButton( Name + "CloseButton" );
		mCloseButton.SetParent( mDialog );
		mCloseButton.SetBackground( "ButtonClose.png" );
		mCloseButton.AddHandleRelease( HandleCloseButton );
		
		// Linked Page Button
		mLinkedPageButton = new FUIButton( Name + ".LinkedPageButton" );
		mLinkedPageButton.SetParent( mDialog );
		mLinkedPageButton.SetBackground( "Button004.png" );
		mLinkedPageButton.SetForegroundColor( Color.red );
		mLinkedPageButton.SetText( FLoc.GetString( "About.LinkedPage.PageLegal" ), "DefaultStyle", 24 );
		mLinkedPageButton.AddHandleRelease( HandleLinkedPageButton );
		
		// Scroll List
		mScrollList = new FUIScrollListVertical( "AboutScrollList", cScrollListSize, cScrollListItemSize.y, true );
		mScrollList.SetParent(mDialog);

		TransitionStyle = TransitionStyles.Fade;

		AddAboutItemsToList();
	}
	
	public override void
	LayoutPage()
	{
		base.LayoutPage();

		// Sizing the collider to the whole screen catches touches anywhere, not only on the
		// dialog.
		mCollider.DockInside( this, InnerDock.CENTER, Futile.Screen.Size, 0, 0 );

		mDialog.DockInside( this, InnerDock.CENTER, cDialogSize, 0, 0 );
		mCloseButton.DockInside( mDialog, InnerDock.TOPLEFT, FUI.Buttons.BackButtonSize, FUI.Buttons.BackButtonOffset );
		mScrollList.DockInside( mDialog, InnerDock.BOTTOM, cScrollListSize, cScrollListOffset );

		// Negating the back-button x offset mirrors the close button's inset into the top-right
		// corner.
		mLinkedPageButton.DockInside( mDialog, InnerDock.TOPRIGHT, 300, 72, -FUI.Buttons.BackButtonOffset.x, FUI.Buttons.BackButtonOffset.y );

		// Refresh each item size and it's wrapped labels before layout
		for ( int i = 0; i < mScrollList.NumItems; ++i )
		{
			// Item heights depend on wrapped text, which is known only once labels have their
			// width, so each item is resized before LayoutListContents stacks them; items of other
			// types are left unchanged.
			FAboutListItem aboutListItem = mScrollList.GetItem( i ) as FAboutListItem;
			if ( aboutListItem != null )
			{
				aboutListItem.RefreshItemSize();
			}			
		}

		mScrollList.LayoutListContents();
		MarkDirtyRecursive();
			
		// reset scroll list
		mScrollList.SetScrollPosition( mScrollList.GetMinScrollX(), mScrollList.GetMinScrollY() );
	}

	public override void 
	HandleAddedToStage()
	{
		base.HandleAddedToStage();

		LayoutPage();
		TransitionIn( mDialog );
	}

	protected void 
	HandleCloseButton( FUIButton button, FTouch touch )
	{
		CloseDialog();
	}

	protected void 
	HandleLinkedPageButton( FUIButton button, FTouch touch )
	{
		Application.OpenURL( "http://studio.example/software-licenses/" );
	}

	protected void 
	HandlePrivacyPolicyButton( FUIButton button, FTouch touch )
	{
		Application.OpenURL( "http://studio.example/privacy-policy/" );
	}

	protected void 
	CloseDialog()
	{
		FApp.SoundManager.PlaySoundSet( "UIButtonClose" );

		// The close button and Escape both end here, so they share the sound and the transition.
		TransitionOut( mDialog );
	}

	protected void
	AddAboutItemsToList()
	{
		// reset scroll list
		mScrollList.RemoveItems( true );

		// Load data.
		XmlElement root = FUtil.LoadXmlAsset( "Data/TextNuggets" );
		
		// A missing asset leaves the list empty, but it is still laid out and scrolled to the
		// start.
		if ( root != null )
		{
			foreach( var childNode in root.ChildNodes )
			{
				// ChildNodes also yields text, comment and other non-element nodes; the cast
				// filters those out.
				XmlElement aboutNode = childNode as XmlElement;
				if ( aboutNode == null )
				{
					continue;
				}
				
				string category = aboutNode.GetAttrib( "Category" );
				if ( string.IsNullOrEmpty( category ) == false )
				{
					// The match ignores case, so Category="about" also appears on the About page.
					if ( string.Compare( category, mCategory, StringComparison.OrdinalIgnoreCase ) == 0 )
					{
						// Title
						string aboutNodeTitle = aboutNode.GetAttrib( "Title" );
						string aboutNodeLocTitle = aboutNode.GetAttrib( "LocTitle" );
						// A literal Title wins; the LocTitle key is looked up through FLoc only
						// when Title fails FCoreUtil.Valid. Text and LocText below follow the same
						// rule.
						if ( !FCoreUtil.Valid( aboutNodeTitle ) && FCoreUtil.Valid( aboutNodeLocTitle ) )
						{
							aboutNodeTitle = FLoc.GetString( aboutNodeLocTitle );
						}

						// Description
						string aboutNodeText = aboutNode.GetAttrib( "Text" );
						string aboutNodeLocText = aboutNode.GetAttrib( "LocText" );
						if ( !FCoreUtil.Valid( aboutNodeText ) && FCoreUtil.Valid( aboutNodeLocText ) )
						{
							aboutNodeText = FLoc.GetString( aboutNodeLocText );
						}
						if ( !string.IsNullOrEmpty( aboutNodeText ) )
						{
							// Regex.Unescape turns escape sequences written in the data into real
							// characters, so a Text of Line one\nLine two breaks onto two lines.
							aboutNodeText = Regex.Unescape( aboutNodeText );
						}

						// Every matching node produces an item, even when the title or text ends
						// up null or empty; RefreshItemSize then gives that label zero height.
						FAboutListItem item = new FAboutListItem( cScrollListItemSize, aboutNodeTitle, aboutNodeText );
						mScrollList.AddItem( item );
					}
				}
			}
		}
		
		mScrollList.LayoutListContents();
		mScrollList.MarkDirtyRecursive();
		
		// reset scroll list
		mScrollList.SetScrollPosition( mScrollList.GetMinScrollX(), mScrollList.GetMinScrollY() );
	}

	public override bool
	HandleInput( float deltaTime )
	{
		// Escape is consumed, returning true, and closes the dialog; every other case returns
		// false and leaves the input for other handlers.
		if ( Input.GetKeyDown(KeyCode.Escape) == true )
		{
			CloseDialog();
			return true;
		}
		else if ( FApp.HUD.IsAltDown == true )
		{
			return false;
		}
		
		return false;
	}
	
}
