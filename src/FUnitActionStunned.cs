/*
 * Holds an enemy unit stunned for a fixed span of game time, with its input off and its AI not
 * paying attention. Update lazily calls Start, whose Stunned transition stamps the end time and
 * plays the looping Stun animation. Once game time reaches that end time, the state becomes
 * Success. Entering Fail or Success calls Stop, which restores attention and input and sets the
 * unit idle.
 */
using UnityEngine;

public class FUnitActionStunned : FUnitActionBase {
	public enum States {
		None,
        Stunned,
        Fail,
        Success
	}
	protected States mState;
	protected float mStunTime;
    protected float mTotalStunTime;
    protected FUnitAIEnemy mMyAI;

	public FUnitActionStunned( int newID, FUnit owner, float stunTime ) : base( newID, owner ) {
		mState = States.None;
        mOwner.EnableInput( false );
        mTotalStunTime = stunTime;
        mMyAI = mOwner.AI as FUnitAIEnemy;
        // An owner without an enemy AI fails right away in the constructor, which runs Stop to
        // re-enable input, so the stun never starts.
        if(mMyAI == null) {
            SetState(FUnitActionStunned.States.Fail);
        }
	}

	//--------------------
	//Properties
    public States State { get { return mState; } }
    /// <summary>
    /// Measured against the end time that Start stamps; it goes negative once the stun is over.
    /// </summary>
    public float TimeRemaining { get { return mStunTime - mOwner.World.Gametime; } }


	//--------------------
	//Methods

	//--------------------
	public override bool GetIsFailed() {
		return mState == States.Fail;
	}

	//--------------------
	public override bool GetIsSuccessful() {
		return mState == States.Success;
	}

	//--------------------
	public override bool GetIsFinished() {
		if ( mState == States.Fail || mState == States.Success ) {
			return true;
		}
		return false;
	}

	//--------------------
	public override bool Start() {
		SetState( States.Stunned );
		return true;
	}

	//--------------------
	public override void Stop() {
		if ( mOwner == null ) {
			return;
		}
        if(mMyAI != null) {
            mMyAI.PayingAttention = true;
        }
        mOwner.EnableInput( true );
		mOwner.SetIdle();
	}

	//--------------------
	protected void SetState( States newState ) {
		switch ( newState ) {
			case States.Stunned:
                mStunTime = mOwner.World.Gametime + mTotalStunTime;
	            if(mMyAI != null) {
                    mMyAI.PayingAttention = false;
	            }

                mOwner.PlayAnim("Stun", true, null, true);

				break;
			case States.Fail:
			case States.Success:
				Stop();
				break;
		}
		mState = newState;
	}

	//--------------------
	public override void Update( float deltaTime ) {
		if ( IsFinished ) {
			return;
		}
		if ( mState == States.None ) {
			Start();
			if ( mState == States.None ) {
				SetState( States.Fail );
				return;
			}
		}

	    // Because of the >=, a stunTime of zero ends on the first Update.
	    if(mOwner.World.Gametime >= mStunTime) {
	        SetState(States.Success);
	    }
    }
}
