/*
 * Enemy that cannot be hurt. An "Attacked" message makes it aggro and taunt, shows "Immune" text
 * to an attacking player, and pushes melee attackers back one tile. DoTaunt plays the taunt and
 * replaces the current actions with a wait, so the bruiser pauses.
 */
using System;
using UnityEngine;

public class FUnitAIEnemyBruiser : FUnitAIEnemy
{
    public FUnitAIEnemyBruiser(FUnit owner)
        : base(owner)
    {

    }

    public void DoTaunt()
    {
        // The taunt animation starts before StopActions clears the queue and the wait action with
        // a value of 3 is added.
        mOwner.PlayAnim("Taunt", true, default(int?), true);
        StopActions();

        FUnitActionWait waitAction = new FUnitActionWait(mOwner.World.GetNextActionID(), mOwner, 3);
        AddAction(waitAction);
    }

    #region FUnitAIEnemy Overrides
    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        bool retVal = false;

        switch (m.Message)
        {
            case "Attacked":
                // The message counts as handled even when the sender ID is negative or cannot be
                // found.
                retVal = true;
                if (m.SenderID < 0)
                {
                    //do nothing like warn the user - this is a misconfiguration for the map designer
                }
                else
                {
                    FUnit sender = Owner.World.GetUnitByID(m.SenderID);
                    if (sender == null)
                    {
                        break;
                    }
                    SetState(EnemyState.AGGROD);
                    DoTaunt();
                    if (sender.IsPlayer)
                    {
                        mOwner.World.SpawnFlyOffText(FLoc.GetString("Immune", false), mOwner.Position, new Vector2(0f, 50f));
                    }
                    // Attackers without a weapon are not knocked back.
                    if (sender.Weapon != null && sender.Weapon.Type == "Melee")
                    {
                        if (!sender.ProtoUnit.ImmuneToKnockback)
                        {
                            // The push uses the attacker's own Back direction, moving it away from
                            // where it faces by 1.
                            sender.Push(sender.Back(), 1);
                        }
                    }
                }
                break;
        }

        return retVal;
    }
    #endregion
}
