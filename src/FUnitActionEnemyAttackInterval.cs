/*
 * Charges up an attack for a set interval, then queues an interrupting attack and a wait of the
 * same length. Example: started at game time 10 with interval 1.5, it attacks once game time
 * passes 11.5.
 */
using UnityEngine;
using System.Xml.Serialization;

public class FUnitActionEnemyAttackInterval : FUnitActionWork 
{
	protected float mCompleteTime;
	protected float mIntervalTime;
	
	public FUnitActionEnemyAttackInterval(int newID, FUnit owner, FUnit targetUnit, float intervalTime) : base(newID, owner, targetUnit)
	{
		mIntervalTime = intervalTime;
	}
	
	public override bool IsAttack 
	{
		get { return true; }
	}
	
	public override bool Start ()
	{
		// The deadline is set before base Start, so it is recorded even when no work is needed.
		mCompleteTime = (mOwner.World.Gametime + mIntervalTime);

		bool isWorkNeeded = base.Start();
		if (isWorkNeeded)
		{
			Owner.PlayAnim("AttackCharge", true);
		}

		// Faces the target on every Start, whether or not work is needed.
		mOwner.SetFacing(FUnit.GetFacingFromDir(mTargetUnit.GO.transform.position - mOwner.GO.transform.position));

		return isWorkNeeded;
	}

	public override void DoWork ()
	{
		if( mOwner.World.Gametime <= mCompleteTime )
		{
			return;
		}

		// Time's up! Attack the player!
		FUnitActionBase pnAttack = new FUnitActionAttack( mOwner.World.GetNextActionID(), mOwner, mTargetUnit, false );
		pnAttack.DoesInterrupt = true;
		mOwner.AI.AddAction( pnAttack );

		// Wait a bit before attacking the next time
		pnAttack = new FUnitActionWait( mOwner.World.GetNextActionID(), mOwner, mIntervalTime );
		mOwner.AI.AddAction( pnAttack );

		// Attack action is sucessful!
		SetState(States.Success);
	}
}
