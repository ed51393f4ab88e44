/*
 * Maps the van's animation names to numbered variants using AnimIndex, which starts at 1, so
 * "Walk" plays "Idle01".
 */
using UnityEngine;
using BXPCoreUtil;
using Flow.Data;

public class FUnitAIBossVan : FUnitAIBase
{
	public FUnitAIBossVan(FUnit owner) : base(owner)
	{
		AnimIndex = 1;
	}

	public int AnimIndex
	{
		get;
		set;
	}

	public override string GetAnimName(string anim)
	{
		switch (anim)
		{
			// Walk becomes Idle and then falls through to the suffixing.
			case "Walk":
				anim = "Idle";
				goto case "Transition";
			case "Transition":
			case "Idle":
			case "Swerve":
			case "Stun":
			case "Hit":
				anim += "0" + AnimIndex;
				break;
			default:
				break;
		}

		return anim;
	}
}
