/*
 * Requirement that passes when the player stats say the quest with the given DBID can be started.
 * Init sets DBID to -1, and LoadXml keeps that value unless a DBID attribute is present. DeepCopy
 * and CreateDeepCopy clone the id, and the savegame methods write and read it after the base data.
 */
using System.Xml;
using BXP;

public class FRequirementCanStartQuest : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementCanStartQuest() { }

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
		
		// -1 marks an unset quest id and stays in place if XML gives no DBID.
		DBID = -1;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		// The base result is ignored; false comes only from a type mismatch.
		base.DeepCopy(otherRequirement);
		
		FRequirementCanStartQuest other = otherRequirement as FRequirementCanStartQuest;
		if (other == null)
		{
			return false;
		}
		
		DBID = other.DBID;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementCanStartQuest quest = new FRequirementCanStartQuest();
		// The new instance gets the base data and DBID from this one through DeepCopy.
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
		// Null stats give ERROR rather than FAILURE.
		if (data == null)
		{
			return EvaluateReturnCode.ERROR;
		}
		
		// Whether a quest can be started is decided entirely by FPlayerStats.CanStartQuest.
		if (data.CanStartQuest(DBID) == false )
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		return EvaluateReturnCode.SUCCESS;
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// This must stay in step with the ReadInt in LoadInternal.
		writer.Write(DBID);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		DBID = reader.ReadInt();
	}
}
