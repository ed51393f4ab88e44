/*
 * Requirement that passes when the player stats report that a quest can be completed. The quest is
 * named by its DBID, and the MustHaveQuest flag is handed on to that check. Init sets defaults
 * that LoadXml keeps when attributes are missing. DeepCopy and CreateDeepCopy clone both fields,
 * and the savegame methods write and read DBID and then MustHaveQuest in that order.
 */
using System.Xml;
using BXP;

public class FRequirementCanCompleteQuest : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementCanCompleteQuest() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public int DBID { get; protected set; }

	public bool MustHaveQuest { get; protected set; }

	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		DBID = -1;
		// MustHaveQuest starts as true and can only be turned off by XML or a savegame.
		MustHaveQuest = true;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		// The base result is ignored; false is returned only when the other requirement is of a
		// different type.
		base.DeepCopy(otherRequirement);
		
		FRequirementCanCompleteQuest other = otherRequirement as FRequirementCanCompleteQuest;
		if (other == null)
		{
			return false;
		}
		
		DBID = other.DBID;
		MustHaveQuest = other.MustHaveQuest;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementCanCompleteQuest quest = new FRequirementCanCompleteQuest();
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
		// The current values act as fallbacks, so a missing attribute keeps -1 or true after Init.
		MustHaveQuest = root.GetAttrib("MustHaveQuest",  MustHaveQuest );
		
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
			// Null stats are reported as ERROR, which is kept apart from an ordinary FAILURE.
			return EvaluateReturnCode.ERROR;
		}
		
		// How MustHaveQuest changes the outcome is decided inside FPlayerStats.CanCompleteQuest.
		if (data.CanCompleteQuest(DBID, MustHaveQuest) == false )
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		return EvaluateReturnCode.SUCCESS;
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// This order must match LoadInternal, which reads an int and then a bool.
		writer.Write(DBID);
		writer.Write(MustHaveQuest);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		DBID = reader.ReadInt();
		MustHaveQuest = reader.ReadBool();
	}
}
