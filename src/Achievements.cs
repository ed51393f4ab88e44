/*
 * Loads achievement definitions from XML and reports their progress. AllocateNodeForXmlNode picks
 * the achievement class from the element name. LoadXml then fills the shared name and the two
 * platform IDs, and the collectible subclass adds DBIDs from its Collectible children.
 * ReportProgress sends the subclass's progress fraction to FAchievementManager along with both
 * IDs.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FAchievement
{
	public string Name;
	public string GooglePlayID;
	public string GameCenterID;

	/// <summary>
	/// The base class reports no progress; subclasses override this to return how much of the
	/// achievement is done.
	/// </summary>
	public virtual float GetProgressFraction()
	{
		return 0f;
	}

	public virtual void ReportProgress()
	{
		FAchievementManager.ReportProgress( GooglePlayID, GameCenterID, GetProgressFraction() );
	}

	/// <summary>
	/// Returns false at the first required attribute that is missing or empty, so an entry without
	/// one of them is rejected.
	/// </summary>
	public virtual bool LoadXml( XmlElement root )
	{
		Name = root.GetAttribute( "Name" );
		if( string.IsNullOrEmpty( Name ))
		{
			Debug.LogError( "missing achievement Name" );
			return false;
		}

		GooglePlayID = root.GetAttribute( "GooglePlayID" );
		if( string.IsNullOrEmpty( GooglePlayID ))
		{
			Debug.LogError( "missing achievement GooglePlayID" );
			return false;
		}

		GameCenterID = root.GetAttribute( "GameCenterID" );
		if( string.IsNullOrEmpty( GameCenterID ))
		{
			Debug.LogError( "missing achievement GameCenterID" );
			return false;
		}

		return true;
	}

	public virtual void PostLoad()
	{
	}

	/// <summary>
	/// Returns null for any element name other than the two achievement kinds.
	/// </summary>
	public static FAchievement AllocateNodeForXmlNode( XmlNode xmlNode )
	{
		if( xmlNode.Name == "AchievementCollectible" )
			return new FAchievementCollectible();

		else if( xmlNode.Name == "AchievementQuest" )
			return new FAchievementQuest();

		else
			return null;
	}
}


public class FAchievementCollectible : FAchievement
{
	public List<int> CollectibleDBIDs = new List<int>();

	public override float GetProgressFraction()
	{
		float collectiblesObtained = 0;
		foreach( int dbid in CollectibleDBIDs )
		{
			if( FApp.PlayerStats.HasCollectible( dbid ))
				++collectiblesObtained;
		}

		// For example, owning 2 of 5 listed collectibles gives 0.4; a successful LoadXml leaves at
		// least one DBID here.
		return collectiblesObtained / CollectibleDBIDs.Count;
	}

	public override bool LoadXml( XmlElement root )
	{
		if( !base.LoadXml( root ))
			return false;

		foreach( XmlNode node in root.ChildNodes )
		{
			XmlElement element = node as XmlElement;
			if( element == null )
				continue;

			if( element.Name == "Collectible" )
			{
				// Uses -1 as the default, so a Collectible with no usable DBID is skipped instead
				// of added.
				int dbid = element.GetAttrib( "DBID", -1 );
				if( dbid == -1 )
					continue;

				CollectibleDBIDs.Add( dbid );
			}
		}

		// Loading succeeds only if at least one collectible was listed.
		return CollectibleDBIDs.Count > 0;
	}
}
