/*
 * Enemy that never aggroes on sight; it patrols with creep idle actions and hits the player on
 * contact from the front. CollidedWithUnit picks a knockback direction sideways across the creep's
 * facing, preferring the passable side nearer the player. Any other collision sets
 * mReverseNextPath, which is passed to the next idle action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FUnitAIEnemyCreep : FUnitAIEnemy
{
    protected bool mReverseNextPath = false;

    public FUnitAIEnemyCreep(FUnit owner)
        : base(owner)
    {
        mShouldAggro = false;
    }

    #region FUnitAIEnemy Override
    public override void Update(float deltaTime)
    {
        if (SpawnPoint == FPoint2.invalid)
        {
            SpawnPoint = Owner.TilePosition;
        }

        base.Update(deltaTime);
    }

    protected override void AddIdleAction(float deltaTime)
    {
        AddAction(new FUnitActionEnemyIdleCreep(mOwner.World.GetNextActionID(), Owner, mReverseNextPath));
    }

    public override bool CollidedWithUnit(FUnit other)
    {
        if (InputEnabled && other != null && other.IsPlayer)
        {
            FUnit player = other;

            Vector2 forward = mOwner.GetDirFromFacing();
            // The player must be ahead of the creep, with a dot product against the facing
            // direction above 0.4.
            if (Vector3.Dot(forward, player.Position - mOwner.Position) > 0.4f)
            {
                FPoint2 facingStep = new FPoint2((int)forward.x, (int)forward.y);
                FPoint2 attackTilePosition = mOwner.TilePosition + facingStep;
                FTile attackTile = mOwner.World.GetTile(attackTilePosition);
                
                List<FPoint2> dirs = new List<FPoint2>();
                // These are the two tiles beside the attack tile, perpendicular to the facing;
                // facing (1,0) gives offsets (0,-1) and (0,1).
                dirs.Add(attackTilePosition + new FPoint2(facingStep.y, -facingStep.x));
                dirs.Add(attackTilePosition + new FPoint2(-facingStep.y, facingStep.x));

                // Example: a creep at (3,3) facing (1,0) has attack tile (4,3) and sides (4,2) and
                // (4,4). A player nearer (4,4) is knocked in direction (0,1).
                dirs = dirs.OrderBy(p => Vector2.Distance(new Vector2(p.x, p.y), player.Position)).ToList();

                FTile flyToTile = null;
                for (int i = 0; i < dirs.Count; i++)
                {
                    FPoint2 r = dirs[i];
                    flyToTile = mOwner.World.GetTile(r);
                    // A missing side tile is skipped.
                    if (flyToTile != null && flyToTile.GetPassable(player, new List<int>()))
                    {
                        break;
                    }
                    flyToTile = null;
                }
                if (flyToTile == null)
                {
                    //no where else to go - use the attack tile as the direction
                    flyToTile = attackTile;
                }

                // When both sides are blocked, the fallback makes this vector zero.
                Vector2 dir = flyToTile.Position.ToVector2() - attackTile.Position.ToVector2();
                player.OnAttacked(mOwner, dir);
            }
            
            // A player collision returns false, while every other collision returns true after
            // flagging the path reversal.
            return false;
        }

        mReverseNextPath = true;
        return true;
    }
    #endregion
}
