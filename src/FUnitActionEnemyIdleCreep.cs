/*
 * Patrol idle for enemies. It pauses on a patrol point until a switch time, then moves to the next
 * patrol point and finishes. The constructor adds a random pause between the ProtoUnit's minimum
 * and maximum only when the unit already stands on a patrol point.
 */
using UnityEngine;
using System.Xml.Serialization;

public class FUnitActionEnemyIdleCreep : FUnitActionEnemyIdleBase
{
	#region Properties

	protected float mPatrolPointSwitchTime;
	protected bool mReverse;

	#endregion Properties
	
	#region Public Methods
	
	public FUnitActionEnemyIdleCreep(int newID, FUnit owner, bool reverse) : base(newID, owner)
	{
		mReverse = reverse;

		mPatrolPointSwitchTime = mOwner.World.Gametime;
		if (mMyAI.IsOnPatrolPoint())
		{
			mPatrolPointSwitchTime += FRandom.Generic.RangeFloat(mOwner.ProtoUnit.MinPatrolPointPause, 
			                                                     mOwner.ProtoUnit.MaxPatrolPointPause);
		}
	}
	
	#endregion Public Methods

	#region Public Overrides

	/// <summary>
	/// Replaces the base evaluation entirely, so this idle never chases or leashes. Returning false
	/// keeps it evaluating on later updates.
	/// </summary>
	public override bool Evaluate()
	{
		if (State == States.Finished)
		{
			return true;
		}

		if (mOwner.World == null)
		{
			return false;
		}

		// Keep pausing on the current point until the switch time
		if (mOwner.World.Gametime < mPatrolPointSwitchTime)
		{
			return false;
		}

		// Find next patrol point
		int ppIndex = mMyAI.FindNextPatrolPointIndex(false, mReverse);
		// A negative index leaves the unit idling and retrying each update.
		if( ppIndex >= 0 )
		{
			mMyAI.CurrentPatrolPointIndex = ppIndex;
			mMyAI.DoMoveToPoint( mMyAI.PatrolPoints[ ppIndex ], 0, false, false, true, string.Empty );
			// Returning true finishes this idle action once the move is issued.
			return true;
		}

		return false;
	}

	public override bool CollidedWithUnit(FUnit other)
	{
		return base.CollidedWithUnit(other);
	}

	#endregion Public Overrides
}
