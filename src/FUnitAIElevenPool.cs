/*
 * Makes a unit act as a 2x2 pool that the player jumps into to travel to another map. Init spreads
 * the owner over the extra tiles. An "Interact" message that passes the character checks in
 * ProcessMessage leads to DoOpen, which reads the owner's LeadsTo property and starts the DoJump
 * coroutine. DoJump locks the player, arcs them into the pool, plays the landing animation, hides
 * them and only then asks the world for the transition, so the map change comes after the
 * animations have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FUnitAIElevenPool : FUnitAIBase
{
    public FUnitAIElevenPool(FUnit owner)
        : base(owner)
    {

    }

    protected override void Init()
    {
        base.Init();

        // Adds the tiles right, below-right and below the owner's tile, so together with its own
        // tile position the unit spans a 2x2 block.
        mOwner.AddToTile(mOwner.TilePosition + new FPoint2(1, 0));
        mOwner.AddToTile(mOwner.TilePosition + new FPoint2(1, -1));
        mOwner.AddToTile(mOwner.TilePosition + new FPoint2(0, -1));
    }

    public void DoOpen(FUnit triggeredBy, bool force=false )
    {
        string leadsTo = mOwner.StartData.GetObjectProperty<string>("LeadsTo");
        // A missing or invalid LeadsTo makes the interaction do nothing.
        if (FCoreUtil.Valid(leadsTo))
        {
            // LeadsTo is read as "Map.EntryPoint". For example, "Cave.East" gives map "Cave" and
            // entry point "East", and any parts after the second are ignored.
            string[] leadsToSplit = leadsTo.Split('.');
            if (leadsToSplit.Length < 2)
            {
                FLog.UnityWarning("Eleven Pool has LeadsTo property of: " + leadsTo + " which is not in the correct format. Please contact your service provider.", null);
            }
            else
            {
                string leadsToMap = leadsToSplit[0];
                string leadsToEntryPoint = leadsToSplit[1];
                FPlayerStartParams startParams = new FPlayerStartParams()
                {
                    EntryPoint = leadsToEntryPoint,
                    PlaySound = "Will_Pipe_Out"
                };
				// Runs as a coroutine so the jump can wait on timers across frames.
				FGameUtil.StartCoroutine(DoJump(leadsToMap, startParams));
            }
        }
    }

    protected IEnumerator DoJump(string mapName, FPlayerStartParams startParams)
    {
        FWorld.Player.AI.StopActions();
        FWorld.Player.EnableInput(false);
        FWorld.Player.PlayAnim("Jump_Intro", false, default(int?), true);
        FWorld.Player.QueueAnim("Jump_Loop");

        // Three-node spline: the player's start, the midpoint lifted 2 units, and an end half a
        // tile right of and below the owner, giving an arc into the pool.
        List<Vector3> nodeList = new List<Vector3>();
        Vector3 startVec = FWorld.Player.Position;
        Vector3 endVec = mOwner.Position + new Vector3(0.5f, -0.5f);
        nodeList.Add(startVec);
        nodeList.Add(Vector3.Lerp(startVec, endVec, 0.5f) + (Vector3.up * 2));
        nodeList.Add(endVec);
        GoSpline path = new GoSpline(nodeList);

        // The tween lasts 0.5, matching the wait below, so the landing animations start as the
        // player arrives.
        Go.to(FWorld.Player.GO.transform, 0.5f, new GoTweenConfig().positionPath(path).setUpdateType(GoUpdateType.FixedUpdate));

        yield return new WaitForSeconds(0.5f);

        FWorld.Player.SetIdle("Jump_End_Loop");
        FWorld.Player.PlayAnim("Jump_End", false, default(int?), true);

        yield return new WaitForSeconds(FWorld.Player.GetCurrentAnimLength());

        // The player stays hidden with input disabled up to the transition request.
        FWorld.Player.SetVisible(false);

        mOwner.World.TryWorldTransition(mapName, null, startParams);
    }

    #region FUnitAIBase Overrides

    public override bool ProcessMessage(FUnitMessage m)
    {
        // Messages the base class handles take priority and never reach the switch.
        if (base.ProcessMessage(m))
        {
            return true;
        }

        bool retVal = false;

        switch (m.Message)
        {
            case "Interact":
                // When requirements fail, it tries switching to the required character if the
                // player owns it as a collectible or it is "Hopper", then rechecks. In any other
                // case the switch breaks with retVal still false.
                if (Owner.ProtoUnit.CheckInteractRequirements() == false)
                {
                    string playerStartingCharacter = FApp.PlayerStats.CurrentCharacter;
                    string requiredCharacter = Owner.ProtoUnit.GetInteractRequirementsRequiredCharacter();
                    bool switched = false;

                    if (!string.IsNullOrEmpty(requiredCharacter) && requiredCharacter != FApp.PlayerStats.CurrentCharacter)
                    {
                        if (FApp.PlayerStats.HasCollectible(requiredCharacter) || requiredCharacter == "Hopper")
                        {
                            Owner.World.SetPlayerCharacter(requiredCharacter, false);
                            if (Owner.ProtoUnit.CheckInteractRequirements() == false)
                            {
                                // if we switch, operate and don't satisfy requirements, switch back to prior character
                                mOwner.World.SetPlayerCharacter(playerStartingCharacter, false);
                                break;
                            }
                            switched = true;
                        }
                    }
                    
                    // This is reached without a switch when there is no required character or it
                    // already matches the current one, and the interaction is refused.
                    if (!switched)
                    {
                        break;
                    }
                }
                // retVal is true once requirements pass, even if the sender then turns out invalid
                // and nothing opens.
                retVal = true;

                if (m.SenderID < 0)
                {
                    //do nothing like warn the user - this is a misconfiguration for the map designer
                }
                else
                {
                    FUnit sender = Owner.World.GetUnitByID(m.SenderID);
                    // Only a player unit that can still be found opens the pool.
                    if (sender == null || !sender.IsPlayer)
                    {
                        break;
                    }
                    DoOpen(sender);
                }
                break;
                
        }

        return retVal;
    }
    #endregion

}
