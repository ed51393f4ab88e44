/*
 * Runs a bear that charges along a queue of trigger units, eats at each and resets when the chain
 * breaks. Trigger messages append their senders, and the first one starts a straight-line charge
 * whose path Update drives directly with MoveTowards rather than through a move action. Each
 * Update then checks the front trigger unit: the bear resets, moves on to the next queued unit,
 * eats on arrival, or shows confusion and resets after a failed charge. Reaching a unit flagged
 * FinalTrigger stops this logic and fires the RunHomeBabyBoy reveal.
 */
using System.Collections.Generic;
using UnityEngine;

public class FUnitAIBear : FUnitAIBase
{
   /// <summary>
   /// Charge path followed by Update; null when no charge is running.
   /// </summary>
   protected FPath			        mPath;
   protected List<FUnit>         mTriggerUnits	 = new List<FUnit>();
   protected bool			           mOnTriggerUnit;
   protected bool			           mOnFinalTriggerUnit;

   public FUnitAIBear(FUnit owner)
      : base(owner)
   {

   }

   protected override void Init()
   {
      base.Init();
      mOnFinalTriggerUnit = false;
   }


   public override void Update(float deltaTime)
   {
      base.Update(deltaTime);

      if (mOnFinalTriggerUnit)
      {
         return;
      }

      bool aResetOnFail = false;
      if (mPath != null)
      {
         int aIndex;
         // A result other than Success, or arriving within tolerance of the last waypoint, ends
         // the charge; the flag below records that it ended, whether at the target or not.
         var aMoveResult = mOwner.MoveTowards(mPath, 1, mOwner.Speed, deltaTime, true, out aIndex);
         if (aMoveResult != FUnit.FUnitMoveResult.Success || Vector2.Distance(mOwner.Position, mPath.LastWaypoint.ToVector2()) <= cMoveTolerance)
         {
            mPath = null;
            mOwner.SetIdle();
            aResetOnFail = true;
         }
      }

      if (mTriggerUnits.Count > 0)
      {
         // As soon as the front trigger unit stops waiting on reset, the bear resets.
         if (!mTriggerUnits[0].AI.WaitingOnReset)
         {
            Reset();
         }
         else if (mOnTriggerUnit)
         {
            // Show to the next unit
            if (mTriggerUnits.Count > 1)
            {
               mTriggerUnits.RemoveAt(0);
               ChargeNextTarget();
            }
            else if (mTriggerUnits[0].TilePosition != mOwner.TilePosition)
            {
               Reset();
            }
         }
         else if (Vector2.Distance(mOwner.Position, mTriggerUnits[0].Position) <= cMoveTolerance)
         {
            mPath = null;
            mOwner.ShowEmote("Love");
            mOwner.PlayAnim("Eat", true, null, true);

            FApp.SoundManager.PlaySoundSet("Bear_Eating");

            if (mTriggerUnits[0].StartData.GetObjectProperty<bool>("FinalTrigger"))
            {
               mOnFinalTriggerUnit = true;
               mOwner.World.TryTriggerReveal(mOwner, "RunHomeBabyBoy");
            }

            mOnTriggerUnit = true;
         }
         // Failed move
         else if (aResetOnFail)
         {
            mOwner.ShowEmote("Confusion");
            // Reset runs three seconds later, while the confusion emote shows.
            FGameUtil.DelayExecute(3, Reset);
         }
      }
   }


   protected override void Reset()
   {
      mOwner.World.SpawnEffect("LeafPoof", mOwner.Position, 200);
      mTriggerUnits.Clear();
      base.Reset();
   }

   public override bool CollidedWithUnit(FUnit other)
   {
      // Attackable units not tagged BearImpassable are knocked with twice the facing vector and
      // answered with false; all other units return true.
      if (other.IsTag("Attackable") && !other.IsTag("BearImpassable"))
      {
         // Swipe!
         other.OnAttacked(mOwner, mOwner.Forward() * 2, true);
         FApp.SoundManager.PlaySoundSet("Bear_Swipe");
         return false;
      }

      return true;
   }

   protected void DoCharge(Vector2 direction, int distance)
   {
      if (GetHasMoveAction())
      {
         return;
      }

      mOwner.SetFacing(FUnit.GetFacingFromDir(direction));

      FPoint2 aPoint = FPoint2.invalid;
      if (!mOwner.CanPush(mOwner, direction, distance, out aPoint))
      {

      }

      // The path has just two waypoints: the current tile and the end point CanPush computed for
      // the charge.
      mPath = new FPath();
      mPath.AddWaypoint(mOwner.TilePosition);
      mPath.AddWaypoint(aPoint);

      mOwner.PlayAnim("Walk");
   }

   protected void ExitComplete(FUnit unit)
   {
      mOwner.World.RemoveUnit(unit, 0);
      mOwner.World.SpawnEffect("LeafPoof", mOwner.Position, 200);
   }

   protected void ChargeNextTarget()
   {
      if (mTriggerUnits.Count == 0)
      {
         return;
      }
      mOwner.ShowEmote("Surprise");

      mOnTriggerUnit = false;
      // Example: a trigger three tiles due east gives an eastward charge of distance 3, the
      // Manhattan tile distance.
      DoCharge(mTriggerUnits[0].Position - mOwner.Position,
               mTriggerUnits[0].TilePosition.ManhattanDistanceTo(mOwner.TilePosition));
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
         {
            mOwner.World.SpawnFlyOffText(FLoc.GetString("Immune"), mOwner.Position, new Vector2(0, 30));
            mOwner.ShowEmote("Anger");
            mOwner.FacePosition(aSender.TilePosition);
         }
         break;
         case "Trigger":
         {
            if (!mOnFinalTriggerUnit)
            {
               mTriggerUnits.Add(aSender);

               // Only the first trigger starts a charge; later ones wait in the queue until Update
               // reaches them.
               if (mTriggerUnits.Count == 1)
               {
                  ChargeNextTarget();
               }
            }
         }
         break;
         case "RunHomeBabyBoy":
         {
            if (PatrolPoints.Count > 1)
            {
               // ExitComplete runs as this move's success callback, removing the unit it is given
               // and spawning a leaf effect.
               DoMoveToPoint(PatrolPoints[1], 0, false, false, true, string.Empty, -1, null, ExitComplete);
            }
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
}
