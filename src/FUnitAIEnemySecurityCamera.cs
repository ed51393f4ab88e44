/*
 * Stationary camera that projects a light beam ahead and resets the player when the beam touches
 * them. Init restores the saved watching flag, applies it through SetWatching and creates the
 * beam. Update ray-casts along the beam each frame while watching. ReportPlayer freezes the player
 * and schedules a reset, after which the camera stops updating. A "Trigger" message toggles
 * watching, or reveals the camera first when it sits in another room.
 */
using System;
using UnityEngine;

public class FUnitAIEnemySecurityCamera : FUnitAIBase
{
    protected bool mReportedPlayer = false;
    protected FLightBeam mBeam;
    protected const float cSpotlightDist = 2.0f;
    protected Vector2 mRaycastPos = Vector2.zero;
    protected bool mWatchingForPlayer = true;
    protected const float mBaseWaitTime = 3f;

    public FUnitAIEnemySecurityCamera(FUnit owner)
        : base(owner)
    {

    }

    protected override void Init()
    {
        base.Init();
        // The beam starts one unit below the owner plus one unit along its facing.
        mRaycastPos = (Vector2)mOwner.Position + Vector2.down + mOwner.Forward();
        if (mOwner.HasSavedUnitInfo("Watching"))
        {
            mWatchingForPlayer = mOwner.GetSavedUnitInfo<bool>("Watching");
        }
        // On the first Init the beam does not exist yet, so SetWatching only sets the flag, idle
        // animation and saved value.
        SetWatching(mWatchingForPlayer);

        // A repeated Init keeps the existing beam.
        if (mBeam != null)
        {
            return;
        }
        mBeam = new FLightBeam(mOwner, false, "Start", "Middle", "End", cSpotlightDist);
    }

    public override void Update(float deltaTime)
    {
        // Once the player is reported, the camera stops updating entirely, beam included.
        if (mReportedPlayer)
        {
            return;
        }

        base.Update(deltaTime);

        //check if the beam hits the player
        if (mWatchingForPlayer)
        {
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(mRaycastPos, mOwner.Forward(), cSpotlightDist))
            {
                // Trigger colliders never block the beam or get reported.
                if (hit.collider.isTrigger)
                    continue;

                FTile hitTile = mOwner.World.GetTileFromGO(hit.collider.gameObject);
                // An impassable terrain tile blocks the beam, so hits past it are ignored.
                if (hitTile != null && hitTile.TerrainPassable == false)
                {
                    break;
                }

                FUnit hitUnit = mOwner.World.GetUnitFromGO(hit.collider.gameObject);
                if (hitUnit == null || hitUnit.IsPlayer == false)
                {
                    continue;
                }

                ReportPlayer();
                break;
            }

            if (mBeam != null)
            {
                mBeam.Update(deltaTime, mRaycastPos, null);
            }
        }
    }

    #region Lasers
    public override void ReleaseStuff()
    {
        if (mBeam != null)
        {
            mBeam.ReleaseStuff();
        }
    }
    #endregion

    protected void ReportPlayer()
    {
        FApp.SoundManager.PlaySoundSet("Sentry_Alarm");
        FWorld.Player.EnableInput(false);
        FWorld.Player.AI.StopActions();
        FWorld.Player.PlayAnim("Hit", true, default(int?), false);
        FWorld.Player.ShowEmote("Anger", true);
        mReportedPlayer = true;
        mOwner.ShowEmote("Surprise");

        // The reset is delayed by the cSpotlightDist value of 2.
        FGameUtil.DelayExecute(cSpotlightDist, ResetPlayer);
    }

    protected void ResetPlayer()
    {
        mOwner.World.ResetPlayerNoSwitchRooms();
    }

    protected void SetWatching(bool watching)
    {
        if (watching)
        {
            mWatchingForPlayer = true;
            if (mBeam != null)
            {
                mBeam.Update(0f, mRaycastPos, null);
                mBeam.SetVisible(true);
            }
            mOwner.SetIdle("Idle", true, true);
        }
        else
        {
            mWatchingForPlayer = false;
            if (mBeam != null)
            {
                mBeam.SetVisible(false);
            }
            mOwner.SetIdle("Idle_Off", true, true);
        }
        // Saved so that a later Init restores the same watching state.
        mOwner.SetSavedUnitInfo("Watching", watching);
    }

    #region FUnitAIBase Overrides

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        bool retVal = false;

        switch (m.Message)
        {
            case "Trigger":
                // If the camera is not in the current room and the data lacks "NoReveal", the
                // trigger requests a reveal instead of toggling.
                if (mOwner.World.CurrentRoom != mOwner.Room && !m.Data.Contains("NoReveal"))
                {
                    mOwner.World.TryTriggerReveal(mOwner, m.Message);
                }
                else
                {
                    SetWatching(!mWatchingForPlayer);
                }
                retVal = true;
                break;
        }

        return retVal;
    }
    #endregion
}
