/*
 * Base enemy brain: a three-state machine (IDLE, AGGROD, LEASHING) driven each frame by Update.
 * While idle or leashing, an enemy that is on screen and currently moving or idling turns AGGROD
 * when the player is within weapon range and visible. While aggro'd, it leashes back toward its
 * patrol points or spawn once it is LeashDistance from them. PayingAttention models stunning and
 * tells units on the same tile when it changes. Update adds an idle action whenever the queue is
 * empty before the base update runs, and subclasses change behaviour through AddIdleAction,
 * CollidedWithUnit and ProcessMessage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class FUnitAIEnemy : FUnitAIBase
{
    public enum EnemyState { IDLE = 0, AGGROD, LEASHING };

    public EnemyState State;

    public bool Aggrod { get { return State == EnemyState.AGGROD; } }


    /// <summary>
    /// When true, aggro also requires the player to lie roughly ahead of the enemy (see Update).
    /// </summary>
    protected bool mMustFaceTargetToAggro;
    protected bool mPayingAttention = true;
    public bool PayingAttention
    {
        get { return mPayingAttention; }
        set { SetPayingAttention(value); }
    }

    /// <summary>
    /// Subclasses clear this so Update never aggroes on sight.
    /// </summary>
    protected bool mShouldAggro = true;
    public bool CanLeash = true;

    public FUnitAIEnemy(FUnit owner)
        : base(owner)
    {
        SetState(EnemyState.IDLE);
        mPayingAttention = true;
    }

    protected override void Init()
    {
        base.Init();
        if (mOwner.IsTag("AutoAggro"))
        {
            SetState(EnemyState.AGGROD);
        }
    }
    

    public override void Update(float deltaTime)
    {
        // The spawn point is fixed to the tile occupied on the first update.
        if (SpawnPoint == FPoint2.invalid)
        {
            SpawnPoint = Owner.TilePosition;
        }

        if (mPayingAttention)
        {
            switch (State)
            {
                // if aggrod, make sure we still have our patrol points
                case EnemyState.AGGROD:
                    bool anythingPatrolled = false;
                    if (PatrolPoints.Count > 0)
                    {
                        // Leashes only when every patrol point is at least LeashDistance away in
                        // Manhattan distance. With LeashDistance 5, points 6 and 3 tiles away do
                        // not trigger it.
                        anythingPatrolled = PatrolPoints.All(p => p.ManhattanDistanceTo(mOwner.TilePosition) >= mOwner.ProtoUnit.LeashDistance);
                    }
                    else if (SpawnPoint.ManhattanDistanceTo(mOwner.TilePosition) >= mOwner.ProtoUnit.LeashDistance)
                    {
                        anythingPatrolled = true;
                    }
                    if (anythingPatrolled)
                    {
                        Leash();
                    }
                    break;
                case EnemyState.IDLE:
                case EnemyState.LEASHING:
                    if (mShouldAggro && FWorld.Player != null && mOwner.IsOnScreen)
                    {
                        bool hasMove = GetHasMoveAction();
                        bool hasIdle = GetHasIdleAction();
						
                        // Aggro checks only run while the current action is a move or idle, so
                        // other actions are never interrupted here.
                        if (hasMove || hasIdle) //if there is a move or idle action, begin attempts to attack
                        {
                            bool singleAxis = false;
                            // Without a weapon the range is 1, and 0.2 is added as tolerance, so a
                            // weapon range of 3 aggroes at an edge distance of up to 3.2.
                            float range = 1f;
                            if (mOwner.Weapon != null)
                            {
                                range = mOwner.Weapon.Range;
                                singleAxis = mOwner.Weapon.SingleAxis;
                            }
                            float distToPlayer = mOwner.DistanceToUnitEdge(FWorld.Player, singleAxis);
                            // A LEASHING enemy never aggroes through this check, even with the
                            // player in range.
                            bool inRange = distToPlayer <= (range + 0.2f) && mOwner.CanSee(FWorld.Player, false) && State != EnemyState.LEASHING;
                            if (mMustFaceTargetToAggro)
                            {
                                // The offset to the player is not normalized, so the dot product
                                // depends on distance as well as on how closely the player lies
                                // along Forward.
                                if (Vector2.Dot(mOwner.Forward(), (FWorld.Player.Position - mOwner.Position)) < 0.75f)
                                {
                                    inRange = false;
                                }
                            }
                            if (inRange)
                            {
                                SetState(EnemyState.AGGROD);
                                // Only a move action is cancelled; an idle action keeps running.
                                if (hasMove)
                                {
                                    StopActions();
                                }
                            }
                        }
                    }
                    break;
            }
        }
        else
        {
            if (State == EnemyState.AGGROD)
            {
                // An aggro'd enemy regains attention on the next frame. The field is set directly,
                // so no UnitOnTileUnStunned message is sent.
                mPayingAttention = true;
            }
        }
        // Keeps the action queue non-empty before base.Update processes it.
        if (mActions.Count == 0)
        {
            AddIdleAction(deltaTime);
        }

        base.Update(deltaTime);
    }

    protected void SetPayingAttention(bool payingAttention)
    {
        mPayingAttention = payingAttention;
        // Units on the same tile receive the message with this unit's ID as the sender.
        string unitMessage = (mPayingAttention ? "UnitOnTileUnStunned" : "UnitOnTileStunned");
        FTile tile = mOwner.World.GetTile(mOwner.TilePosition);
        if (tile != null)
        {
            tile.SendMessageToAllUnits(unitMessage, mOwner.ID);
        }
    }

    public void Leash()
    {
        if (!CanLeash) {
            return;
        }
        bool hasMove = GetHasMoveAction();
        bool hasIdle = GetHasIdleAction();
        // Current movement or idling is stopped only while input is enabled, but the state becomes
        // LEASHING either way.
        if (hasMove || hasIdle)
        {
            if (InputEnabled)
            {
                StopActions();
            }
        }
        SetState(EnemyState.LEASHING);
        MoveToNextWaypoint();
    }

    public bool MoveToNextWaypoint()
    {
        // Heads to the next patrol point, or to the spawn point when none is found. It returns
        // false only if that target is invalid.
        int pointIndex = FindNextPatrolPointIndex(true, false);
        FPoint2 moveToPoint = FPoint2.invalid;
        if (pointIndex >= 0)
        {
            CurrentPatrolPointIndex = pointIndex;
            moveToPoint = PatrolPoints[pointIndex];
        }
        else
        {
            moveToPoint = SpawnPoint;
        }

        if (moveToPoint != FPoint2.invalid)
        {
            List<int> ignoreThese = new List<int>(1);
            // The player's ID is passed as ignorable so the player does not block the path back.
            ignoreThese.Add(FWorld.Player.ID);
            DoMoveToPoint(moveToPoint, 0, false, true, true, string.Empty, -1f, ignoreThese);
            return true;
        }
        return false;
    }

    protected virtual void AddIdleAction(float deltaTime)
    {
        AddAction(new FUnitActionEnemyIdleBase(mOwner.World.GetNextActionID(), Owner));
    }

    /// <summary>
    /// Touching the player always aggroes; the method returns true whatever it collides with.
    /// </summary>
    public override bool CollidedWithUnit(FUnit other)
    {
        if (other != null)
        {
            if (State != EnemyState.AGGROD)
            {
                if (other.IsPlayer)
                {
                    SetState(EnemyState.AGGROD);
                }
            }
            base.CollidedWithUnit(other);
        }
        return true;
    }

    public void SetState(EnemyState state)
    {
        // The Surprise emote plays only on entering AGGROD, not when that state is set again.
        if (state == EnemyState.AGGROD)
        {
            if (State != EnemyState.AGGROD)
            {
                mOwner.ShowEmote("Surprise");
            }
        }
        State = state;
    }
}
