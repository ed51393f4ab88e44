/*
 * Requirement that passes when the player stats report holding the quest with the given DBID. Init
 * sets the id to -1, and LoadXml replaces it only when a DBID attribute exists. DeepCopy and
 * CreateDeepCopy clone the id, and the savegame methods persist it after the base data.
 */
using System.Xml;
using BXP;

public class FRequirementHasQuest : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementHasQuest() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public int DBID { get; protected set; }

	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		// -1 marks an unset id and remains if the XML has no DBID.
		DBID = -1;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		// The base result is ignored; false means only that the other requirement is of another
		// type.
		base.DeepCopy(otherRequirement);
		
		FRequirementHasQuest other = otherRequirement as FRequirementHasQuest;
		if (other == null)
		{
			return false;
		}
		
		DBID = other.DBID;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementHasQuest quest = new FRequirementHasQuest();
		// The new instance takes all of its data from this one through DeepCopy.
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
		
		return true;
	}
	
	// ===============================================
	//
	// Protected - Methods
	//
	// ===============================================
	
	protected override EvaluateReturnCode EvaluateCore( FPlayerStats data )
	{
		// Null stats give ERROR, not FAILURE.
		if (data == null)
		{
			return EvaluateReturnCode.ERROR;
		}
		
		// The lookup itself is done by FPlayerStats.HasQuest.
		if (data.HasQuest(DBID) == false )
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		return EvaluateReturnCode.SUCCESS;
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// Must match the single ReadInt in LoadInternal.
		writer.Write(DBID);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		DBID = reader.ReadInt();
	}
}
