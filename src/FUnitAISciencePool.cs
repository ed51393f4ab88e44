/*
 * Hits the player when the player steps onto the pool's tile while the pool is visible, passing 1
 * damage, or 0 when the player's HP is 1 or less.
 */
using UnityEngine;

public class FUnitAISciencePool : FUnitAIBase
{
    public FUnitAISciencePool(FUnit owner) : base(owner)
    {
    }

    protected void DoHitUnit(FUnit unit)
    {
        Vector2 normal = GetNormalInDirToPoint(unit.Position);
        var damage = unit.HP > 1 ? 1 : 0;
        unit.OnAttacked(this.mOwner, damage, normal, 1, true);
    }

    protected Vector2 GetNormalInDirToPoint(Vector2 pos)
    {
        Vector2 up = mOwner.Left();
        Vector2 right = mOwner.Right();
        Vector2 toPoint = pos - (Vector2)mOwner.Position;
        // Picks whichever of Left or Right points more toward the unit; a unit straight to the
        // right, for example, gives the Right vector.
        return (Vector2.Dot(up, toPoint) > Vector2.Dot(right, toPoint) ? up : right);
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }
        FUnit sender = Owner.World.GetUnitByID(m.SenderID);
        if (sender == null)
        {
            return false;
        }
        // A message from the pool itself stands for whatever is on its tile. The last obstructing
        // other unit found there becomes the sender, and if there is none the message is dropped.
        if (m.SenderID == mOwner.ID)
        {
            FTile tile = mOwner.World.GetTile(mOwner.TilePosition);
            for (int i = 0; i < tile.Units.Count; i++)
            {
                FUnit unit = tile.Units[i];
                if (unit.ID == mOwner.ID)
                {
                    continue;
                }
                if (!unit.Obstructs)
                {
                    continue;
                }
                sender = unit;
            }
            if (sender == mOwner)
            {
                return false;
            }
        }
        if (!sender.IsPlayer)
        {
            return false;
        }
        if (!sender.Obstructs)
        {
            return false;
        }
        switch (m.Message)
        {
            case "UnitAddedToTile":
                if (!mOwner.Visible)
                {
                    return false;
                }
                DoHitUnit(sender);
                return true;
            default:
                return false;
        }
    }
}
