/*
 * Blocks the owner's input for a set span of game time, then finishes and restores input; it
 * always reports success. Update lazily calls Start to stamp the completion time and calls Stop on
 * the first tick after that time.
 */
using UnityEngine;

public class FUnitActionWait : FUnitActionBase {
	public enum States {
		None,
		Wait,
		Finished
	}
	protected float mCompleteTime;
	protected float mWaitTime;
	protected States mState;

	public FUnitActionWait( int newID, FUnit owner, float waitTime ) : base( newID, owner ) {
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
		SetState(States.Wait);
		mOwner.EnableInput(false);

		return true;
	}

	//--------------------
	public override void Stop() {
		// Stop re-enables input even when it is called before Start has run.
		SetState( States.Finished );
		mOwner.EnableInput(true);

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

		if(mOwner.World.Gametime <= mCompleteTime ) {
			return;
		}

		Stop();
	}
}
