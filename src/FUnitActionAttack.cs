/*
 * Performs one attack. The first DoWork faces the target point, then either queues an interrupting
 * charge for a ranged-reach melee weapon not yet adjacent, or plays the attack animation. After
 * that it puts the action on weapon cooldown. Once attacked, it stays in Work until Finish is
 * called.
 */
using System;
using UnityEngine;

public class FUnitActionAttack : FUnitActionWork
{
	#region Properties

	protected bool mAttacked;
	protected bool mFaceTarget = true;
	protected FPoint2 mTargetPoint = FPoint2.invalid;
	protected string mAnimToPlay = string.Empty;

	#endregion Properties

	#region Public Methods

	public FUnitActionAttack(int newID, FUnit owner, FUnit targetUnit, bool faceTarget = true, string animToPlay = "Attack") : base(newID, owner, targetUnit)
	{
		mFaceTarget = faceTarget;
		mAnimToPlay = animToPlay;
		// The target tile is captured at construction and is not updated if the target moves.
		mTargetPoint = targetUnit.TilePosition;
	}

	public FUnitActionAttack(int newID, FUnit owner, FPoint2 targetPoint, bool faceTarget = true, string animToPlay = "Attack") : base(newID, owner, null)
	{
		mFaceTarget = faceTarget;
		mAnimToPlay = animToPlay;
		mTargetPoint = targetPoint;
	}

	#endregion Public Methods

	#region Public Overrides

	public override bool IsAttack
	{
		get
		{
			return true;
		}
	}

	public override FPoint2 TargetTile
	{
		get
		{
			return mTargetPoint;
		}
	}

	public override bool Start()
	{
		// Only an action that has never started can start.
		if (this.mState != States.None) {
			return false;
		}

		SetState(States.Work);

		return true;
	}

	public void Finish()
	{
		SetState(States.Success);
	}

	public override void DoWork()
	{
		if( mAttacked )
		{
			return;
		}

		if( mFaceTarget )
		{
			// Facing uses the direction from the owner's current world position to the target
			// point.
			mOwner.SetFacing( FUnit.GetFacingFromDir( new Vector2(mTargetPoint.x,mTargetPoint.y) - (Vector2)mOwner.GO.transform.position ) );
		}

		// If the unit is a melee unit out of reach, charge at the target
		if (mTargetUnit != null && mTargetUnit != mOwner && mOwner.Weapon.Type == "Melee" && !mOwner.IsAdjacent(mTargetUnit) && mOwner.Weapon.Range > 1)
		{
			// Go charging towards the target
			FUnitActionCharge pnPush = new FUnitActionCharge( mOwner.World.GetNextActionID(), mOwner, mTargetUnit, (Vector2)mTargetUnit.Position );
			pnPush.DoesInterrupt = true;
			mOwner.AI.AddAction(pnPush);

			// After the charge is done, succeed/fail
			SetState( States.Success );

			return;
		}

		// When the animation cannot play, Attack runs immediately; otherwise the animation speed
		// follows the weapon's attack speed multiplier.
		if( mOwner.PlayAnim( mAnimToPlay, false ) )
		{
			mOwner.AnimController.Animator.SetAnimSpeed( mOwner.Weapon.AttackSpeedMultiplier );
		}
		else
		{
			mOwner.Attack();
		}

		mOwner.AI.PutActionOnCooldown( this, mOwner.Weapon.Cooldown );

		mAttacked = true;
	}

	#endregion Public Overrides
}
