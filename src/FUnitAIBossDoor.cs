/*
 * Runs a boss door that reveals itself once enough distinct trigger units have each sent
 * "Trigger". Sender IDs are toggled in a list. The list is saved in the unit's info as a
 * comma-separated string and restored in the constructor. Update schedules the reveal one second
 * later, but only while the door's room is current. After the reveal, any further trigger opens
 * the door directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FUnitAIBossDoor : FUnitAIBase
{
    protected List<int> mTriggerUnits = new List<int>();
    protected int mUniqueTriggersNeeded;
    protected bool mReadyToOpen;
    protected bool mOpened;

    public FUnitAIBossDoor(FUnit owner)
        : base(owner)
    {
        mUniqueTriggersNeeded = mOwner.StartData.GetObjectProperty<int>("UniqueTriggersNeeded");

        // A saved string such as "3,7" restores the list [3, 7], and readiness is rechecked at
        // once.
        string triggerUnitsString = mOwner.GetSavedUnitInfo("TriggerUnits");
        if (triggerUnitsString.Valid())
        {
            mTriggerUnits = triggerUnitsString.Split(',').Select(int.Parse).ToList();
            SyncReadyToOpen();
        }
    }

    protected override void Init()
    {
        base.Init();

        // The door also occupies the tile one to the right of its own.
        mOwner.AddToTile(mOwner.TilePosition + new FPoint2(1, 0));
    }

    public override void Update(float deltaTime)
    {
        if (mOwner.World.CurrentRoom != mOwner.Room)
        {
            return;
        }
        // Readiness is checked before the first Init, so the reveal is scheduled no earlier than
        // the Update after initialization.
        if (mInitialized && mReadyToOpen)
        {
            FGameUtil.DelayExecute(1f, () =>
            {
                mOwner.World.TryTriggerReveal(mOwner, "Trigger");
            });

            mOpened = true;
            // Clearing the flag keeps the reveal from being scheduled again on later frames.
            mReadyToOpen = false;
        }

        if (!mInitialized)
        {
            mInitialized = true;
            Init();
        }
    }

    protected void Triggered(int unitID)
    {
        if (mOpened)
        {
            mOwner.OpenDoor(true);
            return;
        }

        // A second trigger from the same sender removes it; with two needed, A then B makes the
        // door ready, while A then A leaves the list empty.
        if (mTriggerUnits.Contains(unitID))
        {
            mTriggerUnits.Remove(unitID);
        }
        else
        {
            mTriggerUnits.Add(unitID);
        }

        mOwner.SetSavedUnitInfo("TriggerUnits", string.Join(",", mTriggerUnits.Select(i => i.ToString()).ToArray()));

        SyncReadyToOpen();
    }

    protected void SyncReadyToOpen()
    {
        // The flag is only ever set here, so later removals do not cancel readiness; with a needed
        // count of 0, any sync makes it ready.
        if (mTriggerUnits.Count >= mUniqueTriggersNeeded)
        {
            mReadyToOpen = true;
        }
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
            case "Trigger":
                handled = true;
                Triggered(m.SenderID);
                break;
        }

        return handled;
    }
}
