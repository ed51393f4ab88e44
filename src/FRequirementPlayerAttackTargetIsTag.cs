/*
 * Requirement that passes when the unit the player last attacked carries a given tag. Evaluation
 * first makes sure the world, the player and the player's AI exist, then looks up that unit in the
 * world by id and asks it about the tag. Any missing link along that path gives FAILURE, and only
 * null stats give ERROR. The Tag value is loaded from XML, copied and saved like the other
 * requirements.
 */
using BXP;

public class FRequirementPlayerAttackTargetIsTag : FPlayerStatsRequirement
{
	public FRequirementPlayerAttackTargetIsTag() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public string Tag { get; protected set; }

	// ===============================================
	//
	// Public Methods
	//
	// ===============================================

	public override void Init()
	{
		base.Init();

		// An empty tag is passed to IsTag unchanged, so its meaning is decided by FUnit.
		Tag = string.Empty;
	}

	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		base.DeepCopy(otherRequirement);

		FRequirementPlayerAttackTargetIsTag other = otherRequirement as FRequirementPlayerAttackTargetIsTag;
		if (other == null)
		{
			return false;
		}

		Tag = other.Tag;

		return true;
	}

	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementPlayerAttackTargetIsTag requirement = new FRequirementPlayerAttackTargetIsTag();
		requirement.DeepCopy(this);

		return requirement;
	}

	public override bool LoadXml( System.Xml.XmlElement root )
	{
		bool success = base.LoadXml(root);
		if (!success)
		{
			return false;
		}
		
		// Get Tag.
		Tag = root.GetAttrib("Tag", Tag );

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
		
		if (FApp.World == null)
		{
			return EvaluateReturnCode.FAILURE;
		}

		// As in the stunned check, Player.AI is null-checked here before LastAttackTargetID
		// is read.
		if (FWorld.Player == null || FWorld.Player.AI == null)
		{
			return EvaluateReturnCode.FAILURE;
		}

		// The target is resolved fresh through the world each time, so a unit that has since been
		// removed from the world is not found.
		FUnit target = FApp.World.GetUnitByID(FWorld.Player.AI.LastAttackTargetID);
		if (target == null)
		{
			// No remembered or existing target counts as a failure, not an error.
			return EvaluateReturnCode.FAILURE;
		}
		
		if (target.IsTag(Tag) == false)
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		return EvaluateReturnCode.SUCCESS;
	}

	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);

		// Must match the ReadString in LoadInternal.
		writer.Write(Tag);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);

		Tag = reader.ReadString();
	}
	
}
