/*
 * Slides a hit unit in a straight line toward an end tile, with its input off for the whole slide.
 * The constructor fixes the start tile, push distance and unit direction. Update lazily calls
 * Start, which aggros an enemy AI unless the unit is tagged DontAggroFromKnockback, then enters
 * Move, whose transition starts the hit and move animations and a looping slide sound. Each tick
 * moves the owner at speed 15 and ends in Success on arrival, on a change of direction, or after
 * more than three unit collisions. Entering Fail or Success runs StopSlide, which restores input
 * and notifies units on the landing tile.
 */
using UnityEngine;


/////////////////////////////////////////////
/// <summary>
/// A knockback action is used when a unit gets hit.  It causes the unit to be propelled in a direction until
/// unpassable terrain / another obstacle stops it. 
/// </summary>
public class FUnitActionKnockback : FUnitActionBase {
    //-------------------
    public enum States { 
        None, 
        Move,
        Fail,
        Success

    }
    protected States mState;
    protected FPoint2 mEndPoint;
    protected bool mCollidedThisSegment;
    protected int mPushDist;
    protected int mNumFails;
    protected Vector2 mDirection;
    //-------
    protected int mCurrentWaypointIndex = -1;
    protected FPoint2 mStartPoint;
    protected bool mPlayHitAnimation = true;

    //--------------------
    //Constructors
		public FUnitActionKnockback(int newID, FUnit owner, FPoint2 endPoint, bool playHitAnimation = true) : base (newID, owner) {
			mStartPoint = mOwner.TilePosition;
			mEndPoint = endPoint;
			mState = States.None;
			mCurrentWaypointIndex = -1;
        // Input goes off as soon as the action is built, and only StopSlide turns it back on.
        mOwner.EnableInput( false );

        // The cast truncates the tile distance, e.g. 2.9 tiles gives a push distance of 2;
        // CollidedWithUnit forwards this value to any unit the owner shoves.
        mPushDist = (int)mOwner.TilePosition.DistanceTo( endPoint );
        mDirection = (endPoint.ToVector2() - (Vector2)mOwner.Position).normalized;

        mPlayHitAnimation = playHitAnimation;
    }

