/*
 * Drives a unit's behaviour through a queue of actions and an optional reset timer. Update
 * initialises once, expires action cooldowns, idles the unit when nothing animates, advances the
 * action queue from the front and then ticks the reset timer. DoWork and DoMoveToPoint choose and
 * build move, attack, push, door or interact actions and pass them to AddAction, which guards the
 * queue. RegisterInteraction arms the reset countdown; when it elapses, Reset restores the owner
 * and fires one-shot listeners. Subclasses override Reset, ProcessMessage, CollidedWithUnit and
 * GetAnimName to add their own behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class FUnitAIBase
{
   /// <summary>
   /// Distance in world units under which a unit counts as having reached a point.
   /// </summary>
   public static float cMoveTolerance = 0.02f;

   public enum InputResult
   {
      None,
      Handled,
      NotHandled,
      Ignored
   }

   /// <summary>
   /// A disable counter rather than a flag; see InputEnabled.
   /// </summary>
   protected int		        mInputEnabled;
   protected FUnit	          mOwner;
   protected float		     mLastAttackTime;
   protected float		     mResetWaitTime;
   protected bool		        mInitialized;
   protected bool		        mWaitingOnReset;
   protected List<FUnitActionBase>	mActions	      = new List<FUnitActionBase>();
   /// <summary>
   /// Maps an action type to the game time at which its cooldown ends.
   /// </summary>
   protected Dictionary<Type, float>	mActionsOnCooldown	= new Dictionary<Type, float>();
   protected int		        mLastAttackTargetID	= -1;
   protected FPoint2		     mSpawnPoint		      = FPoint2.invalid;
   protected List<FPoint2>	  mPatrolPoints		      = new List<FPoint2>();
   /// <summary>
   /// Seconds to wait before resetting; zero or below turns resetting off.
   /// </summary>
   protected float		     mResetTime		         = -1;

   /// <summary>
   /// Scratch list reused by CheckActions so succeeded actions are removed after the loop instead
   /// of while the queue is being indexed.
   /// </summary>
   private List<FUnitActionBase> mActionsToRemove = new List<FUnitActionBase>();

   public FUnitAIBase(FUnit owner)
   {
      mOwner                  = owner;
      CurrentPatrolPointIndex = -1;
      InputEnabled            = true;
      // Reads the reset delay from the unit's start data; subclass constructors run afterwards and
      // may overwrite it.
      mResetTime              = owner.StartData.GetObjectProperty<float>("ResetTime");
   }

   /// <summary>
   /// Setting false nests one disable and setting true undoes one, never going below zero. Example:
   /// false, false, true leaves the counter at 1, so input stays off until one more true.
   /// </summary>
   public bool InputEnabled
   {
      get
      {
         return (mInputEnabled <= 0);
      }
      set
      {
         if (value)
         {
            mInputEnabled = Mathf.Max(0, mInputEnabled - 1);
         }
         else
         {
            mInputEnabled++;
         }
      }
   }

   public FUnit Owner
   {
      get { return mOwner; }
   }

   public List<FUnitActionBase> Actions
   {
      get { return mActions; }
   }

   public float LastAttackTime
   {
      get { return mLastAttackTime; }
   }

   public int LastAttackTargetID
   {
      get { return mLastAttackTargetID; }
   }

   public int CurrentTargetID
   {
      get { return GetCurrentTargetID(); }
   }

   public FPoint2 CurrentTargetTile
   {
      get { return GetCurrentTargetTile(); }
   }

   public FPoint2 SpawnPoint
   {
      get { return mSpawnPoint; }
      set { mSpawnPoint = value; }
   }

   public List<FPoint2> PatrolPoints
   {
      get { return mPatrolPoints; }
   }

   public int CurrentPatrolPointIndex
   {
      get;
      set;
   }

   public float ResetTime
   {
      get { return mResetTime; }
   }

   public bool DoesReset
   {
      get { return mResetTime > 0; }
   }

   public bool WaitingOnReset
   {
      get { return mWaitingOnReset; }
   }

   public event Action<FUnit> OnSingleResetAction
   {
      add
      {
         // Removing first keeps each handler in the list at most once, however often it is added.
         mOnSingleResetAction -= value;
         mOnSingleResetAction += value;
      }
      remove
      {
         mOnSingleResetAction -= value;
      }
   }

   /// <summary>
   /// Invoked and then cleared by Reset, so listeners run for a single reset only.
   /// </summary>
   protected event Action<FUnit> mOnSingleResetAction;

   /// <summary>
   /// Rejects null actions, actions owned by another unit, types still on cooldown and actions
   /// already queued; an interrupting action stops and clears the queue before it is appended.
   /// </summary>
   public virtual bool AddAction(FUnitActionBase newAction)
   {
      if ((newAction == null) ||
          (newAction.Owner != Owner))
      {
         return false;
      }

      if (GetActionTypeOnCooldown(newAction.GetType()))
      {
         // This action type is on cooldown, don't add
         return false;
      }

      if (mActions.Contains(newAction))
      {
         return false;
      }

      if (newAction.DoesInterrupt)
      {
         StopActions();
      }

      mActions.Add(newAction);

      return true;
   }


   /// <summary>
   /// Makes Init run again on the next Update.
   /// </summary>
   public void MarkDirty()
   {
      mInitialized = false;
   }


   protected virtual void Init()
   {
      mInitialized = true;
   }

   public void StopActions()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         mActions[i].Stop();
      }

      mActions.Clear();
   }

   public bool GetHasMoveAction()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         if (mActions[i].IsMove)
         {
            return true;
         }
      }
      return false;
   }

   public bool GetHasIdleAction()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         if (mActions[i].IsIdle)
         {
            return true;
         }
      }
      return false;
   }

   public bool GetHasActionOfType<T>()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         if (mActions[i] is T)
         {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Returns the target of the earliest queued action that has one, or -1.
   /// </summary>
   public int GetCurrentTargetID()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         if (mActions[i].TargetID >= 0)
         {
            return mActions[i].TargetID;
         }
      }
      return -1;
   }

   public FPoint2 GetCurrentTargetTile()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         if (mActions[i].TargetTile != FPoint2.invalid)
         {
            return mActions[i].TargetTile;
         }
      }
      return FPoint2.invalid;
   }

   /// <summary>
   /// Returns the first unfinished action, but the scan stops at a failed one, so nothing behind a
   /// failed action is returned.
   /// </summary>
   public FUnitActionBase GetCurrentAction()
   {
      for (int i = 0; i < mActions.Count; i++)
      {
         if (mActions[i].IsFailed) break;
       
         if (!mActions[i].IsFinished)
         {
            return mActions[i];
         }
      }
      return null;
   }

   /// <summary>
   /// Ownerless or dead units do nothing here, including the reset timer.
   /// </summary>
   public virtual void Update(float deltaTime)
   {
      if ((mOwner == null) ||
          (!mOwner.Alive))
      {
         return;
      }

      if (!mInitialized)
      {
         Init();
      }

      CheckActionCooldowns();
      CheckAnimations();

      CheckActions(deltaTime);
      CheckResetTimer(deltaTime);
   }


   /// <summary>
   /// A final interaction turns resets off by setting the delay to -1, reports the unit as reset to
   /// the room and hides the countdown, so the block below is then skipped. Otherwise, with a
   /// positive delay, the wait restarts from zero and the room and countdown are told the unit is
   /// waiting.
   /// </summary>
   public void RegisterInteraction(bool final = false)
   {
      if (final)
      {
         mResetTime = -1;
         mOwner.Room.UnitHasBeenReset(mOwner);
         mOwner.ShowCountdown(false, 1);
         mWaitingOnReset = false;
      }

      if (mResetTime > 0)
      {
         mResetWaitTime = 0;
         mWaitingOnReset = true;
         mOwner.Room.UnitWaitingForReset(mOwner);
         mOwner.ShowCountdown(true, mResetTime);
      }
   }


   /// <summary>
   /// Treats the list as a queue: the front action is updated, and only when it has succeeded is
   /// the next one updated in the same call. An unfinished action halts the walk, and a failed one
   /// stops and clears the whole queue.
   /// </summary>
   protected void CheckActions(float deltaTime)
   {
      bool aAbortAll = false;

      // The count is captured up front, so actions added during this pass wait for the next call;
      // the check below covers the list shrinking while actions run.
      for (int aIndex = mActions.Count, i = 0; i < aIndex; i++)
      {
         if (i >= mActions.Count)
         {
            break;
         }
         FUnitActionBase aAction = mActions[i];
         aAction.Update(deltaTime);

         if (!aAction.IsFinished)
         {
            break;
         }
         else if (aAction.IsSuccessful)
         {
            mActionsToRemove.Add(aAction);
         }
         else
         {
            aAbortAll = true;
            break;
         }
      }

      if (aAbortAll)
      {
         StopActions();
      }
      else
      {
         for (int i = 0; i < mActionsToRemove.Count; i++)
         {
            FUnitActionBase aAction = mActionsToRemove[i];
            mActions.Remove(aAction);
         }
      }
      // Cleared on both paths so a later call never removes stale entries.
      mActionsToRemove.Clear();
   }

   /// <summary>
   /// Falls back to the idle state whenever the owner's animation controller reports that nothing
   /// is playing.
   /// </summary>
   protected virtual void CheckAnimations()
   {
      if (mOwner.AnimController == null)
      {
         return;
      }
      else if (mOwner.AnimController.IsAnimating() == false)
      {
         mOwner.SetIdle();
      }
   }

   protected void CheckActionCooldowns()
   {
      if (mActionsOnCooldown.Count > 0)
      {
         List<Type> aExpired = new List<Type>();
         var aOKs = mActionsOnCooldown.GetEnumerator();
         while (aOKs.MoveNext())
         {
            // Example: an action put on a 2 second cooldown at game time 10 expires on the first
            // check at or after 12.
            if (aOKs.Current.Value <= mOwner.World.Gametime)
            {
               aExpired.Add(aOKs.Current.Key);
            }
         }

         // The above enumerator cannot remove directly
         for (int i = 0; i < aExpired.Count; i++)
         {
            Type aActionType = aExpired[i];
            mActionsOnCooldown.Remove(aActionType);
         }
      }
   }

   /// <summary>
   /// The wait keeps growing even with no reset pending; it only matters after RegisterInteraction
   /// zeroes it and sets the waiting flag. Example: with a 1 second delay and 0.4 second frames,
   /// the reset fires on the third frame, at 1.2 seconds.
   /// </summary>
   protected void CheckResetTimer(float deltaTime)
   {
      if (mResetTime <= 0)
      {
         return;
      }

      mResetWaitTime += deltaTime;
      if (mWaitingOnReset && mResetWaitTime > mResetTime)
      {
         Reset();
         mWaitingOnReset = false;
         // Parks the wait at the delay until the next RegisterInteraction zeroes it.
         mResetWaitTime = mResetTime;
         mOwner.Room.UnitHasBeenReset(mOwner);
         mOwner.ShowCountdown(false, 1);
      }
   }


   public virtual void ReleaseStuff()
   {

   }


   /// <summary>
   /// Stops looping sounds, fully resets the owner, then invokes and drops any one-shot reset
   /// listeners.
   /// </summary>
   protected virtual void Reset()
   {
      mOwner.LoopingSoundHelper.StopAllLoopingSounds();
      mOwner.FullReset();

      if (mOnSingleResetAction != null)
      {
         mOnSingleResetAction(mOwner);
      }
      mOnSingleResetAction = null;
   }

   /// <summary>
   /// Forwards the collision to the current action; this base version returns true in every case.
   /// </summary>
   public virtual bool CollidedWithUnit(FUnit other)
   {
      var aAction = GetCurrentAction();
      if (aAction != null)
      {
         aAction.CollidedWithUnit(other);
      }
      return true;
   }


   public virtual InputResult HandleWorldTap(Vector3 screenPos, bool considerUnits, bool force = false)
   {
      return InputResult.None;
   }

   public virtual InputResult HandleTileTap(FPoint2 tile, bool force = false)
   {
      return InputResult.None;
   }

   public virtual InputResult HandleUnitTap(FUnit target, bool force = false)
   {
      return InputResult.None;
   }

   public virtual bool ProcessMessage(FUnitMessage m)
   {
      return false;
   }


   /// <summary>
   /// Builds a move along a precomputed path. A player moving toward an attackable target whose
   /// interact requirements hold gets an attack rush when the path ends within one tile of the
   /// target and the player is at full health.
   /// </summary>
   public bool DoMoveToPoint(FUnit targetUnit, int range, FPath path, bool singleAxis = false, bool checkUnits = true, string overrideWalkAnim = "", bool pathfindAtEveryWaypoint = true, Action<FUnit> moveSuccessCallback = null, Action<FUnit> moveFailCallback = null)
   {
      if (mOwner == null)
      {
         return false;
      }

      FUnitActionMove aMove = new FUnitActionMove(mOwner.World.GetNextActionID(), mOwner);
      aMove.SetPath(path, targetUnit, range, singleAxis);
      aMove.OverrideWalkAnim = overrideWalkAnim;
      aMove.PathfindAtEveryWaypoint = pathfindAtEveryWaypoint;
      aMove.CheckUnits = checkUnits;
      aMove.MoveSuccessAction += moveSuccessCallback;
      aMove.MoveFailAction += moveFailCallback;

      // Is the target an attackable in range? and are we a player that is at max health?
      if (mOwner.IsPlayer &&
          targetUnit.IsTag("Attackable") &&
          CanInteract(targetUnit))
      {
         if ((path.LastWaypoint.DistanceTo(targetUnit.TilePosition) <= 1) &&
             FApp.PlayerStats.IsAtMaxHealth)
         {
            aMove.IsAttackRush = true;
         }
      }

      return AddAction(aMove);
   }


   public bool DoMoveToPoint(FUnit targetUnit, int range, bool singleAxis = false)
   {
      if (mOwner == null)
      {
         return false;
      }

      FUnitActionMove aMove = new FUnitActionMove(mOwner.World.GetNextActionID(), mOwner);
      aMove.SetTarget(targetUnit, range, singleAxis);
      return AddAction(aMove);
   }


   /// <summary>
   /// Without pathfinding, the move is a two-waypoint path straight from the owner's tile to the
   /// target.
   /// </summary>
   public bool DoMoveToPoint(FPoint2 targetPosition, int range, bool singleAxis = false, bool checkUnits = true, bool pathFind = true, string overrideWalkAnim = "", float overrideSpeed = -1, List<int> ignoreUnits = null, Action<FUnit> moveSuccessCallback = null, Action<FUnit> moveFailCallback = null)
   {
      if (mOwner == null)
      {
         return false;
      }

      FUnitActionMove aMove = new FUnitActionMove(mOwner.World.GetNextActionID(), mOwner);

      if (pathFind)
      {
         aMove.SetTargetPosition(targetPosition, range, singleAxis);
      }
      else
      {
         // Straight-up path the thing, one waypoint from us to the target; no pathfinding stuff etc
         FPath aPath = new FPath();
         aPath.AddWaypoint(mOwner.TilePosition);
         aPath.AddWaypoint(targetPosition);
         aMove.SetPath(aPath, null);
      }

      if (FCoreUtil.Valid(overrideWalkAnim))
      {
         aMove.OverrideWalkAnim = overrideWalkAnim;
      }
      aMove.OverrideSpeed		= overrideSpeed;
      aMove.CheckUnits			= checkUnits;
      aMove.MoveSuccessAction	+= moveSuccessCallback;
      aMove.MoveFailAction	+= moveFailCallback;
      aMove.IgnoreUnits		= ignoreUnits;
      return AddAction(aMove);
   }


   /// <summary>
   /// Tries a ground attack when the weapon can hit ground; if that yields no action, for example
   /// when the point is the owner's own tile, the unit walks to the point instead.
   /// </summary>
   public bool DoWork(FPoint2 targetPoint)
   {
      if ((mOwner.Weapon != null) &&
          mOwner.Weapon.CanTargetGround &&
          mOwner.CanAttackWithWeapon())
      {
         var aWorkAction = TryAttack(targetPoint);
         if (aWorkAction != null)
         {
            return AddAction(aWorkAction);
         }
      }

      return DoMoveToPoint(targetPoint, 0);
   }


   /// <summary>
   /// Picks a work action for the target, then either moves toward the target or queues the action.
   /// For an attackable, non-pushable target that is not an interaction and with a weapon equipped,
   /// the move range is the weapon range. Single-axis paths are then required only when the target
   /// is not adjacent, the range exceeds 1 and the weapon is single-axis. Example: a range 3
   /// single-axis weapon two tiles away needs a straight-line path.
   /// </summary>
   public bool DoWork(FUnit targetUnit)
   {
      if ((mOwner == null) ||
          (targetUnit == null))
      {
         return false;
      }

      TryEquipSpecialWeapon(targetUnit);
      var aWorkAction = GetAvailableWorkAction(targetUnit);

      // Special case: If target is attackable, we want to stay out of corners
      int aRange = 0;
      bool aCheckSingleAxis = true;
      bool aAttemptPath = true;
      if (targetUnit.IsTag("Attackable") &&
          !(aWorkAction is FUnitActionInteract) &&
          !targetUnit.IsTag("Pushable") &&
          (mOwner.Weapon != null))
      {
         aRange = mOwner.Weapon.Range;
         aCheckSingleAxis = !mOwner.IsAdjacent(targetUnit) &&
                            (aRange > 1) &&
                            mOwner.Weapon.SingleAxis;

         // If targeting range, don't attempt to move
         if (!aCheckSingleAxis && mOwner.IsPlayer)
         {
            // A player for whom the single-axis check came out false does not move when holding a
            // Ranged weapon.
            aAttemptPath = mOwner.Weapon.Type != "Ranged";
         }
      }

      if (aAttemptPath)
      {
         FPath aPath = new FPath();
         FPather.PathResult aPathResult = mOwner.World.FindPath(mOwner, mOwner.TilePosition, targetUnit, targetUnit.TilePosition, aRange, null, aPath, aCheckSingleAxis);

         if (aPathResult == FPather.PathResult.Fail || aPathResult == FPather.PathResult.Disabled)
         {
            // bad
            return false;
         }
         else if (aPathResult == FPather.PathResult.Partial)
         {
            DoMoveToPoint(targetUnit, aRange, aPath, aCheckSingleAxis);
            return true;
         }
         else if (aPathResult == FPather.PathResult.Complete)
         {
            return DoMoveToPoint(targetUnit, aRange, aPath, aCheckSingleAxis);
         }
      }


      // Reached only when no path was attempted or the path result matched none of the cases
      // above.
      if (aWorkAction == null)
      {
         return false;
      }

      bool aSuccess = AddAction(aWorkAction);

      return aSuccess;
   }


   protected virtual void TryEquipSpecialWeapon(FUnit targetUnit)
   {
      mOwner.SyncWeaponWithProto();
   }


   /// <summary>
   /// Checks tags in order: an openable door, then pushable, then openable, then attackable or
   /// interactable. An openable target that yields no attack falls through to the later checks, and
   /// null is returned when nothing applies.
   /// </summary>
   protected FUnitActionWork GetAvailableWorkAction(FUnit targetUnit)
   {
      if (targetUnit.IsTag("Door") &&
            targetUnit.CanBeOpened())
      {
         return new FUnitActionOpenDoor(mOwner.World.GetNextActionID(), mOwner, targetUnit);
      }
      else if (targetUnit.IsTag("Pushable"))
      {
         return new FUnitActionPushObject(mOwner.World.GetNextActionID(), mOwner, targetUnit);
      }
      else if (targetUnit.IsTag("Openable"))
      {
         if (mOwner.CanOpen(targetUnit))
         {
            return TryAttack(targetUnit);
         }
         else
         {
            // Check if we have the required character and use it if so
            string aCurrentCharacter = FApp.PlayerStats.CurrentCharacter;
            string aRequiredCharacter = targetUnit.ProtoUnit.GetInteractRequirementsRequiredCharacter();
            if (!string.IsNullOrEmpty(aRequiredCharacter) && (aRequiredCharacter != FApp.PlayerStats.CurrentCharacter))
            {
               // The required character must be owned as a collectible unless it is Hopper.
               if (FApp.PlayerStats.HasCollectible(aRequiredCharacter) || (aRequiredCharacter == "Hopper"))
               {
                  // Switches to the required character; if that still cannot open the target, the
                  // previous character is restored below.
                  mOwner.World.SetPlayerCharacter(aRequiredCharacter);

                  if (mOwner.CanOpen(targetUnit))
                  {
                     return TryAttack(targetUnit);
                  }

                  mOwner.World.SetPlayerCharacter(aCurrentCharacter);
               }
            }
         }
      }

      if (targetUnit.IsTag("Attackable") &&
                CanInteract(targetUnit))
      {
         // This is up here because we don't want to Interact with switch units that are also attackable
         return TryAttack(targetUnit);
      }
      else if (targetUnit.IsTag("Interactable"))
      {
         return new FUnitActionInteract(mOwner.World.GetNextActionID(), mOwner, targetUnit);
      }

      return null;
   }


   /// <summary>
   /// Records the target as last attacked before the check, so even a refused attack updates it.
   /// </summary>
   protected FUnitActionAttack TryAttack(FUnit targetUnit)
   {
      mOwner.SetLastAttackTarget(targetUnit.ID);

      if (CanAttack())
      {
         string aAnimToUse = "Attack";
         if (mOwner.Weapon != null && FCoreUtil.Valid(mOwner.Weapon.AttackAnimOverride))
         {
            aAnimToUse = mOwner.Weapon.AttackAnimOverride;
         }

         return new FUnitActionAttack(mOwner.World.GetNextActionID(), mOwner, targetUnit, true, aAnimToUse);
      }
      else if (mOwner.Weapon == null)
      {
         // The fly-off text appears 32 units above the owner; with no weapon it reads CantAttack,
         // otherwise NoAmmo.
         mOwner.World.SpawnFlyOffText(FLoc.GetString("CantAttack"), mOwner.Position, new Vector2(0, 32));
         return null;
      }
      else
      {
         mOwner.World.SpawnFlyOffText(FLoc.GetString("NoAmmo"), mOwner.Position, new Vector2(0, 32));
         return null;
      }
   }

   protected FUnitActionAttack TryAttack(FPoint2 targetPoint)
   {
      if (targetPoint == mOwner.TilePosition)
      {
         return null;
      }

      if (CanAttack())
      {
         string aAnimToUse = "Attack";
         if (mOwner.Weapon != null && FCoreUtil.Valid(mOwner.Weapon.AttackAnimOverride))
         {
            aAnimToUse = mOwner.Weapon.AttackAnimOverride;
         }

         return new FUnitActionAttack(mOwner.World.GetNextActionID(), mOwner, targetPoint, true, aAnimToUse);
      }
      else
      {
         mOwner.World.SpawnFlyOffText(FLoc.GetString("NoAmmo"), mOwner.Position, new Vector2(0, 32));
         return null;
      }
   }

   /// <summary>
   /// Only players are limited by their weapon; other units can always attack.
   /// </summary>
   protected bool CanAttack()
   {
      if (mOwner.IsPlayer)
      {
         return mOwner.CanAttackWithWeapon();
      }
      return true;
   }

   protected bool CanInteract(FUnit target)
   {
      return (target != null) &&
                target.ProtoUnit.CheckInteractRequirements();
   }

   public void SetLastAttackTarget(int targetID)
   {
      mLastAttackTime = mOwner.World.Gametime;
      mLastAttackTargetID = targetID;
   }

   public void PutActionOnCooldown(FUnitActionBase action, float duration)
   {
      // Stores the absolute end time, replacing any existing entry for the same type.
      mActionsOnCooldown[action.GetType()] = mOwner.World.Gametime + duration;
   }

   public bool GetActionTypeOnCooldown(Type actionType)
   {
      return mActionsOnCooldown.ContainsKey(actionType);
   }

   /// <summary>
   /// Steps from the current index, wrapping at either end, and returns the first point that is not
   /// under the owner and, when checkPath is set, is reachable. Example: with four points and
   /// current index 3, forward checks 0, 1, 2 and reverse checks 2, 1, 0. Fewer than two points or
   /// no room gives -1, and an unset index starts from 0.
   /// </summary>
   public int FindNextPatrolPointIndex(bool checkPath = true, bool reverse = false)
   {
      // Invalid checks
      if ((mPatrolPoints.Count < 2) ||
            (mOwner.Room == null))
      {
         return -1;
      }

      if (CurrentPatrolPointIndex < 0)
      {
         CurrentPatrolPointIndex = 0;
      }

      int aPreviewIndex = CurrentPatrolPointIndex;
      while (true)
      {
         // Get next
         if (reverse)
         {
            aPreviewIndex--;
         }
         else
         {
            aPreviewIndex++;
         }
         // Check bounds, wrap
         if (aPreviewIndex >= mPatrolPoints.Count)
         {
            aPreviewIndex = 0;
         }
         if (aPreviewIndex < 0)
         {
            aPreviewIndex = mPatrolPoints.Count - 1;
         }

         // If we are back at current, exit
         if (aPreviewIndex == CurrentPatrolPointIndex)
         {
            break;
         }

         // Is this tile close to us?
         FPoint2 aTile = new FPoint2(mPatrolPoints[aPreviewIndex].x, mPatrolPoints[aPreviewIndex].y);

         // Tile coordinates are compared with the world position, so a point within 0.1 units
         // counts as under the owner.
         Vector3 aDelta = new Vector3(aTile.x - mOwner.Position.x, aTile.y - mOwner.Position.y, 0);
         float aDist = aDelta.magnitude;

         bool aSkip = false;
         if (aDist < 0.1f)
         {
            // This point is super close to our position, skip
            aSkip = true;
         }
         else if (checkPath)
         {
            // Just skip unreachable points.  Should be solving this at the editor level
            bool aPathFound = mOwner.CanPath(mPatrolPoints[aPreviewIndex]);
            if (!aPathFound)
            {
               aSkip = true;
            }
         }

         if (!aSkip)
         {
            return aPreviewIndex;
         }
      }
      // Reached after a full lap finds no usable point.
      return 0;
   }

   public bool IsOnPatrolPoint()
   {
      for (int i = 0; i < mPatrolPoints.Count; i++)
      {
         FPoint2 aPoint = mPatrolPoints[i];

         if (mOwner.TilePosition == aPoint)
         {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Replaces Walk with the prototype's walk override when one is set; other names pass through
   /// unchanged.
   /// </summary>
   public virtual string GetAnimName(string animName)
   {
      switch (animName)
      {
         case "Walk":
         {
            if (FCoreUtil.Valid(mOwner.ProtoUnit.WalkAnimOverride))
            {
               animName = mOwner.ProtoUnit.WalkAnimOverride;
            }
         }
         break;
      }
      return animName;
   }
}
