/*
 * Runs a boss guard that works under a brain unit registered through "RegisterBrain". ChargePlayer
 * starts a two-second wind-up aimed at the player's position at that moment. DoCharge then rushes
 * there. On success or failure, ChargeComplete queues an attack and, after one more second,
 * StartDefend tells the brain "ChargeComplete". A shield absorbs hits until its health runs out.
 * CheckHP runs after each attack, compares HP to the last seen value, and reports hits or defeat
 * to the brain. GetAnimName suffixes animations by shield and final-form state.
 */
using System;
using UnityEngine;

public class FUnitAIBossGuard : FUnitAIBase
{
    public enum GuardState
    {
        NONE,
        CHARGE,
        DEFEND
    }

    public bool FinalForm;
    public bool Invincible;
    public GuardState State { get; set; }
    public int Index { get; protected set; }
    /// <summary>
    /// Hits reduce this only while the current character is "Nancy"; at 0 the shield is gone and
    /// the animation offset rises by one.
    /// </summary>
    protected int mShieldHealth = 2;
    protected FUnit mBrain;
    /// <summary>
    /// Baseline HP for CheckHP; any difference from it counts as a landed hit.
    /// </summary>
    protected int mLastHP;
    /// <summary>
    /// Countdowns in seconds that drive the charge cycle in Update.
    /// </summary>
    protected float mTimeTilDefend;
    protected float mTimeTilCharge;
    protected bool mCheckForPlayer = true;
    protected UnityEngine.Vector2 mChargePos;
    /// <summary>
    /// True when the guard has no queued actions.
    /// </summary>
    public bool IsReady { get { return mActions.Count == 0; } }

    public FUnitAIBossGuard(FUnit owner) : base(owner)
    {
        Index = mOwner.StartData.GetObjectProperty<int>("GuardIndex");

        // for real boss fight, only one shield needed
        mShieldHealth = 1;

        mLastHP = mOwner.ProtoUnit.Health;
        State = GuardState.NONE;
        // The baseline ends up as the unit's current HP.
        mLastHP = mOwner.HP;
    }

    protected override void Init()
    {
        base.Init();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        // HP of 1 or less counts as defeated here, the same threshold CheckHP uses, so facing and
        // timers stop.
        if (mOwner.HP <= 1)
        {
            return;
        }

        switch (State)
        {
            case GuardState.DEFEND:
                mOwner.FacePosition(FWorld.Player.Position);
                break;
            case GuardState.CHARGE:
                // The defend countdown is checked first; it only becomes positive in
                // ChargeComplete, after the 2 s charge countdown has run out, so the cycle is 2 s
                // wind-up, then charge, then 1 s, then defend.
                if (mTimeTilDefend > 0f)
                {
                    mTimeTilDefend -= deltaTime;
                    if (mTimeTilDefend <= 0f)
                    {
                        StartDefend();
                    }
                }
                else if (mTimeTilCharge > 0f)
                {
                    mTimeTilCharge -= deltaTime;
                    if (mTimeTilCharge <= 0f)
                    {
                        DoCharge();
                    }
                }
                break;
        }
    }

    public override bool CollidedWithUnit(FUnit other)
    {
        if (other.IsPlayer)
        {
            // Any collision with the player is reported to the brain, and the method returns false
            // in every case.
            mOwner.SendMessage(mBrain, "HitPlayer");
        }

        return false;
    }

    public void ChargePlayer()
    {
        // Actions are stopped before the alive check, so queued actions are cleared even for a
        // guard that cannot charge.
        StopActions();

        if (mOwner == null || !mOwner.AliveAndWell)
        {
            return;
        }

        State = GuardState.CHARGE;
        mOwner.FacePosition(FWorld.Player.Position);
        mOwner.PlayAnim("ChargeWindUp", true);
        mTimeTilCharge = 2f;
        mOwner.ShowEmote("Anger", false, -0.5f, 0.5f);
        // The target is captured at wind-up, so the charge goes to where the player stood 2 s
        // earlier.
        mChargePos = FWorld.Player.Position;
    }

    protected void DoCharge()
    {
        StopActions();

        FUnitActionMove aMove = new FUnitActionMove(mOwner.World.GetNextActionID(), mOwner);
        // target point to attack 
        aMove.SetTargetPosition(mChargePos.ToFPoint2(), 0f, false);
        aMove.IsAttackRush = true;
        // Both the success and the failure callbacks call ChargeComplete, so the defend countdown
        // starts however the move ends.
        aMove.MoveSuccessAction += (unit) =>
        {
            ChargeComplete();
        };
        aMove.MoveFailAction += (unit) =>
        {
            ChargeComplete();
        };
        AddAction(aMove);
    }