    //--------------------
    //Properties
    public States State { get { return mState; } }
    public override FPoint2 TargetTile { get { return mEndPoint; } }
    public Vector2 Direction { get { return mDirection; } }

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
        if(mState == States.Fail || mState == States.Success) {
            return true;
        }
        return false;
    }

    //--------------------
    //Sometimes we need to stop the movement where it is now
    //and end the action.  rather than immediately restart 
    //the action with another one so we can shorten the distance
    //so the other unit knows where it is going in advance.
    public void ShortCircuit() {
        // Snaps the remaining direction to a facing and back to a one-tile step, so the new end
        // point is the tile next to the current one in that direction.
        FPoint2 norm = FUnit.GetFPDirFromFacing( FUnit.GetFacingFromDir(
            (mEndPoint.ToVector2() - (Vector2)mOwner.Position).normalized ) );
        mEndPoint = mOwner.TilePosition + norm;
    }
    //--------------------
    public override bool Start() {
        if(mEndPoint == FPoint2.invalid || mOwner == null) {
            return false;
        }

        // Rejects a second Start, so the aggro and slide effects run once.
        if(mState != States.None) {
            return false;
        }

        FUnitAIEnemy ai = Owner.AI as FUnitAIEnemy;
        if(ai != null && !Owner.IsTag("DontAggroFromKnockback")) {
            ai.SetState( FUnitAIEnemy.EnemyState.AGGROD );
        }
        //Functionally starting to move is only setting state.
        SetState(States.Move);


        return true;
    }

    //--------------------
    public override void Stop() {
        if(mOwner == null) {
            return;
        }
        StopSlide();
    }

    //--------------------
    protected void SetState(States newState) {
        switch(newState) {
            case States.Move:
                StartSlide();
                break;
            case States.Fail:
            case States.Success:
                StopSlide();
                break;

        }
        mState = newState;
    }

    //--------------------
    protected void StartSlide() {
        if(mPlayHitAnimation) {
            Owner.PlayAnim( "Hit", false, null, true );
        }

        if(mOwner.IsTag( "Pushable" ) ) {
            mOwner.PlayAnim( "Move", true, null, true );
        }

        mOwner.LoopingSoundHelper.PlayLoopingSound( "ObjectFloorSlide" );
    }

    //--------------------
    protected void StopSlide() {
        mOwner.EnableInput( true );

        if(mOwner.IsTag("Pushable")){
            mOwner.SetIdle();
        }
        mOwner.LoopingSoundHelper.StopLoopingSound( "ObjectFloorSlide" );

        // A knockback that never left its start tile sends no landing messages.
        if(mStartPoint == mOwner.TilePosition) {
            return;
        }

        FTile tile = mOwner.World.GetTile(mOwner.TilePosition);
        if(tile != null){
            for(int i = 0; i < tile.Units.Count; ++i) {
                FUnit otherUnit = tile.Units[i];
                mOwner.SendMessage(otherUnit, "KnockbackEndedOnTile", string.Empty);
            }
        }
    }

    //--------------------
    public override void Update( float deltaTime ) {
        if(IsFinished) {
            return;
        }
        if(mState == States.None) {
            Start();
            // When Start returns false the state stays None, so it is treated as failure rather
            // than retried every tick.
            if(mState == States.None) {
                SetState(States.Fail);
                return;
            }
        }

        FUnit.FUnitMoveResult moveResult = mOwner.MoveTowards(mEndPoint.ToVector2(), 15.0f, deltaTime, false);
        if(moveResult == FUnit.FUnitMoveResult.Fail_Generic) {
            SetState(States.Fail);
            return;
        }
        Vector2 diff = mEndPoint.ToVector2() - (Vector2)mOwner.Position;
        float distance = diff.magnitude;
        // Any change in the remaining direction, such as after passing the end point, also counts
        // as arrival, not only being within cMoveTolerance.
        if(distance < FUnitAIBase.cMoveTolerance || mDirection != diff.normalized) {
            SetState(States.Success);
        }

        if(moveResult == FUnit.FUnitMoveResult.Fail_UnitCollision) {
            mNumFails++;
        }
        // Up to three unit-collision results are tolerated; the fourth ends the slide as a success
        // where the unit stands.
        if(mNumFails > 3) {
            SetState(States.Success);
        }
    }

    //--------------------
    public override bool CollidedWithUnit( FUnit other ) {
        // Every path returns true; only the first qualifying collision in the action shoves the
        // other unit.
        if(mCollidedThisSegment) {
            return true;
        }

        //Special rules if the target tile is the same tile as the colliding
        //unit.
        Vector2 targetOffset = new Vector2(mEndPoint.x, mEndPoint.y) - (Vector2)mOwner.Position;
        if(targetOffset.magnitude <= 0.2f) {
            return true;
        }
        // This is a dot product of the target offset and the vector to the other unit; below 0.5
        // the other unit is not ahead along the slide, so it is not pushed.
        float angle = Vector2.Dot(targetOffset, other.Position - mOwner.Position);
        if(angle < 0.5f) {
            return true;
        }

        if(other.IsTag( "Pushable" ) && !other.Interactable ) {
            return true;
        }

        Vector2 pushDir = mOwner.GetTileDirectionToUnit( other );

        mCollidedThisSegment = true;
        other.Push( pushDir, mPushDist, true, false, true );

        // If the owner cannot push the other unit the full distance, the slide ends here, and a
        // non-player enemy hit this way is aggroed.
        if(!mOwner.CanPush( other, pushDir, mPushDist ) ) {
            if(!other.IsPlayer) {
                FUnitAIEnemy enemyAI = other.AI as FUnitAIEnemy;
                if(enemyAI != null) {
                    enemyAI.SetState( FUnitAIEnemy.EnemyState.AGGROD );
                }
            }
            SetState( States.Success );
        }
        return true;
    }
}
