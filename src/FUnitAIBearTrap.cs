/*
 * Runs a trap that, when attacked or interacted with, stops obstructing, stops being interactable,
 * plays its Open animation and starts the base reset countdown. Reset restores the Idle_Locked
 * idle, obstruction and interactability before the base reset runs.
 */
using UnityEngine;

public class FUnitAIBearTrap : FUnitAIBase
{
   public FUnitAIBearTrap(FUnit owner)
      : base(owner)
   {

   }

   public override void Update(float deltaTime)
   {
      base.Update(deltaTime);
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

      FUnit aSender = mOwner.World.GetUnitByID(m.SenderID);
      if (aSender == null)
      {
         return false;
      }

      bool aHandled = true;

      switch (m.Message)
      {
         case "Attacked":
         case "Interact":
         {
            mOwner.Obstructs = false;
            mOwner.Interactable = false;

            mOwner.SetIdle("Idle_Closed", true, true);
            mOwner.PlayAnim("Open", false, null, true);
            // The countdown starts only if the start data gave a positive ResetTime.
            RegisterInteraction();
         }
         break;
         default:
         {
            aHandled = false;
         }
         break;
      }

      return aHandled;
   }

   protected override void Reset()
   {
      mOwner.SetIdle("Idle_Locked", true, true);
      mOwner.Obstructs = true;
      mOwner.Interactable = true;

      base.Reset();
   }
}
