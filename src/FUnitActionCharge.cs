/*
 * Slides the owner straight to a world point, spawning random dust every 0.05s of game time.
 * Entering Move starts the slide (player input off, Charge animation, looping sound); Fail or
 * Success stop it, play Attack and start the weapon cooldown. It succeeds on arrival or collision
 * and fails on a generic move failure.
 */
using UnityEngine;

public class FUnitActionCharge : FUnitActionBase
{
	#region Delegates/Enumerations

	public enum States
	{
		None,
		Move,
		Fail,
		Success
	}

	#endregion Delegates/Enumerations

	#region Properties

	protected const float cDustSpawnInterval = 0.05f;
	protected FUnitActionCharge.States mState;
	protected FUnit mTargetUnit;
	protected Vector2 mTargetPoint  = Vector2.zero;

	public States State { get { return mState; } }

	#endregion Properties

	#region Public Methods

	public FUnitActionCharge(int newID, FUnit owner, FUnit target, Vector2 targetPoint) : base(newID, owner)
    {
		mTargetPoint = targetPoint;

		mState = States.None;

		mTargetUnit = target;
    }

	#endregion Public Methods

	#region Protected Methods

	/// <summary>
	/// Starts at 0, so dust first spawns once game time reaches 0.05.
	/// </summary>
	protected float mLastDustSpawn;

	public override bool GetIsFailed()
	{
		return mState == States.Fail;
	}

	public override bool GetIsSuccessful()
	{
		return mState == States.Success;
	}

	public override bool GetIsFinished()
	{
		if (mState == States.Fail || mState == States.Success) {
			return true;
		}

		return false;
	}

    public override bool Start()
    {
        if (mOwner == null)
        {
            return false;
        }

        if (mState != States.None)
        {
           return false;
        }

		SetState(FUnitActionCharge.States.Move);
		return true;
    }

    public override void Stop()
    {
		// Act as if we have stopped the action
        if (mOwner == null)
        {
            return;
        }

		StopSlide();
    }

	/// <summary>
	/// Side effects run on every entry into a state, so entering Success or Fail repeats StopSlide.
	/// </summary>
	protected void SetState(FUnitActionCharge.States newState)
	{
		switch (newState)
		{
		case FUnitActionCharge.States.Move:
			StartSlide();
			break;
		case FUnitActionCharge.States.Fail:
		case FUnitActionCharge.States.Success:
			StopSlide();
			break;
		}

		mState = newState;
	}

	protected void StartSlide()
	{
		if( mOwner.IsPlayer )
		{
			mOwner.EnableInput( false );
		}
		mOwner.PlayAnim("Charge", true);

		mOwner.LoopingSoundHelper.PlayLoopingSound( "ObjectFloorSlide" );
	}

	protected void StopSlide()
	{
		if( mOwner.IsPlayer )
		{
			mOwner.EnableInput( true );
		}
		mOwner.LoopingSoundHelper.StopLoopingSound( "ObjectFloorSlide" );
		mOwner.PlayAnim("Attack");

		mOwner.AI.PutActionOnCooldown( this, mOwner.Weapon.Cooldown );
	}

	public override void Update(float deltaTime)
	{
		if (IsFinished)
		{
			return;
		}

		if (mState == States.None)
		{
			// Update starts the action itself. If Start leaves the state at None, the action
			// fails.
			Start();

			if (mState == States.None)
			{
				SetState(States.Fail);
				return;
			}
		}

		if( mOwner.World.Gametime >= mLastDustSpawn + cDustSpawnInterval )
		{
			// Each puff is offset up to 0.25 on both axes.
			mOwner.World.SpawnEffect( "DashDust", mOwner.Position + new Vector3(FRandom.Generic.RangeFloat(-0.25f,0.25f),FRandom.Generic.RangeFloat(-0.25f,0.25f)), 20 );
			mLastDustSpawn = mOwner.World.Gametime;
		}

		var moveResult = mOwner.MoveTowards(mTargetPoint, 15.0f, deltaTime, false);

		if (moveResult == FUnit.FUnitMoveResult.Fail_Generic)
		{
			SetState(States.Fail);
			return;
		}
		else if( moveResult == FUnit.FUnitMoveResult.Fail_UnitCollision )
		{
			// Hitting a unit ends the charge as a success, not a failure.
			SetState(States.Success);
			return;
		}

		Vector2 dir = (mTargetPoint - (Vector2)mOwner.Position);
		float Dist = dir.magnitude;
		// Distance is measured after this frame's move, so arriving within cMoveTolerance succeeds
		// on the same update.
		if( Dist < FUnitAIBase.cMoveTolerance )
		{
			// We're close enough to the target to say we're good.
			SetState(States.Success);
		}
	}

	public override bool CollidedWithUnit( FUnit other )
	{
		// Any collision ends the charge and reports the collision as handled.
		SetState(States.Success);

		return true;
	}

	#endregion Protected Methods
}
