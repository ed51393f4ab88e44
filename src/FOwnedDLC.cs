/*
 * Tracks which downloadable content names are owned and whether each one has been applied, and
 * round-trips that list through XML. FOwnedDLCCollection keys every FOwnedDLC by its Name, and its
 * string overloads of Add skip names already present. Save writes one "DLC" child per entry, with
 * Name and IsApplied as attributes on that child. Load clears the collection and reads the same
 * shape back.
 */
using System.Collections.Generic;
using System.Xml;

public class FOwnedDLC
{
	/// <summary>
	/// The parameterless form leaves Name null and IsApplied false until Load fills them from XML.
	/// </summary>
	public FOwnedDLC()
	{
	}

	public
	FOwnedDLC( string dlcName, bool isApplied=false )
	{	
		Name = dlcName;
		IsApplied = isApplied;
	}
	
	
	
	public string Name { get; protected set; }
	public bool IsApplied { get; protected set; }
	
	
	
	public void MarkApplied()
	{
		IsApplied = true;
	}


	public bool 
	Load( XmlElement root )
	{	
		Name = root.GetAttrib( "Name" );
		// A missing IsApplied attribute reads as false; Name is not checked, so Load reports
		// success for every element.
		IsApplied = root.GetAttrib( "IsApplied", false );
		return true;
	}
	
	public void 
	Save( XmlElement parent )
	{
		parent.AddAttribute( "Name", Name );
		parent.AddAttribute( "IsApplied", IsApplied );
	}
	
}

public class FOwnedDLCCollection : System.Collections.ObjectModel.KeyedCollection<string, FOwnedDLC>
{
	public FOwnedDLCCollection(): base() {}


	public bool
	Add( string dlcName, bool isApplied=false )
	{
		if (Contains( dlcName ) == true)
		{
			return false;
		}
		
		FOwnedDLC dlc = new FOwnedDLC( dlcName, isApplied );
		Add( dlc );
		
		return true;
	}
	
	/// <summary>
	/// Returns how many names were new; names already stored and names repeated within the list are
	/// not counted. Example: existing {A} plus [A, B, B] adds only B and returns 1.
	/// </summary>
	public int
	Add( List<string> dlcNames, bool isApplied=false )
	{
		int numAdded = 0;
		for (int i = 0; i < dlcNames.Count; ++i)
		{
			if (Add( dlcNames[i], isApplied ) == true)
			{
				++numAdded;
			}
		}
		
		return numAdded;
	}


	
	public bool
	HasApplied( string dlcName )
	{
		// Contains is checked first, so an unknown name yields false instead of a
		// KeyNotFoundException from the indexer.
		return ( Contains(dlcName) && this[dlcName].IsApplied == true );
	}
	
	public List<FOwnedDLC>
	GetUnapplied()
	{
		// The result keeps the collection's insertion order.
		List<FOwnedDLC> dlcs = new List<FOwnedDLC>( Count );
		for (int i = 0; i < Count; ++i)
		{
			if (this[i].IsApplied == false)
			{
				dlcs.Add( this[i] );
			}
		}
		return dlcs;
	}
	
	public void Save( XmlElement root, string createParentName=null )
	{
		if ( !string.IsNullOrEmpty( createParentName ) )
		{
			root = root.AddChild( createParentName );
		}

		foreach( FOwnedDLC dlc in this )
		{
			if (dlc != null)
			{
				XmlElement childNode = root.AddChild( "DLC" );
				dlc.Save( childNode );
			}
		}
	}
	
	public void Load( XmlElement root, string findParentName=null )
	{
		// When the named parent is absent, the method returns before Clear, so the current entries
		// stay as they are.
		if ( !string.IsNullOrEmpty( findParentName ) )
		{
			root = root.GetChild( findParentName );
			if (root == null)
			{
				return;
			}
		}
		
		Clear();
		
		foreach( var childNode in root.Elements() )
		{
			if (childNode.Name == "DLC")
			{
				FOwnedDLC dlc = new FOwnedDLC();
				if ( dlc.Load( childNode ) == true )
				{
					// This is the base Add by item, not the name-checking overload, so two DLC
					// elements with the same Name make KeyedCollection throw ArgumentException.
					Add( dlc );
				}
			}
		}
	}
		
	/// <summary>
	/// String lookups through Contains, the indexer and HasApplied match against this stored name.
	/// </summary>
	protected override string GetKeyForItem(FOwnedDLC dlc)
	{
		return dlc.Name;
	}
	
}
