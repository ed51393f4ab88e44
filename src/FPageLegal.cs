/*
 * Shows the About dialog's layout with the Legal category's entries.
 */
using UnityEngine;

public class FPageLegal : FPageAbout
{

	public
	FPageLegal( string name )
	: base( name )
	{
		mCategory = "Legal";
		// The base constructor already filled the list with About entries; this call clears it and
		// reloads it with the Legal category.
		AddAboutItemsToList();
	}
}
