/*
 * Runs a collectible that lures a nearby enemy to its tile and removes itself when it expires or
 * when the unit it is tied to is gone. While uncollected, Update tries to call the nearest
 * attentive enemy that can see it about every quarter second, and releases that enemy if it stops
 * heading to the tile. Eight game seconds after creation, an uncollected pop releases its enemy
 * and removes itself. DoCollect decides what collecting means for the player, a non-enemy or an
 * enemy, and mCalledUnit links these paths. Units other than the player can collect it.
 */
using System.Linq;

public class FUnitAIPuddinPopCollectible : FUnitAICollectible
{
    protected const float cTimeBetweenCalls = 0.25f;
    protected const float cExpirationTime = 8f; 

    protected FUnit mCalledUnit;
    protected float mLastCallAttempt;
    protected float mExpirationTime;
    protected System.Collections.Generic.List<FUnit> mCallTargets = new System.Collections.Generic.List<FUnit>();

    public FUnitAIPuddinPopCollectible(FUnit owner) : base(owner)
    {
        mOnlyPlayerCollectable = false;
        // Absolute expiry time; for example, a pop created at gametime 12 expires at 20.
        mExpirationTime = mOwner.World.Gametime + cExpirationTime;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        if (mCollected)
        {
            // Once collected, the pop remains until the unit it is tied to is null or no longer
            // AliveAndWell.
            if (mCalledUnit == null || !mCalledUnit.AliveAndWell)
            {
                ReleaseCalledUnit();
                mOwner.World.RemoveUnit(mOwner);
            }
        }
        else
        {
            if (mCalledUnit == null)
            {
                if (mOwner.World.Gametime - mLastCallAttempt > cTimeBetweenCalls)
                {
                    TryCallUnit();
                    mLastCallAttempt = mOwner.World.Gametime;
                }
            }
            else
            {
                // The called enemy has turned toward another tile, so it is let go and a new call
                // can be tried.
                if (mCalledUnit.AI.CurrentTargetTile != mOwner.TilePosition)
                {
                    ReleaseCalledUnit();
                }
            }

            if (mOwner.World.Gametime >= mExpirationTime)
            {
                ReleaseCalledUnit();
                mOwner.World.RemoveUnit(mOwner);
            }
        }
    }

    protected void TryCallUnit()
    {
        mOwner.World.GetUnitsByCircleCast(mOwner.Position, 10f, mCallTargets);
        // Sorted nearest first, so the closest enemy that passes every check is the one called.
        foreach (var callTarget in mCallTargets.OrderBy(u => UnityEngine.Vector2.Distance(mOwner.Position, u.Position)))
        {
            var enemyAI = callTarget.AI as FUnitAIEnemy;
            if (enemyAI == null)
            {
                continue;
            }
            if (callTarget.ProtoUnit.ImmuneToStun)
            {
                continue;
            }
            if (enemyAI.PayingAttention == false)
            {
                continue;
            }
            if (!callTarget.CanSee(mOwner))
            {
                continue;
            }
            enemyAI.StopActions();
            // The enemy walks to the pop's tile, and the completion callback turns its attention
            // back on.
            enemyAI.DoMoveToPoint(mOwner.TilePosition, 0, false, true, true, string.Empty, -1f, null, null, new System.Action<FUnit>((u) => 
            {
                enemyAI.PayingAttention = true;
            }));
            // With attention off, other pops cannot call this enemy, because TryCallUnit skips
            // enemies that are not paying attention.
            enemyAI.PayingAttention = false;
            mCalledUnit = callTarget;
            break;
        }
    }

    protected void ReleaseCalledUnit()
    {
        if (mCalledUnit == null)
        {
            return;
        }
        var enemyAI = mCalledUnit.AI as FUnitAIEnemy;
        if (enemyAI != null)
        {
            if (enemyAI.PayingAttention == false)
            {
                enemyAI.PayingAttention = true;
            }
        }
        mCalledUnit = null;
    }

    public override void DoCollect(FUnit other)
    {
        if (other == null)
        {
            return;
        }

        // A different collector frees the lured enemy.
        if (mCalledUnit != null && other != mCalledUnit)
        {
            ReleaseCalledUnit();
        }

        if (other == FWorld.Player)
        {
            base.DoCollect(other);
            // Tying the pop to the player makes Update keep it until the player is no longer
            // AliveAndWell.
            mCalledUnit = FWorld.Player;
            return;
        }

        var enemyAI = other.AI as FUnitAIEnemy;
        if (enemyAI == null)
        {
            base.DoCollect(other);
            return;
        }

        other.ShowEmote("Love", false, -0.5f, 0.5f);

        // A stun-immune enemy only emotes. Others stop unless already walking here, then wait 10
        // seconds without attention before it is restored.
        if (!other.ProtoUnit.ImmuneToStun)
        {
            if (enemyAI.CurrentTargetTile != mOwner.TilePosition)
            {
                enemyAI.StopActions();
            }
            enemyAI.PayingAttention = false;
            enemyAI.AddAction(new FUnitActionWait(mOwner.World.GetNextActionID(), other, 10f));
            enemyAI.AddAction(new FUnitActionCallMethod(mOwner.World.GetNextActionID(), other, () =>
            {
                enemyAI.PayingAttention = true;
            }));
        }

        CompleteCollect();
    }

}
