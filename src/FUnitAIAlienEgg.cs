/*
 * Runs an egg that counts incoming attacks, then explodes, acts on the units around it and
 * respawns. Attacked messages lower the remaining hit count. Update starts the base reset
 * countdown once that count reaches zero and no action is queued. The base timer then calls Reset,
 * which plays stun animations on nearby destructibles and attacks every other nearby unit. Reset
 * may also send DeadFoLife and call PlaySecretGet, then schedules DoReset for when the explosion
 * animation ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FUnitAIAlienEgg : FUnitAIBase
{
   protected const int cHitsNeeded = 3;

   /// <summary>
   /// Hits still needed; -1 means the countdown was already started, so Update does not register it
   /// a second time.
   /// </summary>
   protected int mHitsNeeded = cHitsNeeded;


   public FUnitAIAlienEgg(FUnit owner)
      : base(owner)
   {
      // Overwrites the ResetTime the base constructor read from start data, so the egg uses a one
      // second delay whatever its start data says.
      mResetTime = 1f;
   }


   public override void Update(float deltaTime)
   {
      if ((Actions.Count == 0) && (mHitsNeeded == 0))
      {
         mHitsNeeded = -1;
         RegisterInteraction(false);
      }

      base.Update(deltaTime);
   }


   protected override void Reset()
   {
      // Do a cast to find units around us I guess
      var units 	= new List<FUnit>();
      int aCount	= mOwner.World.GetUnitsByCircleCast(mOwner.Position, 1.5f, units);
      var destructibles = new List<string>();

      // The owner itself shows up in its own cast and is skipped.
      for (int aIndex = 0; aIndex < aCount; aIndex++)
      {
         FUnit aUnit = units[aIndex];

         if (aUnit == mOwner)
         {
            continue;
         }
         else if (aUnit.IsTag("Destructible"))
         {
            if (!destructibles.Contains(aUnit.Name))
            {
               destructibles.Add(aUnit.Name);
            }
            aUnit.PlayAnim("Stunned_Start", false, null, true);
            aUnit.QueueAnim("Stunned_Idle", false);
            aUnit.QueueAnim("Stunned_End", false);
         }
         else
         {
            aUnit.OnAttacked(mOwner, aUnit.Position - mOwner.Position, false, null);
         }
      }



      bool aCommencePrime = destructibles.Count > 0;
      for (int i = 0; i < destructibles.Count; i++)
      {
         string aName				= destructibles[i];
         FUnit[] aMatchingUnitsList	= mOwner.World.GetUnitsByName(aName);

	      // A name qualifies only when none of the units carrying it is playing Idle; a single
	      // failing name cancels PlaySecretGet for the whole explosion, as does finding no
	      // destructibles at all.
	      if (aMatchingUnitsList.All(t => { return !t.IsPlayingAnim("Idle"); }))
         {
            for (int k = 0; k < aMatchingUnitsList.Length; k++)
            {
               FUnit aMatch = aMatchingUnitsList[k];
               mOwner.SendMessage(aMatch, "DeadFoLife", string.Empty);
            }
         }
         else
         {
            aCommencePrime = false;
         }
      }

      mOwner.PlayAnim("Explosion", false, null, true);

      if (aCommencePrime && !mOwner.Room.IsBossRoom())
      {
         mOwner.World.PlaySecretGet();
      }
      // The respawn waits for the length of the Explosion animation that was just started.
      FGameUtil.DelayExecute(mOwner.GetCurrentAnimLength(), DoReset);
   }



   protected void DoReset()
   {
      base.Reset();
      mOwner.PlayAnim("Spawn", false, null, true);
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

      bool aHandled = false;

      switch (m.Message)
      {
         case "Attacked":
         {
            if (mHitsNeeded >= 0)
            {
               mHitsNeeded--;

               if (mHitsNeeded < 0)
               {
                  mHitsNeeded = 0;
               }
            }
         }
         break;
      }

      return aHandled;
   }


   public override string GetAnimName(string anim)
   {
      int aHitsNeeded = Mathf.Max(mHitsNeeded, 1);
      // Example: 3 hits needed gives Idle01, 2 gives Idle02, 1 gives Idle03, and 0 or -1 are
      // clamped to 1 so the idle stays Idle03.
      int aHitsSoFar	 = cHitsNeeded - aHitsNeeded + 1;

      switch (anim)
      {
      case "Idle":
      {
         anim += ("0" + aHitsSoFar);
      }
      break;
      }

      return anim;
   }
}
