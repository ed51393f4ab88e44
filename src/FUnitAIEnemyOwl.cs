/*
 * Owl enemy with its own OwlStates cycle layered over the base enemy state. It sleeps until the
 * player comes within weapon range, then flies up above and away from the player, swoops through
 * the player's area, idles briefly and repeats. Update runs the base update first and then the owl
 * state, and the gametime stamps mSwoopTime and mIdleTime pace the cycle. DoSwoop starts a spline
 * tween whose completion calls SwoopComplete. Being attacked or stunned mid-swoop kills the tween
 * and ends the swoop early. While swooping, a small circle cast each frame hits the player at most
 * once per swoop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FUnitAIEnemyOwl : FUnitAIEnemy
{
    public enum OwlStates { Asleep = 0, Swooping, Flying, Idle }

    protected OwlStates mState = OwlStates.Asleep;
    protected float mIdleTime;
    protected bool mHitPlayerThisSwoop;
    protected float mSwoopTime;

    public FUnitAIEnemyOwl(FUnit owner)
        : base(owner)
    {

    }

    private List<FUnit> mUnitsHit = new List<FUnit>();

    public override void Update(float deltaTime)
    {
        // The base update runs first, so base aggro and leash logic still apply before the owl
        // state.
        base.Update(deltaTime);
        if (!FWorld.Player.AliveAndWell)
        {
            return;
        }

        switch (mState)
        {
            case OwlStates.Asleep:
                // The owl stays asleep while a move, such as the return to its start position, is
                // still underway.
                if (GetHasMoveAction())
                {
                    break;
                }
                float distance = mOwner.DistanceToUnitEdge(FWorld.Player, false);
                if (distance <= mOwner.Weapon.Range)
                {
                    SetState(EnemyState.AGGROD);
                    StopActions();
                    mOwner.SetIdle("Walk", true, true);
                }
                // This also covers an owl aggro'd by base logic or by collisions, not only by the
                // range check above.
                if (Aggrod)
                {
                    FlyUp();
                }
                break;
            case OwlStates.Swooping:
                if (mHitPlayerThisSwoop)
                {
                    break;
                }

                // Keeps the tile position following the transform that the tween moves.
                mOwner.SyncTilePosition();
                if (HitPlayerThisFrame())
                {
                    DoHitPlayer();
                    mHitPlayerThisSwoop = true;
                }
                break;
            case OwlStates.Flying:
                // AddIdleAction adds nothing here, so an empty queue means the FlyUp move has
                // finished.
                if (mActions.Count == 0)
                {
                    if (!mOwner.IsPlayingAnim("Walk"))
                    {
                        mOwner.PlayAnim("Walk", true, default(int?), true);
                    }
                    // The owl swoops once 2 seconds of gametime have passed since flying up or
                    // since the last hit taken while flying.
                    if (mOwner.World.Gametime - mSwoopTime > 2f)
                    {
                        DoSwoop();
                    }
                }
                break;
            case OwlStates.Idle:
                // If the player is far away, the owl heads back to its start position and sleeps.
                // Otherwise it flies up again 3 seconds after the swoop ended.
                if (mOwner.DistanceToUnitEdge(FWorld.Player, false) >= mOwner.ProtoUnit.LeashDistance)
                {
                    DoMoveToPoint(mOwner.StartData.Position, 0, false, false);
                    mState = OwlStates.Asleep;
                }
                else if (mOwner.World.Gametime - mIdleTime >= 3f)
                {
                    FlyUp();
                }
                break;
        }
    }

    protected void DoHitPlayer()
    {
        if (InputEnabled)
        {
            FUnit player = FWorld.Player;
            List<FPoint2> dirs = new List<FPoint2>();
            dirs.Add(player.TilePosition + new FPoint2(0, 1));
            // When RangeInt returns 0 the tile above is tried first; otherwise the tile below is
            // inserted ahead of it.
            if (FRandom.Generic.RangeInt(0, 1) == 0)
            {
                dirs.Add(player.TilePosition + new FPoint2(0, -1));
            }
            else
            {
                dirs.Insert(0, player.TilePosition + new FPoint2(0, -1));
            }
            FTile flyToTile = null;
            for (int i = 0; i < dirs.Count; i++)
            {
                FPoint2 r = dirs[i];
                flyToTile = mOwner.World.GetTile(r);
                if (flyToTile != null && flyToTile.GetPassable(player, new List<int>()))
                {
                    break;
                }
                flyToTile = null;
            }

            Vector2 dir = Vector2.zero;
            if(flyToTile != null)
            {
                // Knockback points from the player to the first passable vertical neighbour, or is
                // zero when neither is passable.
                dir = flyToTile.Position.ToVector2() - (Vector2)player.Position;
            }
            player.OnAttacked(mOwner, dir);
        }
    }

    protected bool HitPlayerThisFrame()
    {
        if (!mOwner.Visible)
        {
            return false;
        }
        // Hits within 0.4 units of the owl's centre count; mUnitsHit is a reused buffer and only
        // the first hitCount entries are valid.
        int hitCount = mOwner.World.GetUnitsByCircleCast(mOwner.Position, 0.4f, mUnitsHit);
        for (int i = 0; i < hitCount; i++)
        {
            FUnit unit = mUnitsHit[i];
            if (!unit.IsPlayer)
            {
                continue;
            }
            return true;
        }
        return false;
    }

    protected void DoSwoop()
    {
        FPoint2 target = FWorld.Player.TilePosition;
        // Aims two tiles past the player on the side away from the owl. An owl at x 3 and a player
        // at x 6 give target x 8.
        if (target.x > mOwner.TilePosition.x)
        {
            target.x += 2;
        }
        else
        {
            target.x -= 2;
        }

        FTile flyToTile = mOwner.Room.GetClosestOpenTile(target, true, FWorld.Player, true, false, null);
        if (flyToTile == null)
        {
            return;
        }

        // The middle node dips 2 units below the midpoint, so the owl dives in an arc.
        GoSpline path = new GoSpline(new List<Vector3>()
        {
            mOwner.Position,
            Vector3.Lerp(mOwner.Position, flyToTile.Position.ToVector2(), 0.5f) + (Vector3.down*2),
            flyToTile.Position.ToVector2()
        });

        mOwner.SetFacing(FUnit.GetFacingFromDir(flyToTile.Position.ToVector2() - (Vector2)mOwner.Position));

        float delay = 0f;
        // When called while asleep, the wake-up animation plays first and the tween is delayed by
        // its length.
        if (mState == OwlStates.Asleep)
        {
            mOwner.PlayAnim("WakeUp", false, default(int?), true);
            mOwner.QueueAnim("Attack", true);
            delay = mOwner.GetCurrentAnimLength();
        }
        else
        {
            mOwner.PlayAnim("Attack", true, default(int?), true);
        }
        // Duration scales at 0.15 per unit with a floor of 0.4, so 6 units takes 0.9 and 2 units
        // takes 0.4.
        float swoopTime = Mathf.Max(0.4f, Vector2.Distance(flyToTile.Position.ToVector2(), mOwner.Position) * 0.15f);
        Go.to(mOwner.GO.transform, swoopTime, new GoTweenConfig().positionPath(path).setDelay(delay).onComplete(delegate (AbstractGoTween tween)
        {
            SwoopComplete();
        }).setUpdateType(GoUpdateType.FixedUpdate));

        // State and hit flag are set at once, while the tween may still be in its delay.
        mState = OwlStates.Swooping;
        mHitPlayerThisSwoop = false;
    }

    protected void SwoopComplete()
    {
        mOwner.SyncTilePosition();
        mOwner.PlayAnim("Walk", true, default(int?), true);
        mState = OwlStates.Idle;
        mIdleTime = mOwner.World.Gametime;
    }

    protected void FlyUp()
    {
        FPoint2 p = new FPoint2(0, 0);
        // Moves two tiles horizontally away from the player and two rows above whichever of owl or
        // player is higher. An owl at (5,3) with the player at (2,4) gives (7,6) before clamping
        // to the room.
        p.x = mOwner.TilePosition.x + ((int)Mathf.Sign((mOwner.Position - FWorld.Player.Position).x) * 2);
        p.y = Mathf.Max(mOwner.TilePosition.y + 2, FWorld.Player.TilePosition.y + 2);
        p = mOwner.Room.ClampPoint(p);

        DoMoveToPoint(p, 0, false, false);

        mState = OwlStates.Flying;
        mSwoopTime = mOwner.World.Gametime;
    }

    #region FUnitAIEnemy Overrides
    /// <summary>
    /// Adds nothing, keeping the queue empty between moves so the Flying state can detect the end
    /// of FlyUp.
    /// </summary>
    protected override void AddIdleAction(float deltaTime)
    {

    }

    /// <summary>
    /// Returns true without the base behaviour, so collisions never aggro the owl.
    /// </summary>
    public override bool CollidedWithUnit(FUnit other)
    {
        return true;
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        bool retVal = false;

        switch (m.Message)
        {
            case "Attacked":
                if (m.SenderID < 0)
                {
                    break;
                }
                FUnit sender = Owner.World.GetUnitByID(m.SenderID);
                if (sender == null)
                {
                    break;
                }
                // Being hit mid-swoop cancels the tween and puts the owl into Idle where it
                // stands.
                if (mState == OwlStates.Swooping)
                {
                    Go.killAllAbstractTweensWithTarget(mOwner.GO.transform);
                    SwoopComplete();
                    break;
                }
                if (mState == OwlStates.Flying)
                {
                    // Being hit while flying restarts the 2-second swoop countdown.
                    mSwoopTime = mOwner.World.Gametime;
                }
                break;
            case "Stunned":
                if (mState == OwlStates.Swooping)
                {
                    Go.killAllAbstractTweensWithTarget(mOwner.GO.transform);
                    SwoopComplete();
                }
                break;
        }

        return retVal;
    }
    #endregion
}
