/*
 * Plays a one-shot hit reaction that holds for a short window of game time and then finishes, and
 * it always reports success. Update calls Start lazily on the first tick. Start stamps the
 * completion time from world game time, plays the Hit animation and aggros an enemy AI. Update
 * then calls Stop once game time passes that stamp.
 */
using UnityEngine;

public class FUnitActionHit : FUnitActionBase {
	public enum States {
		None,
		Wait,
		Finished
	}
	protected float mCompleteTime;
	protected float mWaitTime;
	protected States mState;

	public FUnitActionHit( int newID, FUnit owner, float waitTime = 0.2f ) : base( newID, owner ) {
		mWaitTime = waitTime;
	}

	//--------------------
	//Properties
	public States State { get { return mState; } }

	//--------------------
	//Methods

	//--------------------
	public override bool GetIsSuccessful() {
		return true;
	}

	//--------------------
	public override bool GetIsFinished() {
		return State == States.Finished;
	}

	//--------------------
	public override bool Start() {
		mCompleteTime = mOwner.World.Gametime + mWaitTime;
		SetState( States.Wait );

		mOwner.PlayAnim( "Hit", false, null, true );

		FUnitAIEnemy ai = Owner.AI as FUnitAIEnemy;
		if ( ai != null ) {
			ai.SetState( FUnitAIEnemy.EnemyState.AGGROD );
		}

		return true;
	}

	//--------------------
	public override void Stop() {
		SetState( States.Finished );
	}

	//--------------------
	protected void SetState( States newState ) {
		mState = newState;
	}

	//--------------------
	public override void Update( float deltaTime ) {
		if ( mState == States.Finished ) {
			return;
		}

		if ( mState == States.None ) {
			this.Start();
		}

		// The <= keeps the action in Wait through the exact completion instant; e.g. starting at
		// 10.0 with the 0.2 default finishes on the first tick after 10.2.
		if ( mOwner.World.Gametime <= mCompleteTime ) {
			return;
		}

		Stop();
	}
}
