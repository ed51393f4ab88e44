/*
 * Runs a boss egg that falls into place and then either waits to explode or hatches into another
 * unit. Init drops the "Vis" child from 8 units above to its rest position over cFallTime, while
 * the "Shadow" child grows from nothing. On landing, DropComplete acts on EggType. An explosive
 * egg registers an interaction. The spawn types replace the egg with a "Slug" or "Tentacle". The
 * Reset override explodes the egg instead of resetting it, and the base reset stays reachable
 * through DoReset. GetAnimName picks the idle variant from EggType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FUnitAIBossEgg : FUnitAIBase
{
    protected const float cFallTime = 1f;
    protected const int cMaxSlugs = 5;
    protected const int cMaxTentacles = 10;

    public enum EggTypes
    {
        EXPLOSIVE,
        SPAWN_TENTACLE,
        SPAWN_SLUG
    }

    public EggTypes EggType;

    public FUnitAIBossEgg(FUnit owner) : base(owner)
    {
        mResetTime = 1f;
    }

    protected override void Init()
    {
        base.Init();

        // The egg does not block tiles while falling; DropComplete turns obstruction back on once
        // it lands.
        mOwner.SetObstructs(false);

        Transform vis = mOwner.GO.transform.Find("Vis");
        if (vis != null)
        {
            // Existing tweens on the child are killed first so that a leftover tween cannot also
            // drive its position.
            Go.killAllAbstractTweensWithTarget(vis);
            // The visual starts 8 units above and tweens back to local zero at a constant speed,
            // reaching it after exactly cFallTime.
            vis.localPosition += Vector3.up * 8f;
            Go.to(vis, cFallTime, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.Linear).onComplete((tween) =>
            {
                DropComplete();
            }).setUpdateType(GoUpdateType.LateUpdate));
        }

        Transform shadow = mOwner.GO.transform.Find("Shadow");
        if (shadow != null)
        {
            Go.killAllAbstractTweensWithTarget(shadow);
            // The shadow scales from 0 to 1 over the same second, using CircOut so most of the
            // growth happens early.
            shadow.localScale = Vector3.zero;
            Go.to(shadow, cFallTime, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.CircOut).setUpdateType(GoUpdateType.LateUpdate));
        }
    }

    protected void PickEggType(int bossStage)
    {
        EggType = EggTypes.EXPLOSIVE;
        mOwner.SetIdle();
    }

    protected override void Reset()
    {
        Explode();
    }

    protected void DropComplete()
    {
        FApp.SoundManager.PlaySoundSet("BossTentacles_EggFall");

        // Obstruction and the tile position are restored only after the visual has landed.
        mOwner.SetObstructs(true);
        mOwner.SyncTilePosition();

        switch (EggType)
        {
            case EggTypes.EXPLOSIVE:
                // Only the explosive type stays in the world for interaction; the spawn types hand
                // their tile to a new unit.
                RegisterInteraction(false);
                break;
            case EggTypes.SPAWN_SLUG:
                SpawnUnit("Slug");
                break;
            case EggTypes.SPAWN_TENTACLE:
                SpawnUnit("Tentacle");
                break;
        }
    }

    protected void SpawnUnit(string unitName)
    {
        // The egg stops obstructing first so the new unit can be spawned on the egg's own tile.
        mOwner.SetObstructs(false);
        FProtoUnit pU = FApp.ProtoUnitManager.GetProtoUnit(unitName, true);
        if (pU == null)
        {
            return;
        }

        int unitID = -1;
        if (mOwner.World.SpawnUnitAtPosition(unitName, mOwner.TilePosition, out unitID, false) == FRoom.SpawnUnitResult.Success)
        {
            mOwner.World.SpawnEffect("PoofEffect", mOwner.Position, 200);
            FUnit unit = mOwner.World.GetUnitByID(unitID);
            if (unit != null)
            {
                // A fresh Guid is appended to the name, so each spawned "Slug" or "Tentacle" gets
                // a distinct name for name-based lookups.
                unit.Rename(unitName + Guid.NewGuid());
                if (unit.AI is FUnitAIEnemy)
                {
                    ((FUnitAIEnemy)unit.AI).SetState(FUnitAIEnemy.EnemyState.AGGROD);
                }
            }
        }
        // The egg is removed with no delay once the spawn has been attempted.
        mOwner.World.RemoveUnit(mOwner, 0f);
    }

    protected void Explode()
    {
        List<FUnit> toMessage = new List<FUnit>();
        // The circle cast fills toMessage with units within 1.5 of the egg, and the loop reads
        // only the returned count c.
        int c = mOwner.World.GetUnitsByCircleCast(mOwner.Position, 1.5f, toMessage);
        List<string> destructiblesIntoStunAnim = new List<string>();
        for (int i = 0; i < c; i++)
        {
            FUnit a = toMessage[i];
            if (a == mOwner) continue;

            // Destructible units are put through a stun sequence (start, then idle, then end
            // queued) instead of being attacked, and each name is recorded once.
            if (a.IsTag("Destructible"))
            {
                if (!destructiblesIntoStunAnim.Contains(a.Name))
                {
                    destructiblesIntoStunAnim.Add(a.Name);
                }
                a.PlayAnim("Stunned_Start", false);
                a.QueueAnim("Stunned_Idle", false);
                a.QueueAnim("Stunned_End", false);
            }
            else
            {
                a.OnAttacked(mOwner, a.Position - mOwner.Position);
            }
        }

        for (int i = 0; i < destructiblesIntoStunAnim.Count; i++)
        {
            string rName = destructiblesIntoStunAnim[i];
            FUnit[] units = mOwner.World.GetUnitsByName(rName);
            // Every unit sharing a stunned name is checked; e.g. with three pieces named alike,
            // "DeadFoLife" goes to all three only if none is playing "Idle".
            if (units.All(t => !t.IsPlayingAnim("Idle")))
            {
                // everyone's into the idle, let's break them out!
                foreach(FUnit breakMeOut in units)
                {
                    mOwner.SendMessage(breakMeOut, "DeadFoLife", string.Empty);
                }
            }
        }

        mOwner.PlayAnim("Explosion", false);
        mOwner.DoLoot();
        // Loot drops at once, but removal waits for the explosion animation's length so the
        // explosion is seen.
        mOwner.World.RemoveUnit(mOwner, mOwner.GetCurrentAnimLength());
    }

    protected void DoReset()
    {
        base.Reset();
        mOwner.PlayAnim("Spawn", false);
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        // Messages with a negative sender ID are ignored once the base class has declined them.
        if (m.SenderID < 0)
        {
            return false;
        }

        bool handled = false;
        switch (m.Message)
        {

            case "Attacked":
                break;
            case "PickEggType":
                int bossStage = -1;
                // The egg type is picked only when Data parses as an integer; other data is
                // ignored.
                if (int.TryParse(m.Data, out bossStage))
                {
                    PickEggType(bossStage);
                }
                break;
        }

        return handled;
    }

    public override string GetAnimName(string anim)
    {
        int offset = 1;
        switch(EggType)
        {
            case EggTypes.EXPLOSIVE:
                offset = 3;
                break;
            case EggTypes.SPAWN_SLUG:
                offset = 1;
                break;
            case EggTypes.SPAWN_TENTACLE:
                offset = 1;
                break;
        }

        switch(anim)
        {
            case "Idle":
                // The offset is appended after a "0", so "Idle" becomes "Idle03" for explosive
                // eggs and "Idle01" for both spawn types; other names pass through unchanged.
                anim += "0" + offset;
                break;
        }

        return anim;
    }
}