    protected void ChargeComplete()
    {
        FGameUtil.ExecuteNextFrame(() =>
        {
            // The follow-up attack is added on the next frame rather than from inside the move's
            // callback.
            AddAction(new FUnitActionAttack(mOwner.World.GetNextActionID(), mOwner, FWorld.Player, false, "Attack"));
        });

        mTimeTilDefend = 1f;
    }

    public void StartDefend()
    {
        State = GuardState.DEFEND;
        mOwner.SendMessage(mBrain, "ChargeComplete");
    }

    public void GoToFinalForm()
    {
        mOwner.SetObstructs(true);
        FinalForm = true;
        BounceAwayUnit("BossGuardHelmet");
        mOwner.PlayAnim("Transition", true);
        mOwner.ShowEmote("Anger", false, -0.5f, 0.5f);
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        if (m.SenderID < 0)
        {
            return false;
        }
        FUnit unit = mOwner.World.GetUnitByID(m.SenderID);
        if (unit == null)
        {
            return false;
        }

        bool handled = true;
        switch (m.Message)
        {
            case "Attacked":
                // While the shield holds, the message counts as handled; e.g. with shield health
                // 1, a hit as "Nancy" drops it to 0, plays "Hit" and bounces the shield prop away.
                // Once the shield is down, attacks fall through as unhandled.
                if (mShieldHealth > 0)
                {
                    if (FApp.PlayerStats.CurrentCharacter == "Nancy")
                    {
                        mShieldHealth--;
                    }

                    if (mShieldHealth <= 0)
                    {
                        mOwner.World.SpawnEffect("PoofEffect", mOwner.Position, 200);
                        mOwner.PlayAnim("Hit", false);
                        BounceAwayUnit("BossGuardShield");
                    }
                }
                else
                {
                    handled = false;
                }
                // The HP check is deferred to the end of the frame so that any damage applied
                // elsewhere in the frame is seen.
                FGameUtil.ExecuteAtEndOfFrame(CheckHP);
                break;
            case "RegisterBrain":
                mBrain = unit;
                break;
            default:
                handled = false;
                break;
        }

        return handled;
    }

    protected void CheckHP()
    {
        // Unchanged HP means the hit did no damage, so "Blocked" floats up with offset (0, 50) and
        // nothing is reported.
        if (mLastHP == mOwner.HP)
        {
            mOwner.World.SpawnFlyOffText(FLoc.GetString("Blocked", false), mOwner.Position, new Vector2(0f, 50f));
            return;
        }

        mLastHP = mOwner.HP;

        mOwner.SendMessage(mBrain, "GuardAttacked");

        mOwner.PlayAnim("Hit", false);
        if(mOwner.HP <= 1)
        {
            mOwner.SendMessage(mBrain, "ImDed");
            StopActions();
            // An invincible guard still reports "ImDed" and stops its actions but does not die.
            if (!Invincible)
            {
                mOwner.Die();
            }
        }

    }

    protected void BounceAwayUnit(string unitName)
    {
        int spawnedID = -1;
        FRoom.SpawnUnitResult result = mOwner.World.SpawnUnitAtPosition(unitName, mOwner.TilePosition, out spawnedID, false);
        // The prop spawns on the guard's tile and is lifted half a unit. Two 1 s tweens then run
        // at once: a random relative x shift of ±2 with QuadOut, and a relative y drop of 0.5 with
        // BounceOut. When the y tween ends, the prop is synced, poofed and killed.
        if (result == FRoom.SpawnUnitResult.Success && spawnedID > -1)
        {
            FUnit unit = mOwner.World.GetUnitByID(spawnedID);
            if (unit != null)
            {
                unit.GO.transform.position = mOwner.Position + Vector3.up / 2f;
                Go.to(unit.GO.transform, 1f, new GoTweenConfig().vector3XProp("localPosition", FRandom.Generic.RandBool() ? -2 : 2, true).setEaseType(GoEaseType.QuadOut));
                Go.to(unit.GO.transform, 1f, new GoTweenConfig().vector3YProp("position", -0.5f, true).setEaseType(GoEaseType.BounceOut).onComplete((tween) =>
                {
                    PoofAwayUnit(unit);
                }));
            }
        }
    }

    protected void PoofAwayUnit(FUnit unit)
    {
        unit.SyncTilePosition();
        mOwner.World.SpawnEffect("PoofEffect", unit.Position, 200);
        unit.Die();
    }

    public override string GetAnimName(string anim)
    {
        // The offset is 1 normally, 2 without the shield, 3 in final form with the shield and 4
        // with both; e.g. "Walk" becomes "Walk04", and names outside the list are unchanged.
        int offset = 1;
        if(mShieldHealth <= 0)
        {
            offset += 1;
        }

        if(FinalForm)
        {
            offset += 2;
        }

        switch(anim)
        {
            case "Transition":
            case "Attack":
            case "Idle":
            case "Charge":
            case "ChargeWindUp":
            case "Walk":
            case "Hit":
                anim += "0" + offset;
                break;
        }

        return anim;
    }
}
