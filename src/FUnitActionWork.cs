using UnityEngine;


/////////////////////////////////////////////
/// <summary>
/// A work action is the way the AI is told to do work.  Unlike a script based of a task,
/// work is finite, and the completion/failure of the task goes backwards to the AI.
/// </summary>
public class FUnitActionWork : FUnitActionBase {
    //--------------------
    public enum States {
        None,
		Work,
        Fail,
        Success
    }

    //--------------------
    protected States mState;
    protected FUnit mTargetUnit;

    //--------------------
    public FUnitActionWork(int newID, FUnit owner, FUnit targetUnit) : base(newID, owner) {
        mTargetUnit = targetUnit;
        mState = States.None;
    }

    //--------------------
    public States State { get { return mState; } }
    public override int TargetID { get { if(mTargetUnit == null) return -1; return mTargetUnit.ID;} }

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
        if(mState == States.Fail || mState == States.Success) {
            return true;
        }
        return false;
    }

    //--------------------
    public override bool Start() {
        // With no target the action can't start, so Update fails it.
        if(mTargetUnit == null || mOwner == null) {
            return false;
        }

        if(mState != States.None) {
            return false;
        }

        SetState( States.Work );

        return true;
    }

    //--------------------
    protected void SetState( States newState ) {
        switch(newState) {
            case States.Work:
                break;
            case States.Fail:
                break;
            case States.Success:
                break;
        }

        mState = newState;
    }
    //--------------------
    public override void Update( float deltaTime ) {
        if(IsFinished) {
            return;
        }
        if(mState == States.None) {
            Start();
            if(mState == States.None) {
                SetState(States.Fail);
                return;
            }
        }
        // DoWork runs in the same Update that starts the action, so one-frame work finishes
        // immediately.
        DoWork();
    }

    //--------------------
    //Called after the setting up the initial state.
    //note that the default state is success, with the idea
    //that if you are doing multiple frames of work, you'll 
    //want to set this the first frame.
    public virtual void DoWork() {
        mOwner.SetFacing( FUnit.GetFacingFromDir( mTargetUnit.GO.transform.position - mOwner.GO.transform.position), false );
        SetState(States.Success);
    }
}
