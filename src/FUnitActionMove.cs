/*
 * Walks the owner along a path toward a unit or tile, and finishes when it is in range and can see
 * the target or when it reaches the end of the path. One of SetPath, SetTarget or
 * SetTargetPosition must be called while the action is still in None. Update then lazily calls
 * Start, which goes to Path to pathfind when no usable path was given, and otherwise goes straight
 * to Move. SetState does the work of each transition: Path re-plans and counts retries, Move picks
 * the starting waypoint, animation and player move indicator, and Fail and Success fire the
 * callbacks and report a finished player move. Each Update takes one step through MoveTowards and
 * re-plans or fails when blocked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/////////////////////////////////////////////
/// <summary>
/// A move action moves the unit to the provided target.  
/// Movement is triggered if a target is given, not in range, and in sensory range.
/// </summary>
public class FUnitActionMove : FUnitActionBase {
	public enum States {
		None,
		Path,
		Move,
		Fail,
		Success
	}

	//--------------------
	public const string cDefaultAttackRushParticle = "DashDust";
	protected States mState;
	protected int mCurrentWaypointIndex = -1;
	protected bool mOwnsMoveTarget;
	protected FPath mPath;
	protected int mTargetUnitID = -1;
	protected FPoint2 mTargetPosition = FPoint2.invalid;
	protected float mTargetRange;
	protected List<FUnit> mIgnoreUnits = new List<FUnit>();
	protected int mRetries = 0;
	/// <summary>
	/// A value of -1 leaves the Path state uncapped; each setter sets it to 1, so one pathfind is
	/// allowed and a second entry into Path fails unless mRetries was lowered.
	/// </summary>
	protected int mRetryCap = -1;
	protected bool mSingleAxis;
	protected bool mPlayingWalkAnim;

	//--------------------
	public List<int> IgnoreUnits;
    /// <summary>
    /// When set, the last waypoints within the weapon's ChargeRange are walked at four times speed,
    /// with dust particles.
    /// </summary>
    public bool IsAttackRush;
    public bool CheckUnits = true;
    public string OverrideWalkAnim = string.Empty;
    public float OverrideSpeed = -1.0f;
    public string TrailParticle = string.Empty;
    public float ParticleSpawnInterval = 0.05f;
    //This will pathfind from wherever the unit is currently whenever the target unit VISUALLY changes tiles.
    public bool PathfindAtEveryWaypoint = true;
    public bool SetAnimation = true;
	public Action<FUnit> MoveSuccessAction;
	public Action<FUnit> MoveFailAction;
    //--------------------
    //Constructors
		public FUnitActionMove(int newID, FUnit owner) : base (newID, owner) {
			mState = States.None;
			mCurrentWaypointIndex = -1;
			mOwnsMoveTarget = false;
		}

    //--------------------
    //Properties
    public States State { get { return mState; } }
    public override int TargetID { get { return mTargetUnitID; } }
    public override FPoint2 TargetTile { get { return mTargetPosition; } }
	public override bool IsMove { get { return true; } }
    protected float mLastParticleSpawn;

    //--------------------
    //Methods
    //--------------------
    public void SetPath( FPath path, FUnit targetUnit, float targetRange = 0f, bool singleAxis = false) {
        if(mState != States.None) {
            FLog.UnityWarning("SetPath called on Move action out of None state.");
            return;
        }

        mPath = path;
        // A null target leaves mTargetUnitID at -1 and ignores targetRange, so the path is simply
        // followed to its end.
        if(targetUnit != null) {
            mTargetUnitID = targetUnit.ID;
            mTargetRange = targetRange;
        }
        mRetryCap = 1;
        mSingleAxis = singleAxis;
    }

    //--------------------
    public void SetTarget(FUnit targetUnit, float targetRange, bool singleAxis) {
        if(mState != States.None) {
            FLog.UnityWarning("SetTarget called on Move action out of None state.");
            return;
        }
        if(targetUnit == null) {
            return;
        }
        mTargetUnitID = targetUnit.ID;
        mTargetRange = targetRange;
        mRetryCap = 1;
        mSingleAxis = singleAxis;
    }

    //--------------------
    public void SetTargetPosition(FPoint2 targetPosition, float targetRange, bool singleAxis ) {
        if(mState != States.None) {
            FLog.UnityWarning("SetTargetPosition called on Move action out of None state.");
            return;
        }
        mTargetPosition = targetPosition;
        mTargetRange = targetRange;
        mRetryCap = 1;
        mSingleAxis = singleAxis;
    }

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
        if(mOwner == null || mState != States.None) {
            return false;
        }

        // A null or empty path means pathfinding comes first, and Path may itself move straight on
        // to Move, Success or Fail.
        if(mPath == null || mPath.NumberWaypoints <= 0) {
            SetState(States.Path);
        } else {
            SetState(States.Move);
        }
        return true;
    }

    //--------------------
    public override void Stop() {
        if(mOwner == null) {
            return;
        }

        if(mOwner.IsPlayer && mOwnsMoveTarget) {
            mOwner.World.ClearMoveIndicator();
        }

        //Just in case we were stopped manually, we want to make sure our unit stops
        //animating in the last loop so it doesn't look like it's still moving.
        mOwner.AnimController.EndCurrentLoop();

        // Here only a stop that interrupts an unfinished move fires MoveFailAction, because
        // entering Fail has already fired it.
        if(IsSuccessful || mState == States.Fail) {
            return;
        }

        if(MoveFailAction != null) {
            MoveFailAction(mOwner);
        }
    }

    //--------------------
    protected void SetState(States newState) {
        switch(newState) {
            case States.Path:
                // Example: with a cap of 1, the first entry passes (0 >= 1 is false) and raises
                // mRetries to 1, so a second entry fails.
                if(mRetries >= mRetryCap && mRetryCap >= 0) {
                    SetState(States.Fail);
                    return;
                }
                mRetries++;

                if(mPath == null) {
                    mPath = new FPath(); //something went wrong in setup (like ally visual checks).
                } else {
                    mPath.Clear();
                }
                FPoint2 targetPosition = mTargetPosition;
                FUnit target = mOwner.World.GetUnitByID(mTargetUnitID);
                // A set target position takes priority over the target unit; the unit's tile is
                // used only when no position was given.
                if(targetPosition == FPoint2.invalid && target != null) {
                    targetPosition = target.TilePosition;
                }

                if(targetPosition == FPoint2.invalid) {
                    SetState(States.Fail);
                    return;
                }

                // The range is floored to whole tiles for the pather, e.g. 1.5 becomes 1, while
                // IsInRange uses the exact float plus tolerance.
                FPather.PathResult result = mOwner.World.FindPath(mOwner, mOwner.TilePosition, target, targetPosition, Mathf.FloorToInt(mTargetRange), IgnoreUnits, mPath, mSingleAxis, CheckUnits);
                if (result == FPather.PathResult.InRangeAtStart) {
                    SetState(States.Success);
                    return;
                }
                if (result != FPather.PathResult.Complete && result != FPather.PathResult.Partial) {
                    SetState(States.Fail);
                    return;
                }
                SetState(States.Move);
                return;
            case States.Move:
                //On Start, if you're already standing in the first waypoint,
                //start at waypoint 1.
                 if (mOwner.TilePosition == mPath.FirstWaypoint && mPath.NumberWaypoints > 1) {
                     mCurrentWaypointIndex = 1;
                 } else {
                     mCurrentWaypointIndex = 0;
                 }

                 string walkAnim = FCoreUtil.Valid( OverrideWalkAnim ) ? OverrideWalkAnim : "Walk";
                 // A walk animation that is already playing counts as playing, so it is not
                 // restarted when Path re-enters Move.
                 mPlayingWalkAnim = mOwner.AnimController.Animator.IsPlaying( walkAnim ) || mOwner.PlayAnim( walkAnim, true, null, true );

                //Draw move indicator?
                if (mOwner.IsPlayer && mOwner.World.InputEnabled && mOwner.InputEnabled) {
                    // A tile target gets the indicator at the end of the path and a unit target
                    // gets it on the unit; mOwnsMoveTarget records whether Stop should clear it.
                    if (mTargetUnitID < 0) {
						mOwnsMoveTarget = mOwner.World.SetMoveIndicator(mPath.LastWaypoint);
					} else {
						FUnit targetUnit = mOwner.Room.GetUnitByID(mTargetUnitID);
						if(targetUnit != null) {
							mOwnsMoveTarget = mOwner.World.SetMoveIndicator(targetUnit);
						}
					}
                }
                break;
            case States.Fail:
                mOwner.AnimController.EndCurrentLoop();
                if(MoveFailAction != null) {
                    MoveFailAction(mOwner);
                }
                if(mOwner.IsPlayer) {
                    mOwner.World.PlayerMoveComplete(mOwner.InputEnabled);
                }
                break;
            case States.Success:

                if(mPlayingWalkAnim ) {
                    mOwner.AnimController.StopCurrentAnimation();
                }

                // Reaching a target unit passes that unit to the owner AI's DoWork.
                if(TargetID > -1) {
                    mOwner.AI.DoWork(mOwner.World.GetUnitByID(TargetID));
                }
                if(MoveSuccessAction != null) {
                    MoveSuccessAction(mOwner);
                }
                if(mOwner.IsPlayer) {
                    mOwner.World.PlayerMoveComplete(mOwner.InputEnabled);
                }
                break;
        }

        // The Path case never reaches this line; each of its branches returns after a nested
        // SetState, and that nested call records the resulting state.
        mState = newState;
    }

    //--------------------
    public override void Update( float deltaTime ) {
        if(IsFinished) {
            return;
        }

        if ( mState == States.None ) {
            Start();
            if(mState == States.None) {
                SetState(States.Fail);
                return;
            }
            // Start can finish the action at once, e.g. when the pather reports the owner already
            // in range.
            if(IsFinished) return;
        }

        mIgnoreUnits.Clear();
        FUnit targetUnit = mOwner.World.GetUnitByID(mTargetUnitID);
        if(targetUnit != null) {
            // A dying or dead target fails the move rather than letting the unit keep walking to
            // it.
            if(targetUnit.Dying || !targetUnit.Alive) {
                SetState(States.Fail);
                return;
            }

            if ( IsInRange( targetUnit ) ) {
                SetState( States.Success );
                return;
            } 
            mIgnoreUnits.Add(targetUnit);
        }

        if (mCurrentWaypointIndex < 0 || mCurrentWaypointIndex >= mPath.NumberWaypoints) {
            SetState( States.Fail );
            return;
        }

        int nextWaypointIndex = mCurrentWaypointIndex;
        float mySpeed = OverrideSpeed > 0.0f ? OverrideSpeed : mOwner.Speed;

        // Example: with 10 waypoints, index 7 and ChargeRange 3, 3 waypoints remain, so speed is
        // quadrupled and TrailParticle stays set for the rest of the action.
        if ( IsAttackRush && mOwner.Weapon != null && mOwner.Weapon.ChargeRange > 0 && (mPath.NumberWaypoints-mCurrentWaypointIndex) <= mOwner.Weapon.ChargeRange )
        {
            mySpeed *= 4.0f;

            TrailParticle = cDefaultAttackRushParticle;
        }

        FUnit.FUnitMoveResult moveResult = mOwner.MoveTowards(mPath, mCurrentWaypointIndex, mySpeed, deltaTime, SetAnimation, out nextWaypointIndex);

        // For any move result other than Success: finish if already in range, re-plan while
        // retries remain, and otherwise fail.
        if(moveResult != FUnit.FUnitMoveResult.Success) {
            if(targetUnit != null && IsInRange(targetUnit)) {
                SetState(States.Success);
            } else if(mRetries < mRetryCap) {
                SetState(States.Path);
            } else {
                SetState(States.Fail);
            }
            return;
        }
        else if ( FCoreUtil.Valid( TrailParticle ) && mOwner.World.Gametime >= mLastParticleSpawn + ParticleSpawnInterval )
        {
            mOwner.World.SpawnEffect( cDefaultAttackRushParticle, mOwner.Position + new Vector3( FRandom.Generic.RangeFloat( -0.25f, 0.25f ), 
            FRandom.Generic.RangeFloat( -0.25f, 0.25f ) ), 20 );

            mLastParticleSpawn = mOwner.World.Gametime;
        }

        bool waypointAdvanced = (mCurrentWaypointIndex != nextWaypointIndex);
        mCurrentWaypointIndex = nextWaypointIndex;
        if(mCurrentWaypointIndex < 0) {
            SetState(States.Fail);
            return;
        }
        // Moving past the last waypoint means the path is complete.
        if(mCurrentWaypointIndex >= mPath.NumberWaypoints) {
            SetState(States.Success);
            return;
        }

        if ( mOwner.IsPlayer ) {
            return; //player don't need to pathfind after every step or player might restaft if another unit is on it's target spot.
        }

        if(waypointAdvanced && PathfindAtEveryWaypoint && mTargetUnitID > 0) {
            FUnit target = mOwner.World.GetUnitByID(mTargetUnitID);
			// After passing a waypoint, a non-player re-plans if the target unit's tile equals the
			// path's last waypoint; mRetries-- offsets the increment made in Path, so these
			// re-plans never use up the cap.
			if(target != null && target.TilePosition == mPath.LastWaypoint) {
				mRetries--;//SPECIAL CASE: Retries are uncapped as long as targeted unit is always moving away and we can adapt.
				SetState(States.Path);
			}
        }
    }

    //--------------------
    protected bool IsInRange(FUnit targetUnit) {
        // Distance is measured to the target's edge and the range adds cMoveTolerance; the target
        // must also be visible, so an unseen target in range keeps the move going.
        float distanceToTarget = mOwner.DistanceToUnitEdge(targetUnit, mSingleAxis);
        float targetRange = mTargetRange + FUnitAIBase.cMoveTolerance;

        return distanceToTarget <= targetRange && mOwner.CanSee( targetUnit, CheckUnits );

    }
}
