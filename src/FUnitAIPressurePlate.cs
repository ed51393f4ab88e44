/*
 * Runs a floor plate that reacts when obstructing units enter or leave its tile, building on the
 * trigger behavior it inherits. A plate without a sequence name sends a "fake" enter or exit
 * message on ordinary presses. It cycles the inherited trigger messages on a real press, which
 * happens when a pushable unit ends a knockback on it or a unit on it is stunned. Plates that
 * share a sequence name find each other in Init, sorted by index, and only fire once all are
 * pressed in index order. A wrong order sends every mate a failure message that resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FUnitAIPressurePlate : FUnitAITrigger
{
    /// <summary>
    /// PRESSED follows a fake press and REALPRESSED a real one; the Pressed property treats both as
    /// down.
    /// </summary>
    protected enum States
    {
        UNPRESSED,
        PRESSED,
        REALPRESSED
    }

    protected States mState;
    /// <summary>
    /// Defaults used when the start data gives no valid FakeTriggerEnterMessage or
    /// FakeTriggerExitMessage.
    /// </summary>
    protected string mFakeTriggerEnterMessage = "FakeOpen";
    protected string mFakeTriggerExitMessage = "Close";
    protected string mSequenceName = String.Empty;
    /// <summary>
    /// Stays -1 unless a valid SequenceName is given; the index then comes from start data and sets
    /// the plate's place in mSequenceMates.
    /// </summary>
    protected int mSequenceIndex = -1;
    protected List<FUnitAIPressurePlate> mSequenceMates = new List<FUnitAIPressurePlate>();
    /// <summary>
    /// Set on every sequence press from GetSequenceOnTrack and cleared by SequenceFailed;
    /// CheckSequence reads it across all mates.
    /// </summary>
    public bool PressedInOrder;

    public FUnitAIPressurePlate(FUnit owner) : base(owner)
    {
        string message = mOwner.StartData.GetObjectProperty<string>("FakeTriggerEnterMessage");
        if (FCoreUtil.Valid(message))
        {
            this.mFakeTriggerEnterMessage = message;
        }
        message = mOwner.StartData.GetObjectProperty<string>("FakeTriggerExitMessage");
        if (FCoreUtil.Valid(message))
        {
            this.mFakeTriggerExitMessage = message;
        }
        var sequenceName = mOwner.StartData.GetObjectProperty<string>("SequenceName");
        if (FCoreUtil.Valid(sequenceName))
        {
            this.mSequenceName = sequenceName;
            this.mSequenceIndex = mOwner.StartData.GetObjectProperty<int>("SequenceIndex");
        }
    }

    public bool Pressed
    {
        get { return (this.mState == States.PRESSED || this.mState == States.REALPRESSED); }
    }

    public string SequenceName
    {
        get { return this.mSequenceName; }
    }

    public int SequenceIndex
    {
        get { return this.mSequenceIndex; }
    }

    /// <summary>
    /// Collects the plate AI of every unit in the owner's room with the same sequence name and
    /// sorts them by SequenceIndex, so GetSequenceOnTrack can walk them in order. Plates with equal
    /// indexes keep room order because OrderBy is stable. This runs only when a sequence name is
    /// set.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        if (FCoreUtil.Valid(mSequenceName))
        {
            for (int i = 0; i < this.mOwner.Room.Units.Count; i++)
            {
                var pressurePlate = this.mOwner.Room.Units[i];
                if (pressurePlate.AI == null)
                {
                    continue;
                }
                var aiPlate = pressurePlate.AI as FUnitAIPressurePlate;
                if (aiPlate == null)
                {
                    continue;
                }
                if (aiPlate.SequenceName != this.mSequenceName)
                {
                    continue;
                }
                this.mSequenceMates.Add(aiPlate);
            }
            this.mSequenceMates = this.mSequenceMates.OrderBy(sm => sm.SequenceIndex).ToList();
        }
    }

    /// <summary>
    /// Sequence plates only handle presses here: the plate goes down silently, records whether the
    /// presses so far are in order, then checks the whole sequence, while a release passed to a
    /// sequence plate does nothing. Other plates choose between a real or fake press or release.
    /// </summary>
    public void DoPress(FUnit presser, bool pressed, bool fromKnockback = false)
    {
        if (FCoreUtil.Valid(this.mSequenceName))
        {
            if (pressed)
            {
                // No fake enter message is sent for sequence plates; the state must already be
                // PRESSED before GetSequenceOnTrack reads it.
                this.DoFakePress(false);
                this.PressedInOrder = GetSequenceOnTrack();
                CheckSequence();
                return;
            }
        }
        else
        {
            if (pressed)
            {
                // Only a pushable unit arriving through knockback makes a real press; any other
                // arrival is a fake press.
                if (presser.IsTag("Pushable") && fromKnockback)
                {
                    presser.AnimController.EndCurrentLoop();
                    DoRealPress();
                    return;
                }
                DoFakePress();
                return;
            }
            else
            {
                // A pushable unit leaving sends the next cycled trigger message, and DoUnPress
                // then also sends the fake exit message, so both go out.
                if (presser.IsTag("Pushable"))
                {
                    DoRealUnPress();
                }
                DoUnPress();
                return;
            }
        }
    }

    protected void DoFakePress(bool sendMessage = true)
    {
        mOwner.PlayAnim("Triggered");
        this.mState = States.PRESSED;
        if (sendMessage)
        {
            TriggerUnits(this.mFakeTriggerEnterMessage);
        }
    }

    protected void DoUnPress(bool sendMessage = true)
    {
        mOwner.SetIdle();
        FApp.SoundManager.PlaySoundSet("PressurePlateOff");
       this.mState = States.UNPRESSED;
        if (sendMessage)
        {
            TriggerUnits(this.mFakeTriggerExitMessage);
        }
    }

    /// <summary>
    /// Passing null makes TriggerUnits send the next message from the inherited cycle instead of an
    /// override.
    /// </summary>
    protected void DoRealPress()
    {
        mOwner.PlayAnim("Triggered");
        TriggerUnits(null);
        this.mState = States.REALPRESSED;
    }

    protected void DoRealUnPress()
    {
        mOwner.SetIdle();
        FApp.SoundManager.PlaySoundSet("PressurePlateOff");
        this.mState = States.UNPRESSED;
        TriggerUnits(null);
    }

    /// <summary>
    /// Walks the sorted mates and fails as soon as a pressed plate follows an unpressed one, so
    /// pressed plates must form a prefix of the order. Example with indexes 0,1,2: pressed,
    /// pressed, unpressed is on track; unpressed, pressed fails at the second; pressed, unpressed,
    /// pressed fails at the third. An empty list is on track.
    /// </summary>
    protected bool GetSequenceOnTrack()
    {
        bool lastState = false;
        for (int i = 0; i < this.mSequenceMates.Count; i++)
        {
            var sequenceMate = this.mSequenceMates[i];
            if (i == 0)
            {
                lastState = sequenceMate.Pressed;
            }
            else
            {
                if (lastState == false && sequenceMate.Pressed != lastState)
                {
                    return false;
                }
                lastState = sequenceMate.Pressed;
            }
        }
        return true;
    }

    protected bool GetSequenceComplete()
    {
        return this.mSequenceMates.All(sm => sm.Pressed);
    }

    /// <summary>
    /// Does nothing until every mate is pressed. Then, if every mate recorded an in-order press, it
    /// fires the next cycled trigger message once and makes all mates non-interactable, which stops
    /// their ProcessMessage. Otherwise it sends SequenceFailed to each mate's owner so they all
    /// release.
    /// </summary>
    protected bool CheckSequence()
    {
        if (GetSequenceComplete())
        {
            if (this.mSequenceMates.All(sm => sm.PressedInOrder))
            {
                TriggerUnits();
                for (int i = 0; i < this.mSequenceMates.Count; i++)
                {
                    var sequenceMate = this.mSequenceMates[i];
                    sequenceMate.mOwner.Interactable = false;
                }
                return true;
            }
            else
            {
                for (int i = 0; i < this.mSequenceMates.Count; i++)
                {
                    var sequenceMate = this.mSequenceMates[i];
                    this.mOwner.SendMessage(sequenceMate.mOwner, "SequenceFailed");
                }
                return false;
            }
        }
        return false;
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        // Non-interactable plates, such as a finished sequence, ignore every message, including
        // the inherited Attacked handling.
        if (this.mOwner.Interactable == false)
        {
            return false;
        }

        if (base.ProcessMessage(m))
        {
            return true;
        }

        // The cases below act on the sender, so a message needs a real sender unit.
        if (m.SenderID < 0)
        {
            return false;
        }
        var sender = this.mOwner.World.GetUnitByID(m.SenderID);
        if (sender == null)
        {
            return false;
        }

        switch (m.Message)
        {
            case "UnitAddedToTile":
                // Only obstructing units press the plate.
                if (!sender.Obstructs)
                {
                    return false;
                }
                // A plate that is already down is not pressed again by a second unit, but the
                // message still counts as handled.
                if (this.mState == States.UNPRESSED)
                {
                    DoPress(sender, true);
                }
                return true;

            case "UnitRemovedFromTile":
                if (!sender.Obstructs)
                {
                    return false;
                }
                // A completed, correct sequence stays down; break leads to returning false without
                // releasing the plate.
                if (FCoreUtil.Valid(mSequenceName) && CheckSequence())
                {
                    break;
                }
                // Otherwise a leaving unit releases a plate that is down; for sequence plates
                // DoPress ignores releases.
                if (this.mState != States.UNPRESSED)
                {
                    DoPress(sender, false);
                }
                return true;

            case "KnockbackEndedOnTile":
                // Makes a real press for a pushable unit even when the plate is already down, then
                // falls through to return false.
                if (sender.IsTag("Pushable"))
                {
                    DoPress(sender, true, true);
                }
                break;

            case "UnitOnTileStunned":
                {
                    // Stun handling applies only to plates outside a sequence.
                    if (FCoreUtil.Valid(mSequenceName))
                    {
                        break;
                    }
                    if (this.mState != States.REALPRESSED)
                    {
                        // A fake-pressed plate whose first trigger message equals its fake enter
                        // message is left as it is, and the message goes unhandled.
                        if (this.mState == States.PRESSED && this.mTriggerMessages.Length > 0 && this.mTriggerMessages[0] == this.mFakeTriggerEnterMessage)
                        {
                            break;
                        }
                        DoRealPress();
                    }
                    return true;
                }

            case "UnitOnTileUnStunned":
                {
                    if (FCoreUtil.Valid(mSequenceName))
                    {
                        break;
                    }
                    // Releases fully with the cycled message, whether the plate went down by a
                    // fake or a real press.
                    if (this.mState != States.UNPRESSED)
                    {
                        DoRealUnPress();
                    }
                    return true;
                }

            // Sent by CheckSequence on a wrong order: releases without a message and clears the
            // in-order flag so a later attempt starts over.
            case "SequenceFailed":
                DoUnPress(false);
                this.PressedInOrder = false;
                return true;
        }
        return false;
    }
}
