using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Idle action that each update looks for work for an enemy and finishes once it finds some.
/// </summary>
public class FUnitActionEnemyIdleBase : FUnitActionBase
{
	protected const float cMaxExistTime = 5f;
	
	public enum States
	{
		None,
		Evaluate,
		Finished,
	}
	
	protected States mState;
	
	protected FUnitAIBase mMyAI;
	
	protected int mWorkFailCount = 0;

	// Optimization
	protected static int cAttackAnimType = -1;
	
	public FUnitActionEnemyIdleBase(int newID, FUnit owner) : base(newID, owner)
	{
		mState = States.None;
		
		mMyAI = Owner.AI;

		// The attack animation type ID is looked up once and shared by all instances.
		if (cAttackAnimType == -1)
		{
			cAttackAnimType = FAnimDefManager.GetAnimTypeID("Attack");
		}
	}
	
	public States State
	{
		get { return mState; }
	}
	
	public override bool IsIdle 
	{
		get { return true; }
	}
	
	public override bool GetIsFinished()
	{
		return (mState == States.Finished);
	}
	
	public override bool GetIsSuccessful ()
	{
		return true;
	}
	
	public override bool Start()
	{
		if (mMyAI == null)
		{
			SetState(States.Finished);
			return false;
		}
		
		SetState(States.Evaluate);
		
		return true;
	}
	
	public override void Stop()
	{
		if (mOwner == null)
		{
			return;
		}
	}
	
	protected void SetState(States newState)
	{
		switch (newState)
		{
		case States.Evaluate:
			break;	
		case States.Finished:
			break;
		}
		
		mState = newState;
	}
	
	public override void Update(float deltaTime)
	{
		if (IsFinished)
		{
			return;
		}
		
		if (mState == States.None)
		{
			Start();
		}
		
		switch (State)
		{
		case States.Evaluate:
		{
			if (Evaluate())
			{
				SetState(States.Finished);
			}
		}
			break;
		}
	}
	
	/// <remarks>
	/// @notes
	/// - Return true if you want to give up and finish. In your derived classes.
	/// - Return false if you find something to do.
	/// </remarks>
	public virtual bool Evaluate()
	{
		if (State == States.Finished)
		{
			return true;
		}
		
		if (mOwner.World == null)
		{
			// The world may already have been destroyed.
			return false;
		}

		// Player no longer available, stop trying to work and just idle.
		// Probably in a cutscene.
		if (FWorld.Player == null || !FWorld.Player.AliveAndWell || !FWorld.Player.Interactable)
		{
			return false;
		}

		FUnitAIEnemy aiEnemy = mMyAI as FUnitAIEnemy;
		if (aiEnemy != null)
		{
			if (aiEnemy.State == FUnitAIEnemy.EnemyState.AGGROD)
			{
				// After more than three failed chase attempts the enemy leashes.
				if (mWorkFailCount > 3)
				{
					// We've failed too many times we should leash, which for now will be the default.
					// Otherwise we give up and start to wander again...
					aiEnemy.Leash();
				}
				// Chase the player
				else if( mOwner.AnimController.Animator.CurrentAnimTypeID != cAttackAnimType && !mMyAI.DoWork(FWorld.Player))
				{
					// Failures only count while the attack is off cooldown, so waiting out a
					// cooldown does not lead to leashing.
					if (!mMyAI.GetActionTypeOnCooldown(typeof(FUnitActionAttack))) {
						mWorkFailCount++;
					}

					return false;
				}

				return true;
			}
			else
			{
				if (aiEnemy.State == FUnitAIEnemy.EnemyState.LEASHING)
				{
					// If we're supposed to be moving to a waypoint... BUT, we failed
					// in the last iteration... Set State to idle and try to find a way
					// to patrol instead...
					aiEnemy.SetState(FUnitAIEnemy.EnemyState.IDLE);
				}

				if (aiEnemy.MoveToNextWaypoint())
				{
					return true;
				}
			}

			return false;
		}

		return false;
	}
}
