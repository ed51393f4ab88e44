/*
 * A unit work action in which the owner pushes a target unit along the owner-to-target direction
 * by the target's PushDistance, never less than 1. DoWork turns both units along that direction.
 * If a one-tile push is blocked and the target resets on death, the target dies; otherwise it is
 * pushed. The owner then plays its Push animation and the action succeeds.
 */
using UnityEngine;


public class FUnitActionPushObject : FUnitActionWork
{
	protected int mDistance;
	
	
	public FUnitActionPushObject (int newID, FUnit owner, FUnit targetUnit) : base(newID, owner, targetUnit)
	{
		mTargetUnit = targetUnit;
		

		// The distance comes from the target's start data, and values below 1 are raised to 1.
		mDistance = targetUnit.StartData.GetObjectProperty<int>("PushDistance");
		if (mDistance < 1)
		{
			mDistance = 1;
		}
	}

	public override void DoWork ()
	{
		Vector2 dir = mTargetUnit.GO.transform.position - mOwner.GO.transform.position;
		mOwner.SetFacing(FUnit.GetFacingFromDir (dir), false);
		
		if (mDistance <= 0)
		{
			SetState(States.Fail);
			return;
		}
		
		
		//make sure it faces the right direction
		mTargetUnit.SetFacing(FUnit.GetFacingFromDir (dir), false);
		
		// Only one tile of room is checked, whatever the push distance.
		bool canPush = mOwner.CanPush (mTargetUnit, mOwner.GetTileDirectionToUnit(mTargetUnit), 1);
		if (!canPush && mTargetUnit.ProtoUnit.ResetOnDeath)
		{
			mTargetUnit.Die ();
		}
		else
		{
			// The push follows the owner's facing, which was just set toward the target.
			mTargetUnit.Push (mOwner.GetDirFromFacing(), mDistance, true, false, true);
		}
		
		mOwner.PlayAnim("Push", false, null, true);
		
		SetState(States.Success);
	}

}
