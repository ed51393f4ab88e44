/*
 * Handles the bike ramp for the player's jump. An "Interact" message that passes the owner's
 * requirement checks calls StartJump. StartJump switches the player to the "MikeOnABike" prototype
 * if needed and turns off input. It then moves the player to the point behind this ramp. The
 * move's completion callback calls DoJump, which tweens the player along an arc to the point
 * behind the unit named by "LeadsTo". The tween's completion calls FinishJump, which restores the
 * player's state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FUnitAIBikeRamp : FUnitAIBase
{
    /// <summary>
    /// Name of the landing unit, read once from start data; if it is invalid or names no unit,
    /// StartJump does nothing.
    /// </summary>
    protected string mLeadsTo = string.Empty;

    public FUnitAIBikeRamp(FUnit owner) : base(owner)
    {
        mLeadsTo = mOwner.StartData.GetObjectProperty<string>("LeadsTo");
    }

    protected void StartJump()
    {
        // Both early exits happen before input or the player's prototype is touched, so nothing
        // needs to be undone.
        if (!FCoreUtil.Valid(mLeadsTo))
        {
            return;
        }

        FUnit target = mOwner.World.GetUnitByName(mLeadsTo);
        if (target == null)
        {
            return;
        }

        // The prototype is swapped only when the player is not already "MikeOnABike", and the HUD
        // special weapon button is resynced after any such attempt.
        if (FWorld.Player.ProtoUnit.Name != "MikeOnABike")
        {
            FProtoUnit bike = FApp.ProtoUnitManager.GetProtoUnit("MikeOnABike", true);
            if (bike != null)
            {
                FWorld.Player.ChangeProto(bike, false);
            }

            FApp.HUD.PageLegendWorld.SyncSpecialWeaponButton();
        }

        // Both points add each unit's BackFP2 to its tile, so the run-up and the landing use the
        // same relative side of the ramp and of the target.
        FPoint2 playerPoint = mOwner.TilePosition + mOwner.BackFP2();
        FPoint2 targetPoint = target.TilePosition + target.BackFP2();

        // Input stays disabled through the run-up move and the whole tween; FinishJump is the only
        // place here that turns it back on.
        FWorld.Player.EnableInput(false);
        FWorld.Player.AI.DoMoveToPoint(playerPoint, 0, false, true, true, "Bike", -1f, null, (unit) =>
        {
            DoJump(targetPoint);
        });
    }

    protected void DoJump(FPoint2 targetPoint)
    {
        // The player stops obstructing for the flight so the arc can pass over occupied tiles;
        // FinishJump restores it.
        FWorld.Player.SetObstructs(false);

        List<Vector3> points = new List<Vector3>();
        Vector3 startWorldPoint = FWorld.Player.Position;
        // The target is a Vector2, so the landing point has z = 0; e.g. start (4,2,0) and target
        // (10,2) give a control point of (7,2,0) + (0,2,0) = (7,4,0).
        Vector2 targetWorldPoint = targetPoint.ToVector2();
        points.Add(startWorldPoint);
        points.Add(Vector3.Lerp(startWorldPoint, targetWorldPoint, 0.5f) + (Vector3.up * 2f));
        points.Add(targetWorldPoint);
        GoSpline s = new GoSpline(points);
        FWorld.Player.PlayAnim("BikeJump", true);
        // Only the position tween's completion calls FinishJump; the rotation tween below runs for
        // the same 0.5 s and turns a relative 360° about z, so the player does one full spin and
        // ends at its starting angle.
        Go.to(FWorld.Player.GO.transform, 0.5f, new GoTweenConfig().positionPath(s).setUpdateType(GoUpdateType.LateUpdate).onComplete((tween) =>
        {
            FinishJump();
        })); // do position

        // do rotation
        Go.to(FWorld.Player.GO.transform, 0.5f, new GoTweenConfig().localEulerAngles(new Vector3(0f, 0f, 360f), true).setUpdateType(GoUpdateType.LateUpdate));
    }

    protected void FinishJump()
    {
        // The tile position is synced to where the tween left the transform before obstruction and
        // input come back.
        FWorld.Player.SyncTilePosition();
        FWorld.Player.SetObstructs(true);
        FWorld.Player.EnableInput(true);
        FWorld.Player.SetIdle();
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        bool handled = false;

        switch (m.Message)
        {
            case "Interact":
                // The jump starts if the owner's requirements already pass or if the player can
                // switch to the required character; otherwise the message returns unhandled.
                if (mOwner.ProtoUnit.CheckInteractRequirements() || FWorld.Player.TrySwitchToRequiredCharacter(mOwner.ProtoUnit))
                {
                    StartJump();
                    handled = true;
                }
                break;
        }

        return handled;
    }
}
