/*
 * Requirement about the player's collectibles, with two modes chosen by DBID. With DBID at -1 it
 * compares how many collectibles the player holds against the total number of collectible
 * prototypes; otherwise it asks whether the player holds the one with that id. FailIfCollected
 * inverts the result in both modes. Init, LoadXml, the copy methods and the savegame methods all
 * handle the same two fields.
 */
using System;
using System.Xml;
using BXP;

public class FRequirementCollectible : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementCollectible() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public int DBID { get; protected set; }


	public bool FailIfCollected { get; protected set; }

	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		DBID = -1;
		// By default the requirement passes when the player has the collectible, or has all of
		// them.
		FailIfCollected = false;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		base.DeepCopy(otherRequirement);
		
		FRequirementCollectible other = otherRequirement as FRequirementCollectible;
		if (other == null)
		{
			return false;
		}
		
		DBID = other.DBID;
		FailIfCollected = other.FailIfCollected;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementCollectible quest = new FRequirementCollectible();
		quest.DeepCopy(this);
		
		return quest;
	}
	
	public override bool LoadXml( XmlElement root )
	{
		bool success = base.LoadXml(root);
		if (!success)
		{
			return false;
		}
		
		// Get DBID.
		DBID = root.GetAttrib("DBID", DBID );
		// Missing attributes keep the current values, which are -1 and false after Init.
		FailIfCollected = root.GetAttrib("FailIfCollected", FailIfCollected );
		
		return true;
	}
	
	// ===============================================
	//
	// Protected - Methods
	//
	// ===============================================
	
	protected override EvaluateReturnCode EvaluateCore( FPlayerStats data )
	{
		if (data == null)
		{
			return EvaluateReturnCode.ERROR;
		}
		
		// -1 switches to the all-collectibles mode instead of a lookup by id.
		if (DBID == -1)
		{
			// - Check for all collectibles.
			if (FailIfCollected == true)
			{
				// Only the counts are compared. With 10 prototypes, a player holding 10 gives
				// FAILURE here and SUCCESS in the branch below, while a player holding 9 gives the
				// opposite results.
				if (data.Collectibles.Count == FApp.ProtoCollectibleManager.ProtoCollectibles.Count)
				{
					return EvaluateReturnCode.FAILURE;
				}
			}
			else
			{
				if (data.Collectibles.Count != FApp.ProtoCollectibleManager.ProtoCollectibles.Count)
				{
					return EvaluateReturnCode.FAILURE;
				}
			}
		}
		else
		{
			// - Check for specific collectible.
			if (FailIfCollected == true)
			{
				// With FailIfCollected set, holding the collectible makes the requirement fail.
				if (data.HasCollectible(DBID) == true)
				{
			 		return EvaluateReturnCode.FAILURE;
				}
			}
			else
			{
				if (data.HasCollectible(DBID) == false)
				{
			 		return EvaluateReturnCode.FAILURE;
				}
			}
		}
		
		return EvaluateReturnCode.SUCCESS;
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// This order must match LoadInternal, which reads an int and then a bool.
		writer.Write(DBID);
		writer.Write(FailIfCollected);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		DBID = reader.ReadInt();
		FailIfCollected = reader.ReadBool();
	}
}
