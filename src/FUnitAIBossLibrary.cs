/*
 * Runs a boss fight whose health bar counts the room's remaining enemies rather than one unit's
 * HP. Init collects units tagged EnemyCharacter, and a second later DoStartEncounter zooms to each
 * one tagged Boss before setting the bar. Update drops dead or null entries each frame and lowers
 * the bar. When the list empties, StartLeave ends the encounter, and FinishLeave removes this
 * unit, drops loot and returns input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using FEngineCore;

using UnityEngine;


public class FUnitAIBossLibrary : FUnitAIBase
{
    protected Int32 mTotalHealth = 0;
    protected Int32 mCurrHealth = 0;
    /// <summary>
    /// Filled only in Init; Update removes entries as they fall.
    /// </summary>
    protected List<FUnit> mEnemyUnits = new List<FUnit>();


    public FUnitAIBossLibrary( FUnit owner ) : base( owner )
    {
    }


    protected override void Init()
    {
        if ( mOwner.Room.State != FRoom.RoomStates.Current )
        {
            return;
        }

        base.Init();

        // The list is built once, so units added to the room later are not tracked.
        for ( Int32 i = 0; i < mOwner.Room.Units.Count; i++ )
        {
            FUnit enemyUnit = mOwner.Room.Units[i];
            if ( enemyUnit.IsTag( "EnemyCharacter" ) )
            {
                mEnemyUnits.Add( enemyUnit );
            }
        }

        FGameUtil.DelayExecute( 1.0f, this.Enter );

        mOwner.World.InputEnabled = false;
    }


    protected void Enter()
    {
        mOwner.World.InputEnabled = false;

        this.StartEncounter();
    }


    protected void StartEncounter()
    {
        FGameUtil.StartCoroutine( this.DoStartEncounter() );
    }


    protected IEnumerator DoStartEncounter()
    {
        // Each boss-tagged enemy gets a 1.5 s zoom before the fight begins.
        foreach ( FUnit bossUnit in mEnemyUnits.Where( u => u.IsTag( "Boss" ) ) )
        {
            mOwner.World.ZoomInToPosition( bossUnit.Position );
            yield return new WaitForSeconds( 1.5f );
        }
        mOwner.World.ZoomOut();
        mOwner.World.BeginBossEncounter( mOwner );

        // Total health is the number of tracked enemies at this moment.
        mTotalHealth = mEnemyUnits.Count;
        mCurrHealth = mTotalHealth;

        FApp.HUD.PageLegendWorld.SetBossHealth( mTotalHealth, mTotalHealth );

        yield return new WaitForSeconds( 1f );

        mOwner.World.InputEnabled = true;
    }


    /// <summary>
    /// The encounter ends at 1 s and FinishLeave runs at 3 s; input returns 3 s after that.
    /// </summary>
    protected void StartLeave()
    {
        FGameUtil.DelayExecute( 1.0f, () =>
        {
            mOwner.World.EndBossEncounter( true );
        } );
        FGameUtil.DelayExecute( 3.0f, this.FinishLeave );
    }


    protected void FinishLeave()
    {
        mOwner.World.ZoomInToPosition( mOwner.Position );
        mOwner.World.RemoveUnit( mOwner );
        mOwner.Dying = true;
        mOwner.DoLoot();
        
        FGameUtil.DelayExecute( 3.0f, () =>
        {
            mOwner.World.ZoomOut();
            mOwner.World.InputEnabled = true;
        } );
    }


    public override void Update( float deltaTime )
    {
        base.Update( deltaTime );

        Int32 currHealth = mCurrHealth;
        // Walks backwards so RemoveAt does not shift entries still to be visited.
        for ( Int32 i = mEnemyUnits.Count - 1; i >= 0; i-- )
        {
            FUnit enemyUnit = mEnemyUnits[i];

            if ( enemyUnit != null && enemyUnit.AliveAndWell )
            {
                continue;
            }

            // Each enemy lost lowers the bar by 1, matching the total, which counts enemies.
            // So the bar reaches zero when the last enemy falls.
            mCurrHealth--;
            mEnemyUnits.RemoveAt( i );
        }
        
        // The list can only reach zero on a frame that removed something, so StartLeave runs once.
        if ( currHealth != mCurrHealth )
        {
            FApp.HUD.PageLegendWorld.SetBossHealth( mCurrHealth, mTotalHealth );
            FApp.HUD.PageLegendWorld.FlashBossHealth();

            if ( mEnemyUnits.Count == 0 )
            {
                this.StartLeave();
            }
        }
    }


    public override bool ProcessMessage( FUnitMessage m )
    {
        if ( base.ProcessMessage( m ) )
        {
            return true;
        }

        // Messages without a valid sender are left unhandled; the switch matches no message text,
        // so the remaining messages also return false.
        if ( m.SenderID < 0 )
        {
            return false;
        }

        FUnit sender = mOwner.World.GetUnitByID( m.SenderID );
        if ( sender == null )
        {
            return false;
        }

        Boolean handledMessage = true;

        switch ( m.Message )
        {
            default:
                handledMessage = false;
                break;
        }

        return handledMessage;
    }
}
