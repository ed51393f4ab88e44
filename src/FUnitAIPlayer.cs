using UnityEngine;

/// <summary>
/// The player's AI (ProtoUnit AI="Player"): turns taps on the world into the player's actions. A
/// tap on a unit the player can work with (door, pushable, openable, attackable, interactable)
/// works on it; a tap on the ground walks there or, with a weapon that can target the ground,
/// attacks it; a hold only walks.
/// </summary>
public class FUnitAIPlayer : FUnitAIBase
{
    /// <summary>
    /// The tags of the units a tap works on, in the order GetAvailableWorkAction checks them.
    /// </summary>
    protected static readonly string[] cWorkTags = { "Door", "Pushable", "Openable", "Attackable", "Interactable" };

    public FUnitAIPlayer(FUnit owner) : base(owner)
    {
    }

    /// <summary>
    /// The screen point goes through the world camera to the tile under it. considerUnits is false
    /// for a hold, which only walks. Without force, a tap that repeats what the player is already
    /// doing is Ignored, so holding on one spot does not restart the walk.
    /// </summary>
    public override InputResult HandleWorldTap(Vector3 screenPos, bool considerUnits, bool force = false)
    {
        if (!InputEnabled || mOwner.World == null || mOwner.World.Camera == null)
        {
            return InputResult.NotHandled;
        }

        Vector3 worldPos = mOwner.World.Camera.ScreenToWorldPoint(screenPos);
        FPoint2 tilePos = new Vector2(worldPos.x, worldPos.y).ToFPoint2();
        FTile tile = mOwner.World.GetTile(tilePos);
        if (tile == null)
        {
            return InputResult.NotHandled;
        }

        if (considerUnits)
        {
            FUnit target = GetWorkTarget(tile);
            if (target != null)
            {
                return HandleUnitTap(target, force);
            }
            return HandleTileTap(tilePos, force);
        }

        if (!force && GetHasMoveAction() && CurrentTargetTile == tilePos)
        {
            return InputResult.Ignored;
        }
        StopActions();
        return DoMoveToPoint(tilePos, 0) ? InputResult.Handled : InputResult.NotHandled;
    }

    public override InputResult HandleTileTap(FPoint2 tile, bool force = false)
    {
        if (!force && GetHasMoveAction() && CurrentTargetTile == tile)
        {
            return InputResult.Ignored;
        }
        StopActions();
        return DoWork(tile) ? InputResult.Handled : InputResult.NotHandled;
    }

    public override InputResult HandleUnitTap(FUnit target, bool force = false)
    {
        if (!force && CurrentTargetID == target.ID)
        {
            return InputResult.Ignored;
        }
        StopActions();
        return DoWork(target) ? InputResult.Handled : InputResult.NotHandled;
    }

    /// <summary>
    /// The topmost living, interactable unit on the tile, other than the player, that carries a work
    /// tag; null when there is none, so the tap goes to the ground (e.g. an opened bear trap).
    /// </summary>
    protected FUnit GetWorkTarget(FTile tile)
    {
        for (int i = tile.Units.Count - 1; i >= 0; i--)
        {
            FUnit unit = tile.Units[i];
            if (unit == mOwner || !unit.AliveAndWell || !unit.Interactable)
            {
                continue;
            }
            for (int j = 0; j < cWorkTags.Length; j++)
            {
                if (unit.IsTag(cWorkTags[j]))
                {
                    return unit;
                }
            }
        }
        return null;
    }
}
