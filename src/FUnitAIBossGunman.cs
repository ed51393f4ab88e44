/*
 * Drives a staged boss fight with a scripted entrance, an idle loop that fires sweeping shots when
 * the player is in front, and four HP-triggered stage changes. Init schedules Enter, whose
 * coroutine sets mEncounterStarted once the intro ends; until then AddIdleAction and hit checks do
 * nothing. ProcessMessage sends hits to CheckHP and runs Fire, SpawnGrenade, Push or a
 * fire-counter reset for their messages. Stages 1 to 3 pass through DestroyBlocker, ThrowGrenade,
 * SpawnGrenade, PrimeGrenade and FinishDestroyBlocker, which share mChosenBlocker, and
 * ResumeCombat then restarts the loop. Stage 4 plays the death, and StartLeave removes the boss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using FEngineCore;

using UnityEngine;

public class FUnitAIBossGunman : FUnitAIEnemy
{
    /// <summary>
    /// WINDUP blocks AddIdleAction until ResumeCombat sets SEARCHING; IDLE is only the default
    /// value of mState, since nothing here assigns it.
    /// </summary>
    protected enum GunmanState
    {
        IDLE,
        SEARCHING,
        FIRING,
        WINDUP
    };

    /// <summary>
    /// Fire turns each shot by this step from cStartFireAngle, so counters 0, 1 and 2 aim 40, 0 and
    /// -40 degrees off the facing.
    /// </summary>
    protected const float cFireAngleInterval = 40f;
    protected const float cStartFireAngle = 40f;

    /// <summary>
    /// 0 before the first threshold, 1 to 3 for the blocker stages and 4 once dead; GetAnimName
    /// also uses it to pick the animation suffix.
    /// </summary>
    protected int mBossStage;
    /// <summary>
    /// False during the intro and during each stage change; it gates both AddIdleAction and hit
    /// checks.
    /// </summary>
    protected bool mEncounterStarted;
    /// <summary>
    /// HP as last seen by CheckHP, so an Attacked message that leaves HP unchanged counts as a
    /// deflect.
    /// </summary>
    protected int mLastHP;
    /// <summary>
    /// Set by DestroyBlocker and cleared by FinishDestroyBlocker; SpawnGrenade and
    /// FinishDestroyBlocker do nothing while it is null.
    /// </summary>
    protected FUnit mChosenBlocker;
    protected float mThrowGrenadeTime;
    protected GunmanState mState;
    /// <summary>
    /// Shots fired since the last ResetFireCounter message; each Fire turns the next shot one
    /// interval further.
    /// </summary>
    protected int mFireCounter;


    public FUnitAIBossGunman( FUnit owner ) : base( owner )
    {
        mShouldAggro = false;
        // Seeds the comparison CheckHP makes on the first hit.
        mLastHP = mOwner.HP;
    }


    protected override void Init()
    {
        // Only the current room starts the intro.
        if ( mOwner.Room.State != FRoom.RoomStates.Current )
        {
            return;
        }

        base.Init();

        // Input stays off through the intro; Enter runs one second later, and DoStartEncounter
        // turns input back on.
        FGameUtil.DelayExecute( 1f, this.Enter );

        mOwner.World.InputEnabled = false;
        mOwner.SetFacing( FAnimEntry.AnimFacing.SW, false );
        mOwner.PlayAnim( "Spawn_Idle", true );
    }


    protected void Enter()
    {
        mOwner.World.InputEnabled = false;
		mOwner.World.ZoomInToPosition( mOwner.Position );

		this.StartEncounter();
    }


    protected void StartLeave()
    {
        mOwner.SetSortingOrder( 100 );
        this.FinishLeave();
    }


    protected void FinishLeave()
    {
        mOwner.World.ZoomOut();
        mOwner.World.SpawnEffect( "DeathPoofEffect", mOwner.Position, 200 );
        mOwner.DoLoot();
        mOwner.World.RemoveUnit( mOwner );
        mOwner.World.InputEnabled = true;
    }


    protected void StartEncounter()
    {
        FGameUtil.StartCoroutine( this.DoStartEncounter() );
    }


    /// <summary>
    /// Sequences the entrance: sound, 0.2 s, the Spawn animation, 2 s, zoom out and boss HUD, then
    /// 1 s before input returns and AddIdleAction starts working.
    /// </summary>
    protected IEnumerator DoStartEncounter()
    {
        FApp.SoundManager.PlaySoundSet( "Elevator" );

        yield return new WaitForSeconds( 0.2f );

        mOwner.PlayAnim( "Spawn", false );

        yield return new WaitForSeconds( 2f );

        mOwner.World.ZoomOut();
		mOwner.World.BeginBossEncounter( mOwner );

        yield return new WaitForSeconds( 1f );

        mOwner.World.InputEnabled = true;

		mEncounterStarted = true;
    }


    public override void Update( float deltaTime )
    {
        base.Update( deltaTime );

        if ( !mEncounterStarted )
        {
            return;
        }
    }


	/// <summary>
	/// Queues one wait per call, chosen by where the player stands. A dot above 0.6 means the
	/// player is within about 53 degrees of the facing, so the boss fires and holds for 6 minus the
	/// stage, which is 6 s at stage 0 and 3 s at stage 3. Otherwise, right after firing, it pauses
	/// 1 s without turning; from searching, it turns to the player and waits 2 s.
	/// </summary>
	protected override void AddIdleAction( float deltaTime )
	{
		if ( !mEncounterStarted )
		{
			return;
		}

        // During a stage change the blocker sequence owns the action queue.
        if ( mState == GunmanState.WINDUP )
        {
            return;
        }

        float waitTime = 2f;

        float dot = Vector2.Dot( ( FWorld.Player.Position - mOwner.Position ).normalized, mOwner.Forward() );

        if ( dot > 0.6f )
        {
            mOwner.PlayAnim( "Attack", true );

            waitTime = 6f - mBossStage;

            mState = GunmanState.FIRING;
        }
        else
        {
            mOwner.PlayAnim( "Idle", true );

            if ( mState == GunmanState.FIRING )
            {
                waitTime = 1f;
            }
            else
            {
                mOwner.FacePosition( FWorld.Player.Position );
            }

            mState = GunmanState.SEARCHING;
        }

        AddAction( new FUnitActionWait(
            mOwner.World.GetNextActionID(),
            mOwner,
            waitTime ) );
	}


    /// <summary>
    /// Only the Attacked case before the intro ends sets handledMessage, so that case returns true,
    /// and every other message returns false after running.
    /// </summary>
    public override bool ProcessMessage( FUnitMessage m )
    {
        if ( base.ProcessMessage( m ) )
        {
            return true;
        }

        bool handledMessage = false;

        switch ( m.Message )
        {
            case "Attacked":
                if ( !mEncounterStarted )
                {
                    handledMessage = true;
                    break;
                }
                // Deferred to the end of the frame, so CheckHP reads HP after the rest of that
                // frame's processing.
                FGameUtil.ExecuteAtEndOfFrame( this.CheckHP );
                break;

            case "Fire":
                this.Fire();
                break;

            case "SpawnGrenade":
                this.SpawnGrenade();
                break;

            case "Push":
                // Pushes the player 3 along the player's Back() direction, then zooms out after a
                // second.
                FWorld.Player.Push( FWorld.Player.Back(), 3, true, false, true );
                FGameUtil.DelayExecute( 1f, mOwner.World.ZoomOut );
                break;

            case "ResetFireCounter":
                mFireCounter = 0;
                break;
        }

        return handledMessage;
    }


    /// <summary>
    /// Aims 10 units along the facing rotated by the sweep angle and rounds to whole tiles.
    /// Example: facing (1, 0), counter 1 gives angle 0 and an offset of (10, 0); counter 0 rotates
    /// 40 degrees about z, giving an offset of about (7.66, 6.43) before rounding. Attack gets only
    /// the tile, with no target unit.
    /// </summary>
    protected void Fire()
    {
        float angle = cStartFireAngle - ( mFireCounter * cFireAngleInterval );

        Vector2 endPos = mOwner.Position + ( Quaternion.Euler( 0f, 0f, angle ) * mOwner.Forward() * 10f );
        FPoint2 attackTile = new FPoint2( Mathf.RoundToInt( endPos.x ), Mathf.RoundToInt( endPos.y ) );

        mOwner.Attack( null, attackTile );

        mFireCounter++;
    }


    /// <summary>
    /// Picks the obstructing HazmatGunnerBlocker closest to the player, turns to it, and queues a 1
    /// s wait, input back on, then ThrowGrenade. If blockers exist but none obstruct, it returns
    /// before queueing anything; if none exist by that name, the earlier mChosenBlocker is used
    /// only when it is not null.
    /// </summary>
    protected void DestroyBlocker()
    {
        FUnit[] blockers = mOwner.World.GetUnitsByName( "HazmatGunnerBlocker" );
        if ( blockers.Length > 0 )
        {
            List<FUnit> possibleBlockers =
                blockers
                    .Where( b => b.Obstructs )
                    .ToList();

            if ( !possibleBlockers.Any() )
            {
                return;
            }

            // Ties in distance keep list order, since OrderBy is stable.
            mChosenBlocker = possibleBlockers
                .OrderBy( b => b.TilePosition.DistanceTo( FWorld.Player.TilePosition ) )
                .First();
        }

        if ( mChosenBlocker == null )
        {
            return;
        }

        mOwner.FacePosition( mChosenBlocker.Position );

        mOwner.PlayAnim( "WindUp", true );

        AddAction( new FUnitActionWait(
            mOwner.World.GetNextActionID(),
            mOwner,
            1f ) );

        AddAction( new FUnitActionCallMethod(
            mOwner.World.GetNextActionID(),
            mOwner,
            () =>
            {
                mOwner.World.InputEnabled = true;
            } ) );

        AddAction( new FUnitActionCallMethod(
            mOwner.World.GetNextActionID(),
            mOwner,
            this.ThrowGrenade ) );
    }


    /// <summary>
    /// Closes the blocker sequence: after the throw animation and a 1 s wait, ResumeCombat reopens
    /// the idle loop.
    /// </summary>
    protected void ThrowGrenade()
    {
        mOwner.PlayAnim( "Throw", false );

        AddAction( new FUnitActionWait(
            mOwner.World.GetNextActionID(),
            mOwner,
            1f ) );

        AddAction( new FUnitActionCallMethod(
            mOwner.World.GetNextActionID(),
            mOwner,
            this.ResumeCombat ) );
    }


    /// <summary>
    /// Spawns the grenade on the boss's tile and tweens it over 0.5 s along a spline through the
    /// boss, a point 3 units above the midpoint and the blocker, which gives an arc. PrimeGrenade
    /// runs when the tween completes.
    /// </summary>
    protected void SpawnGrenade()
    {
        if ( mChosenBlocker == null )
        {
            return;
        }

        Int32 newUnitID = -1;
        FRoom.SpawnUnitResult result = mOwner.World.SpawnUnitAtPosition(
            "BossSewerGrenade",
            mOwner.TilePosition,
            out newUnitID,
            false );
        // The unit is looked up only when the spawn reports success and returns a non-negative ID.
        if ( result == FRoom.SpawnUnitResult.Success && newUnitID > -1 )
        {
            FUnit unit = mOwner.World.GetUnitByID( newUnitID );
            if ( unit != null )
            {
                unit.SetSortingOrder( 110 );

                List<Vector3> points = new List<Vector3>
                {
                    mOwner.Position,
                    Vector3.Lerp( mOwner.Position, mChosenBlocker.Position, 0.5f ) + ( Vector3.up * 3f ),
                    mChosenBlocker.Position
                };

                GoSpline spline = new GoSpline( points, false );

                Go.to( unit.GO.transform, 0.5f, new GoTweenConfig()
                    .positionPath( spline, false )
                    .onComplete( ( tween ) => this.PrimeGrenade( unit ) )
                    .setUpdateType( GoUpdateType.FixedUpdate ) );
            }
        }
    }


    /// <summary>
    /// Setting SEARCHING leaves WINDUP, and setting mEncounterStarted re-enables AddIdleAction and
    /// hit checks.
    /// </summary>
    protected void ResumeCombat()
    {
        mEncounterStarted = true;
        mOwner.FacePosition( FWorld.Player.Position );

        mState = GunmanState.SEARCHING;
    }


    protected void PrimeGrenade( FUnit grenade )
    {
        grenade.ShowCountdown( true, 1f );
        grenade.PlayAnim( "Landed", true );

        // Detonation comes 0.1 s after the 1 s countdown shown on the grenade.
        FGameUtil.DelayExecute( 1.1f, () => this.FinishDestroyBlocker( grenade ) );
    }


    /// <summary>
    /// The player is hit if standing on any of the 9 tiles centred on the blocker, including the
    /// blocker's own tile. Explosion effects appear on the 8 surrounding tiles only.
    /// </summary>
    protected void FinishDestroyBlocker( FUnit grenade )
    {
        if ( mChosenBlocker == null )
        {
            return;
        }

        FUnit indicator = mOwner.World.GetUnitByName( "GrenadeIndicator" );
        if ( indicator != null )
        {
            mOwner.World.RemoveUnit( indicator );
        }

        mOwner.World.RemoveUnit( grenade );

        mChosenBlocker.SetIdle( "Idle_Destroyed", true, true );
        mChosenBlocker.PlayAnim( "Hit", false );
        // Once it stops obstructing, later DestroyBlocker calls skip this blocker.
        mChosenBlocker.SetObstructs( false );

        for ( Int32 y = -1; y < 2; y++ )
        {
            for ( Int32 x = -1; x < 2; x++ )
            {
                FPoint2 tilePosition = mChosenBlocker.TilePosition + new FPoint2( x, y );

                if ( FWorld.Player.TilePosition == tilePosition )
                {
                    FWorld.Player.OnAttacked( mOwner, 1, Vector2.zero, 0, false );
                }

                if ( x == 0 && y == 0 )
                {
                    continue;
                }

                mOwner.World.SpawnEffect( "SmallExplosion", tilePosition.ToVector2(), 200 );
            }
        }
        
        // Once cleared, a later SpawnGrenade has no target until DestroyBlocker picks again.
        mChosenBlocker = null;
    }


	/// <summary>
	/// Shows HP minus 1 out of max health minus 1, so HP 1 reads as an empty bar. It then walks the
	/// thresholds 16, 11, 6 and 1 against the stage, advancing at most one stage from stage 0 or 1.
	/// From stage 2 there is no return, so a single check at HP 1 or below moves the stage from 2
	/// to 3 and then from 3 to 4.
	/// </summary>
	protected void CheckHP()
	{
		if ( mLastHP != mOwner.HP )
		{
            FApp.HUD.PageLegendWorld.SetBossHealth( mOwner.HP - 1, mOwner.ProtoUnit.Health - 1 );
            FApp.HUD.PageLegendWorld.FlashBossHealth();
			mLastHP = mOwner.HP;

			mOwner.PlayAnim( "Hit", false );
		}
		else
		{
			mOwner.World.SpawnFlyOffText( FLoc.GetString( "Deflect", false ), mOwner.Position, new Vector2( 0f, 50f ) );
		}

        if ( mOwner.HP > 16 )
        {
            return;
        }

        if ( mBossStage == 0 )
        {
            this.NextBossStage();
            return;
        }

        if ( mOwner.HP > 11 )
        {
            return;
        }

        if ( mBossStage == 1 )
        {
            this.NextBossStage();
            return;
        }

        if ( mOwner.HP > 6 )
        {
            return;
        }

        if ( mBossStage == 2 )
        {
            this.NextBossStage();
        }

        if ( mOwner.HP > 1 )
        {
            return;
        }

        if ( mBossStage == 3 )
        {
            this.NextBossStage();
        }
	}


    /// <summary>
    /// Freezes the fight by turning input off, stopping actions and gating the idle loop, then
    /// bumps the stage. Stages 1 to 3 set WINDUP and start DestroyBlocker after
    /// GetCurrentAnimLength seconds; stage 4 ends the encounter and leaves after 3 s.
    /// </summary>
    protected void NextBossStage()
    {
        mOwner.World.InputEnabled = false;
        mEncounterStarted = false;

        this.StopActions();

        mOwner.PlayAnim( "Idle", true );

        mOwner.World.ZoomInToPosition( mOwner.Position );

        mBossStage++;

        mOwner.FacePosition( FWorld.Player.Position );

        switch ( mBossStage )
        {
            case 1:
            case 2:
            case 3:
                mOwner.PlayAnim( "Push", false );
                FGameUtil.DelayExecute( mOwner.GetCurrentAnimLength(), this.DestroyBlocker );
                mState = GunmanState.WINDUP;
                break;

            case 4:
                mOwner.RemoveAnimationLayers();
                mOwner.World.EndBossEncounter( true );
                mOwner.PlayAnim( "Death", true );
                FGameUtil.DelayExecute( 3f, this.StartLeave );
                break;
        }
    }


    /// <summary>
    /// Appends a two-digit stage suffix to the listed names, with stage 0 sharing stage 1's set.
    /// Example: Idle at stage 0 becomes Idle01, and Attack at stage 3 becomes Attack03. Other
    /// names, such as Spawn, Push and Death, pass through unchanged.
    /// </summary>
    public override string GetAnimName( string anim )
    {
        Int32 stage_AnimNameOffset = mBossStage == 0 ? mBossStage + 1 : mBossStage;

        switch ( anim )
        {
            case "Attack":
            case "Idle":
            case "Enrage":
            case "WindUp":
            case "Walk":
            case "Throw":
            case "Hit":
                anim += "0" + (Int32)stage_AnimNameOffset;
                break;
        }

        return anim;
    }
}
