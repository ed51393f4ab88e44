/*
 * Requirement that passes when the unit the player last attacked currently has a stun action. It
 * has no settings of its own, so copying only checks the type and loading from XML only runs the
 * base code. Evaluation follows the world, the player's AI and the target unit's AI in turn,
 * failing at the first missing link.
 */
using System.Xml;
using BXP;

public class FRequirementPlayerAttackTargetStunned : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementPlayerAttackTargetStunned() { }

	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		// With no fields to copy, the base copy is the only work done; the result reports the type
		// match.
		base.DeepCopy(otherRequirement);
		
		FRequirementPlayerAttackTargetStunned other = otherRequirement as FRequirementPlayerAttackTargetStunned;
		if (other == null)
		{
			return false;
		}
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementPlayerAttackTargetStunned requirement = new FRequirementPlayerAttackTargetStunned();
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
		
		// The player's AI must exist because it holds the id of the last attack target.
		if (FWorld.Player == null || FWorld.Player.AI == null)
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		FUnit target = FApp.World.GetUnitByID(FWorld.Player.AI.LastAttackTargetID);
		// The target's AI is needed too, since that AI holds the actions the check examines.
		if (target == null || target.AI == null)
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		// The target counts as stunned when any action of type FUnitActionStunned is present.
		if ( target.AI.GetHasActionOfType<FUnitActionStunned>() == false )
		{
			return EvaluateReturnCode.FAILURE;
		}

		return EvaluateReturnCode.SUCCESS;
	}
}
