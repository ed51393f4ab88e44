/*
 * Turns an emitter unit into a mirror that redirects an incoming laser segment. ProcessMessage
 * watches units joining and leaving the mirror's tile to adopt a laser segment as mReflectedUnit,
 * and treats numeric messages as turn commands. DoTurn rotates the facing and saves the cumulative
 * turn count. TryEmit always clears the current output and then re-emits only if the incoming beam
 * arrives along the mirror's forward or right axis. Update drops the reflection once the incoming
 * segment is gone and shuts the emitter off.
 */
using UnityEngine;

public class FUnitAIEmitReflector : FUnitAIBase
{
    protected FUnitEmitter mEmitterOwner = null;
    protected int mTotalTurns = 0;
    protected FUnit mReflectedUnit;
    public FUnitAIEmitReflector(FUnit owner)
        : base(owner)
    {
        // The owner is expected to be an FUnitEmitter. It starts switched off, and ProcessMessage
        // returns false when the cast fails.
        mEmitterOwner = owner as FUnitEmitter;
        if (mEmitterOwner != null)
        {
            mEmitterOwner.TurnOff();
        }

        // Replays the saved total from zero, so the facing is restored and mTotalTurns ends equal
        // to the saved value.
        if (mOwner.HasSavedUnitInfo("MirrorTurns"))
        {
            DoTurn(mOwner.GetSavedUnitInfo<int>("MirrorTurns"));
        }
    }

    protected override void Init()
    {
        base.Init();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        if (mReflectedUnit != null)
        {
            // A destroyed GameObject or a unit that is no longer alive counts as the incoming beam
            // being gone.
            if (mReflectedUnit.GO == null || !mReflectedUnit.AliveAndWell)
            {
                mReflectedUnit = null;
            }
        }

        // if we don't have a reflected laser, but we're emitting, clear our emission
        if (mReflectedUnit == null && mEmitterOwner.On)
        {
            mEmitterOwner.RemoveEmitUnits();
            mEmitterOwner.TurnOff();
        }
    }

    protected void DoTurn(int turnValue)
    {
        // Facing values run from 1 to 4 and wrap. Facing 4 with turnValue 2 steps to 5, wraps to
        // 1, then goes to 2; facing 1 with -1 wraps to 4.
        mTotalTurns += turnValue;
        int newTurn = (int)mOwner.Facing;
        for (int i = 0; i < Mathf.Abs(turnValue); i++)
        {
            if (turnValue > 0)
            {
                newTurn++;
            }
            else
            {
                newTurn--;
            }
            if (newTurn < 1)
            {
                newTurn = 4;
            }
            if (newTurn > 4)
            {
                newTurn = 1;
            }
        }
        mOwner.SetFacing((FAnimEntry.AnimFacing)newTurn);
        // The running total is saved, not the new facing, which is why the constructor replays it
        // as a single turn.
        mOwner.SetSavedUnitInfo("MirrorTurns", mTotalTurns);
        TryEmit();
    }

    protected void TryEmit()
    {
        // if we're emitting, clear our emission
        if (mEmitterOwner.On)
        {
            mEmitterOwner.RemoveEmitUnits();
            mEmitterOwner.TurnOff();
        }

        // if we have no reflected unit, bail
        if (mReflectedUnit == null || !mReflectedUnit.AliveAndWell)
        {
            return;
        }

        // find out if we're emitting the right direction
        Vector2 incomingDir = mReflectedUnit.Forward();
        // The outgoing direction is the reverse of the segment's travel, and it must equal the
        // mirror's Forward or Right for a reflection.
        Vector2 outgoingDir = -incomingDir;
        // check forward first
        if (outgoingDir == mOwner.Forward())
        {
            // A beam arriving along the forward axis leaves along the right, and the reverse also
            // holds. Any other angle leaves the mirror dark.
            mEmitterOwner.FacingOverride = FUnit.GetFacingFromDir(mOwner.Right());
        }
        // check right next
        else if (outgoingDir == mOwner.Right())
        {
            mEmitterOwner.FacingOverride = FUnit.GetFacingFromDir(mOwner.Forward());
        }
        // if neither, bail
        else
        {
            return;
        }

        // do the emit and turn it on
        mEmitterOwner.DoEmit(new FPoint2());
        mEmitterOwner.TurnOn();
    }

    #region FUnitAIBase Overrides

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }
        if (mEmitterOwner == null)
        {
            return false;
        }

        bool retVal = true;

        FUnit sender = Owner.World.GetUnitByID(m.SenderID);
        // A message with no resolvable sender, or one sent by the mirror itself, is attributed to
        // another unit on its tile. If there are several, the last one in the tile list wins.
        if (sender == null || m.SenderID == mOwner.ID)
        {
            // find the other unit on our tile
            FTile tile = mOwner.World.GetTile(mOwner.TilePosition);
            for (int i = 0; i < tile.Units.Count; ++i)
            {
                FUnit unit = tile.Units[i];
                if (unit.ID == mOwner.ID)
                {
                    continue;
                }
                sender = unit;
            }
        }

        // if there is no other unit, there is no point in processing these messages
        if (sender == null)
        {
            return false;
        }

        switch (m.Message)
        {
            case "UnitAddedToTile":
                // if we already have a unit, do nothing
                if (mReflectedUnit != null)
                {
                    break;
                }

                // if we don't already have one, and we're not already emitting, see if the thing added is emitting
                if (sender.IsTag("Emitted") && mEmitterOwner.On == false)
                {
                    FUnitAILaserSegment lAI = sender.AI as FUnitAILaserSegment;
                    if (lAI == null)
                    {
                        break;
                    }
                    // Skips the mirror's own emitted segment so it never reflects its own output.
                    if (sender == mEmitterOwner.EmittedUnit)
                    {
                        break;
                    }
                    mReflectedUnit = sender;
                    // The outgoing beam uses the same prototype as the incoming segment.
                    mEmitterOwner.EmitUnit = sender.ProtoUnit.Name;
                    TryEmit();
                }
                break;
            case "UnitRemovedFromTile":
                if (sender == mReflectedUnit)
                {
                    mReflectedUnit = null;
                }
                break;
            default:
                int numTurns = -1;
                // Any integer message is a turn count; for example, "-1" steps the facing down by
                // one. Other text returns false.
                if (int.TryParse(m.Message, out numTurns))
                {
                    DoTurn(numTurns);
                }
                else
                {
                    retVal = false;
                }
                break;
        }

        return retVal;
    }
    #endregion
}
