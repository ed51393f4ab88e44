/*
 * Requirement that passes when the currently loaded world belongs to the configured map pack. The
 * stats argument is only checked for null, and the decision comes from the global world's
 * prototype. Init clears the pack name and LoadXml fills it from a MapPack attribute. The copy
 * methods clone it, and the savegame methods persist it as a string.
 */
using System.Xml;
using BXP;

public class FRequirementMapPack : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementMapPack() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public string MapPack { get; protected set; }

	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		// An empty pack name only matches a world whose map pack is also empty.
		MapPack = string.Empty;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		base.DeepCopy(otherRequirement);
		
		FRequirementMapPack requirement = otherRequirement as FRequirementMapPack;
		if (requirement == null)
		{
			return false;
		}
		
		MapPack = requirement.MapPack;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementMapPack requirement = new FRequirementMapPack();
		requirement.DeepCopy(this);
		
		return requirement;
	}
	
	public override bool LoadXml( XmlElement root )
	{
		bool success = base.LoadXml(root);
		if (!success)
		{
			return false;
		}
		
		// Get Map Pack.
		MapPack = root.GetAttrib("MapPack", MapPack );
		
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
		
		// With no world loaded the requirement fails instead of reporting an error.
		if (FApp.World == null)
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		// The check uses an exact, case-sensitive comparison against the world prototype's
		// MapPack.
		if ( FApp.World.ProtoWorld.MapPack != MapPack )
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		return EvaluateReturnCode.SUCCESS;
	}

	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
	
		// Must stay in step with the ReadString in LoadInternal.
		writer.Write(MapPack);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
	
		MapPack = reader.ReadString();
	}
}
