/*
 * Runs a multi-stage boss fight in which one invisible controller coordinates a ring of guard
 * units through a timed state machine driven from Update. Init gathers the guards, records their
 * tiles as a shared ring of path points and sums their HP for the boss bar, then a coroutine plays
 * the reveal before unlocking input. Guards report back through messages (hits, deaths, damage,
 * finished charges), and those messages advance mBossStage through NextBossStage, which
 * repositions everyone for the next pattern. Stage 3 hands off to a scripted exit sequence that
 * removes the guard, a spawned bear and the controller itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class FUnitAIBossGuardBrain : FUnitAIBase
{
	// --Fields

	protected BossGuardState mState;
	/// <summary>
	/// Seconds spent in the current state; Update adds deltaTime after the switch and SetState
	/// resets it to zero, so every timeout is measured from the last transition.
	/// </summary>
	protected float mTimer;
	
	/// <summary>
	/// Guards sorted by their Index; ImDed messages remove entries, so counts here drive the stage
	/// thresholds.
	/// </summary>
	protected List<FUnitAIBossGuard> mGuardUnits;
	/// <summary>
	/// Starting tile of each guard, kept for the whole fight as the rotation ring and as the home
	/// tile BackToPosition returns guards to by Index.
	/// </summary>
	protected List<FPoint2> mPathPoints;
	
	/// <summary>
	/// Sum of all guards' HP at Init, used as the full value of the boss health bar.
	/// </summary>
	protected int mStartingHealth;
	
	/// <summary>
	/// Gates the Update state machine; cleared during stage changes so no new state is chosen while
	/// guards reposition.
	/// </summary>
	protected bool mEncounterStarted;
	/// <summary>
	/// Makes the FINAL_BATTLE opening charge happen once.
	/// </summary>
	protected bool mFinalBattleStarted;
	
	/// <summary>
	/// Only NextBossStage increments it; DoCharge, DoWindup and HitPlayer branch on it.
	/// </summary>
	protected int mBossStage; // 0 - outside circle, moving in, 1 - inner circle, 2 - head to head, 3 - helicopter
	
	/// <summary>
	/// Keeps the attack actions from being queued every frame of a CHARGE; reset only when CHARGE
	/// is entered from CHARGE_WINDUP.
	/// </summary>
	protected bool mAttackedThisCharge;
	
	/// <summary>
	/// Cutscene animations this class ticks itself in Update.
	/// </summary>
	protected List<FAnimationController> mAnimsToUpdate = new List<FAnimationController>();

	
	// --Constructors
	
	public FUnitAIBossGuardBrain(FUnit owner) : base(owner)
	{
		
	}

	
	// --Methods

	protected override void Init()
	{
		// Nothing is set up unless the owner's room is the current one; base.Init is skipped too
		// in that case.
		if (mOwner.Room.State != FRoom.RoomStates.Current)
		{
			return;
		}
		
		base.Init();
		
		// Units whose AI is not a FUnitAIBossGuard sort first at -1 and appear in the list as null
		// entries.
		mGuardUnits = mOwner.World.GetUnitsByName("BossGuard").OrderBy(g => ((g.AI as FUnitAIBossGuard) != null) ? (g.AI as FUnitAIBossGuard).Index : -1).Select(g => g.AI as FUnitAIBossGuard).ToList();
		
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			// Each guard is told about this brain, hidden, and given a reveal effect; its HP is
			// added to the bar total.
			mOwner.SendMessage(guardUnit.Owner, "RegisterBrain");
			guardUnit.Owner.AnimController.Animator.SpriteRenderer.enabled = false;
			mOwner.World.SpawnEffect("BossGuardReveal", guardUnit.Owner, Vector2.zero, 200);
			mStartingHealth += guardUnit.Owner.HP;
		}
		
		// Only built while still null, so a repeated Init keeps the ring already recorded.
		if (mPathPoints == null)
		{
			mPathPoints = mGuardUnits.Select(g => g.Owner.TilePosition).ToList();
		}
		
		// Input stays locked during the one-second delay and the whole intro coroutine.
		FGameUtil.DelayExecute(1.0f, Enter);
		
		mOwner.World.InputEnabled = false;
	}
	
	protected void Enter()
	{
		mOwner.World.InputEnabled = false;
		
		StartEncounter();
	}
	
	protected void StartEncounter()
	{
		FGameUtil.StartCoroutine(DoStartEncounter());
	}
	
	protected IEnumerator DoStartEncounter()
	{
		// Timeline: three bush sounds one second apart, three silent seconds, half a second, then
		// the guards appear, so the reveal comes 6.5 s after this starts and input returns about 3
		// s later.
		mOwner.World.ForceMovePlayerToPoint(mOwner.TilePosition, true, null);
		
		int pause = 0;
		
		while (pause < 3)
		{
			pause ++;
			FApp.SoundManager.PlaySoundSet("Bush_Break");
			yield return new WaitForSeconds(1.0f);
		}
		
		while (pause < 6)
		{
			pause ++;
			yield return new WaitForSeconds(1.0f);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			guardUnit.Owner.AnimController.Animator.SpriteRenderer.enabled = true;
			// Guards face the controller's position, which is where the player was just moved.
			TurnUnitInward(guardUnit.Owner);
		}
		
		FApp.SoundManager.PlaySoundSet("Bush_Break");
		
		yield return new WaitForSeconds(2.0f);
		
		mOwner.World.ZoomOut();
		mOwner.World.BeginBossEncounter(mOwner);
		
		// The bar starts full: current and maximum are both the summed starting HP.
		FApp.HUD.PageLegendWorld.SetBossHealth(mStartingHealth, mStartingHealth);
		
		yield return new WaitForSeconds(1.0f);
		
		mOwner.World.InputEnabled = true; 
		
		// Set last so the Update state machine only starts once the intro has finished.
		mEncounterStarted = true;
	}
	
	protected void StartLeave()
	{
		mOwner.World.StartCoroutine(DoLeave());
	}
	
	protected IEnumerator DoLeave()
	{
		mOwner.World.InputEnabled = false;
		
		// Assumes at least one guard is still in the list; the exit is reached once a single guard
		// is left.
		FUnitAIBossGuard remainingGuard = mGuardUnits[0];
		
		//Spawn Helicopter

		FAnimationController helicopter = mOwner.World.SpawnDiscreteAnimation("BossGuardHelicopter", 200, "Play");
				
		if (helicopter == null)
		{
			yield break;
		}
		
		FApp.HUD.PageLegendWorld.ShowBossHealth(false);
		
		// The helicopter and rope are ticked by Update through this list, which keeps running
		// while the state machine is idle.
		mAnimsToUpdate.Add(helicopter);
		
		Transform helicopterTransform = helicopter.GO.transform;
		// Starts seven units above the boss centre and eases down to four units above over one
		// second.
		helicopterTransform.position = mOwner.Position + Vector3.up * 7.0f;
		
		Go.to(helicopterTransform, 1.0f, new GoTweenConfig().position(mOwner.Position + Vector3.up * 4.0f).setEaseType(GoEaseType.SineOut));
		
		FApp.SoundManager.FadeOutMusic(0.5f);
		FApp.SoundManager.PlaySoundSet("ForestBossHelicopter");
		
		yield return new WaitForSeconds(1.0f);
		
		//Helicopter Drop
		
		FAnimationController rope = mOwner.World.SpawnDiscreteAnimation("BossGuardRope", -10, "Drop");
		
		if (rope == null)
		{
			yield break;
		}
		
		mAnimsToUpdate.Add(rope);
		
		// The rope plays its drop once instead of looping.
		rope.EndCurrentLoop();
		
		Transform ropeTransform = rope.GO.transform;
		ropeTransform.position = helicopterTransform.position;
		
		Go.to(ropeTransform, 1.0f, new GoTweenConfig().position(mOwner.Position).setEaseType(GoEaseType.QuadIn));
		
		yield return new WaitForSeconds(0.5f);
		
		//Face
		
		remainingGuard.Owner.ShowEmote("Surprise");
		
		yield return new WaitForSeconds(0.5f);
		
		remainingGuard.Owner.FacePosition(FWorld.Player.TilePosition);
		remainingGuard.Owner.PlayAnim("Attack", false, null, false);
		
		yield return new WaitForSeconds(0.1f);
		
		// The player is knocked back as the guard's attack lands, clearing the centre tile for the
		// guard to walk to.
		FWorld.Player.Push(FWorld.Player.Back(), 8, true, false, true);

		yield return new WaitForSeconds(0.5f);
		
		// Obstruction is turned off so the guard can walk onto the centre tile where the rope
		// hangs.
		remainingGuard.Owner.SetObstructs(false);
		
		remainingGuard.DoMoveToPoint(mOwner.TilePosition, 0, false, false, false, "Walk", -1.0f, null, (FUnit unit) => 
			{
				remainingGuard.Owner.FacePosition(mOwner.Position + Vector3.down);
			}, null);
		
		yield return new WaitForSeconds(2.0f);
		
		// Rope and guard rise together three units above the centre over two seconds.
		Go.to(ropeTransform, 2.0f, new GoTweenConfig().position(mOwner.Position + Vector3.up * 3.0f));
		Go.to(remainingGuard.Owner.GO.transform, 2.0f, new GoTweenConfig().position(mOwner.Position + Vector3.up * 3.0f));
		
		Transform guardShadow = remainingGuard.Owner.GO.transform.Find("Shadow");
		
		if (guardShadow != null)
		{
			// The shadow is detached so it stays on the ground and shrinks away instead of rising
			// with the guard.
			guardShadow.parent = null;
			Go.to(guardShadow, 1.0f, new GoTweenConfig().scale(0.0f).onComplete(tween =>
				{
					GameObject.Destroy(guardShadow.gameObject);
				}));
		}
		
		yield return new WaitForSeconds(2.0f);
		
		//Spawn Bear
		
		int unitID = -1;
		FUnit bear = null;
		
		// The bear spawns six tiles left and two up from the centre; if the spawn or lookup fails
		// the sequence stops here.
		if (mOwner.World.SpawnUnitAtPosition("Bear", mOwner.TilePosition + new FPoint2(-6, 2), out unitID) != FRoom.SpawnUnitResult.Success)
		{
			yield break;
		}
		
		bear = mOwner.World.GetUnitByID(unitID);
		
		if (bear == null)
		{
			yield break;
		}
		
		bear.SetObstructs(false);
		
		// The bear's shadow is hidden while it leaps through the air and shown again once it has
		// landed.
		Transform bearShadow = bear.GO.transform.Find("Shadow");
		
		if (bearShadow != null)
		{
			bearShadow.gameObject.SetActive(false);
		}
		
		bear.SetFacing(FAnimEntry.AnimFacing.LEFT, false);
		bear.PlayAnim("Jump", true, null, true);
		
		Go.to(bear.GO.transform, 0.5f, new GoTweenConfig().position(remainingGuard.Owner.Position + Vector3.left * 0.5f));
		
		yield return new WaitForSeconds(0.5f);
		
		//Drag Away
		
		remainingGuard.Owner.PlayAnim("Hit", true, null, false);
		// Parenting the guard to the bear makes the bear's tweens carry the guard along.
		remainingGuard.Owner.GO.transform.parent = bear.GO.transform;
		
		Go.to(bear.GO.transform, 0.5f, new GoTweenConfig().position(mOwner.Position + Vector3.right * 3.0f));
		
		yield return new WaitForSeconds(0.5f);
		
		if (bearShadow != null)
		{
			bearShadow.gameObject.SetActive(true);
		}
		
		remainingGuard.Owner.SetVisible(false);
		
		bear.PlayAnim("Drag", true, null, true);
		// The bear walks eight tiles right of the centre with the drag animation while the guard
		// stays hidden.
		bear.AI.DoMoveToPoint(mOwner.TilePosition + new FPoint2(8, 0), 0, false, false, false, "Drag", 2);
		
		Go.to(ropeTransform, 0.5f, new GoTweenConfig().position(helicopterTransform.position).setEaseType(GoEaseType.CircOut));
		
		yield return new WaitForSeconds(0.5f);
		
		// Rope and helicopter fly off two units upward together.
		Go.to(ropeTransform, 0.5f, new GoTweenConfig().position(helicopterTransform.position + Vector3.up * 2.0f).setEaseType(GoEaseType.QuadOut));
		Go.to(helicopterTransform, 0.5f, new GoTweenConfig().position(helicopterTransform.position + Vector3.up * 2.0f).setEaseType(GoEaseType.QuadOut));
		
		yield return new WaitForSeconds(2.0f);
		
		// The encounter is ended before the guard is removed, and the bear is removed a second
		// later once it has walked off.
		mOwner.World.EndBossEncounter(true);
		mOwner.World.RemoveUnit(remainingGuard.Owner);
		
		yield return new WaitForSeconds(1.0f);
		
		mOwner.World.RemoveUnit(bear);
		
		GameObject.Destroy(helicopterTransform.gameObject);
		GameObject.Destroy(ropeTransform.gameObject);
		
		FinishLeave();
	}
	
	protected void FinishLeave()
	{
		// The owner is flagged as dying, drops its loot and is removed; world and player input are
		// then restored, ending the fight.
		mOwner.Dying = true;
		mOwner.DoLoot();
		mOwner.World.RemoveUnit(mOwner);
		
		mOwner.World.InputEnabled = true;
		FWorld.Player.EnableInput();
	}
	

	// -- Entity
	public override void Update(float deltaTime)
	{
		// Cutscene animations are ticked before the mEncounterStarted check so they keep animating
		// while the state machine is paused.
		base.Update(deltaTime);

		foreach (FAnimationController anim in mAnimsToUpdate)
		{
			anim.Update(deltaTime);
		}
		
		if (!mEncounterStarted)
		{
			return;
		}
		
		switch (mState)
		{
			
			case BossGuardState.IDLE:
				// Stage 0 starts a rotation after two seconds of idling; later stages wait for all
				// guards to be ready and then wind up directly.
				if (mTimer > 2.0f)
				{
					
					if (mBossStage == 0)
					{
						SetState(BossGuardState.ROTATION);
					}
					else
					{
						if (AllGuardsReady())
						{
							SetState(BossGuardState.CHARGE_WINDUP);
						}
					}
				}
				
				break;
			
			case BossGuardState.CHARGE:
				
				// Once every guard has arrived from the charge, each turns to the centre and
				// queues one attack on the player.
				if (!mAttackedThisCharge && AllGuardsReady())
				{
					for (int i = 0; i < mGuardUnits.Count; i++)
					{
						FUnitAIBossGuard guardUnit = mGuardUnits[i];
						FUnit unit = guardUnit.Owner;
						
						TurnUnitInward(unit);

						guardUnit.AddAction(new FUnitActionAttack(mOwner.World.GetNextActionID(), guardUnit.Owner, FWorld.Player));
					}
					
					mAttackedThisCharge = true;
				}
				
				// A charge lasts four seconds: stage 0 goes back to IDLE (which sends guards
				// home), later stages loop straight into another windup.
				if (mTimer > 4.0f)
				{
					if (mBossStage == 0)
					{
						SetState(BossGuardState.IDLE);
					}
					else
					{
						SetState(BossGuardState.CHARGE_WINDUP);

						for (int i = 0; i < mGuardUnits.Count; i++)
						{
							FUnitAIBossGuard guardUnit = mGuardUnits[i];
							
							TurnUnitInward(guardUnit.Owner);
						}
					}
				}
				
				break;
			
			case BossGuardState.CHARGE_WINDUP:
				
				if (mTimer > 2.0f)
				{
					SetState(BossGuardState.CHARGE);
				}
				
				break;
			
			case BossGuardState.ROTATION:

				// Guards track the player every frame while walking the ring.
				for (int i = 0; i < mGuardUnits.Count; i++)
				{
					FUnitAIBossGuard guardUnit = mGuardUnits[i];
					
					TurnUnitTowardsPlayer(guardUnit.Owner);
				}
				
				// This and each guard's arrival callback both request CHARGE_WINDUP; SetState runs
				// the windup only on the first.
				if (AllGuardsReady())
				{
					SetState(BossGuardState.CHARGE_WINDUP);
				}

				break;
			
			case BossGuardState.FINAL_BATTLE:
				
				if (mTimer > 2.0f && !mFinalBattleStarted)
				{
					if (mGuardUnits.Count > 0)
					{
						// Picks one guard at random to open the final battle; the others then
						// charge in turn through ChargeComplete.
						int targetIndex = FRandom.Generic.RangeInt(0, mGuardUnits.Count - 1);
						
						FUnitAIBossGuard targetUnit = mGuardUnits[targetIndex];
						targetUnit.ChargePlayer();
						
						mFinalBattleStarted = true;
					}
				}
				
				break;
		}
		
		mTimer += deltaTime;
	}
	
	
	/// <summary>
	/// Side effects run only for the listed transitions from the current state, but the new state
	/// is always stored and mTimer always reset, so a repeated request only restarts the timer.
	/// </summary>
	protected void SetState(BossGuardState state)
	{
		switch (state)
		{
			case BossGuardState.IDLE:

				if (mState == BossGuardState.CHARGE)
				{
					BackToPosition();
				}
				
				break;
			
			case BossGuardState.CHARGE:

				if (mState == BossGuardState.CHARGE_WINDUP)
				{
					mAttackedThisCharge = false;
					DoCharge();
				}
				
				break;
			
			case BossGuardState.CHARGE_WINDUP:
				
				// Windup is allowed from ROTATION at any stage, and from IDLE or CHARGE only from
				// stage 1 on.
				if (mState == BossGuardState.ROTATION || (mBossStage >= 1 && (mState == BossGuardState.IDLE || mState == BossGuardState.CHARGE)))
				{
					DoWindup();
				}
				
				break;
			
			case BossGuardState.ROTATION:
				
				if (mState == BossGuardState.IDLE)
				{
					DoRotation();
				}
				
				break;
			
			case BossGuardState.FINAL_BATTLE:
				break;
		}
		
		mState = state;
		mTimer = 0;
	}

	/// <summary>
	/// Gives each guard a full lap of the ring that starts and ends at its own point.
	/// </summary>
	protected void DoRotation()
	{
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			
			if (guardUnit == null) // did one die?  this should never happen, dying units are removed from the list
			{
				continue;
			}
			
			int index = 0;
			int targetIndex = 0;
			
			List<FPoint2> pathPoints = new List<FPoint2>(); 
			
			// Points before the guard's own index are appended in order; from its index on,
			// targetIndex equals that index, so the points are inserted from the front. With four
			// points and Index 2 the list grows p0, p0 p1, p2 p0 p1, p2 p3 p0 p1, and the line
			// below closes it to p2 p3 p0 p1 p2.
			for (int j = 0; j < mPathPoints.Count; j ++)
			{
				FPoint2 point = mPathPoints[j];

				if (index == guardUnit.Index)
				{
					targetIndex = index;
				}
				
				pathPoints.Insert(index - targetIndex, point);

				index ++;
			}
			
			// mPathPoints[guardUnit.Index] requires each Index to be a valid position in the
			// recorded ring.
			pathPoints.Add(mPathPoints[guardUnit.Index]);
			
			FPath path = new FPath();
			path.AddWaypoints(pathPoints);

			guardUnit.StopActions();
			// Every guard's completion callback calls SetState(CHARGE_WINDUP). In stage 0 DoWindup
			// runs only when leaving ROTATION, so the first arrival winds everyone up. Later
			// arrivals only reset mTimer.
			guardUnit.DoMoveToPoint(null, 0, path, false, false, string.Empty, false, (FUnit unit) => 
				{
					SetState(BossGuardState.CHARGE_WINDUP);
				}, null);

			FUnitActionMove moveAction = guardUnit.GetCurrentAction() as FUnitActionMove;
			
			if (moveAction != null)
			{
				// The move action is told not to set the animation.
				moveAction.SetAnimation = false;
			}
		}
	}
	
	/// <summary>
	/// Every guard stops, turns (inward in stage 1, at the player otherwise), blocks movement and
	/// plays the windup; CHARGE follows two seconds later from Update.
	/// </summary>
	protected void DoWindup()
	{
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			guardUnit.StopActions();

			if (mBossStage == 1)
			{
				TurnUnitInward(guardUnit.Owner);
			}
			else
			{
				TurnUnitTowardsPlayer(guardUnit.Owner);
			}
			
			guardUnit.Owner.SetObstructs(true);
			guardUnit.Owner.PlayAnim("ChargeWindUp", true, null, true);
		}
	}
	
	protected void DoCharge()
	{
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			guardUnit.StopActions();
			
			TurnUnitInward(guardUnit.Owner);

			guardUnit.Owner.SetObstructs(true);

			FPoint2 moveOffset = FPoint2.zero;

			// The default target is the centre tile; stages other than 0 and 1 keep it.
			FPoint2 targetPoint = mOwner.TilePosition;
			
			switch (mBossStage)
			{
				case 0:
					
					// Stage 0 charges to the tile next to the centre on the guard's own side: a
					// guard due right gives direction (1,0), and a diagonal (0.71,0.71) rounds to
					// (1,1).
					Vector2 dir = (guardUnit.Owner.Position - mOwner.Position).normalized;
					moveOffset = new FPoint2(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(dir.y));
					
					targetPoint += moveOffset;
					
					break;
				
				case 1:
					
					// Stage 1 charges horizontally to four tiles past the centre on the opposite
					// side: with the centre at x=10, a guard at x=6 gets offset 8 and ends at
					// x=14; a guard at x=14 gets -8 and ends at x=6.
					if (guardUnit.Owner.TilePosition.x < mOwner.TilePosition.x)
					{
						moveOffset.x = mOwner.TilePosition.x + 4 - guardUnit.Owner.TilePosition.x;
					}
					else
					{
						moveOffset.x = mOwner.TilePosition.x - 4 - guardUnit.Owner.TilePosition.x;
					}
					
					targetPoint = guardUnit.Owner.TilePosition + moveOffset;
					
					break;
			}
			
			guardUnit.DoMoveToPoint(targetPoint, 0, false, false, false, "Charge", 12);
		}
	}
	
	public void BackToPosition()
	{
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			guardUnit.StopActions();
			guardUnit.Owner.SetObstructs(false);
			// Each guard walks back to its recorded ring tile; obstruction is off on the way and
			// restored on arrival, when the guard also faces the player.
			guardUnit.DoMoveToPoint(mPathPoints[guardUnit.Index], 0, false, false, true, "Walk", -1.0f, new List<int> { FWorld.Player.ID }, unit => 
				{
					unit.SetObstructs(true);
					TurnUnitTowardsPlayer(unit);
				});
		}
	}

	protected void TurnUnitInward(FUnit unit)
	{
		unit.FacePosition(mOwner.Position);
	}
	
	protected void TurnUnitTowardsPlayer(FUnit unit)
	{
		unit.FacePosition(FWorld.Player.Position);
	}
	
	public override bool ProcessMessage(FUnitMessage m)
	{
		// Messages the base class handles are not seen here; messages with no sender ID or an
		// unknown sender are not handled.
		if (base.ProcessMessage(m))
		{
			return true;
		}
		
		if (m.SenderID < 0)
		{
			return false;
		}
		
		FUnit sender = mOwner.World.GetUnitByID(m.SenderID);
		
		if (sender == null)
		{
			return false;
		}
		
		bool processed = true;
	
		switch (m.Message)
		{
			case "HitPlayer":
				
				// In stage 1 the knockback follows the hitting guard's facing; otherwise it points
				// from the player toward the centre, with strength 0 when the player stands on the
				// centre tile.
				if (mBossStage == 1)
				{
					FWorld.Player.OnAttacked(mOwner, 1, sender.Forward(), 1, true);
				}
				else
				{
					FWorld.Player.OnAttacked(mOwner, 1, mOwner.Position - FWorld.Player.Position, (FWorld.Player.TilePosition == mOwner.TilePosition) ? 0 : 1, true);
							
					// A hit ends a charge early, and the move to IDLE sends the guards home.
					if (mState == BossGuardState.CHARGE)
					{
						SetState(BossGuardState.IDLE);
					}
				}

				break;

			case "ImDed":
			
				// The dead guard leaves the list before the thresholds below are checked.
				if (mGuardUnits.Contains(sender.AI as FUnitAIBossGuard))
				{
					mGuardUnits.Remove(sender.AI as FUnitAIBossGuard);
				}
				
				// Stage changes by remaining count: none left always advances; two or fewer
				// advance only from stage 1; four or fewer advance only from stage 0.
				if (mGuardUnits.Count == 0)
				{
					NextBossStage();
				}
				else if (mGuardUnits.Count <= 2)
				{
					if (mBossStage == 1)
					{
						NextBossStage();
					}
					else
					{
						// In stage 2 the last guard is made invincible, gets its final positioning
						// if not already in final form, and the charge passes to the next guard.
						if (mGuardUnits.Count == 1)
						{
							FUnitAIBossGuard guardUnit = mGuardUnits[0];
							
							if (!guardUnit.FinalForm)
							{
								CompleteFinalStageMove(guardUnit.Owner);
							}
							
							guardUnit.Invincible = true;
						}
						
						ChargeNextGuard(sender);
					}
				}
				else if (mGuardUnits.Count <= 4)
				{
					if (mBossStage == 0)
					{
						NextBossStage();
					}
				}
				
				break;

			case "GuardAttacked":
			
				// The bar shows the summed HP of the guards still alive against the starting
				// total.
				int health = 0;
				
				foreach (FUnitAIBossGuard guardUnit in mGuardUnits)
				{
					health += guardUnit.Owner.HP;
				}
				
				FApp.HUD.PageLegendWorld.SetBossHealth(health, mStartingHealth);
				FApp.HUD.PageLegendWorld.FlashBossHealth();
			
				// A lone guard reaching 1 HP starts the next stage, which ends the fight from
				// stage 2.
				if (mGuardUnits.Count == 1 && health == 1)
				{
					NextBossStage();
				}
				
				break;

			case "ChargeComplete":

				ChargeNextGuard(sender);
				
				break;

			default:
				processed = false;
				break;
		}

		return processed;
	}
	
	/// <summary>
	/// With one guard left it keeps charging; otherwise the first guard that is not the sender
	/// charges, so charges alternate.
	/// </summary>
	protected void ChargeNextGuard(FUnit sender)
	{
		if (mGuardUnits.Count == 1)
		{
			mGuardUnits[0].ChargePlayer();
		}
		else
		{
			FUnitAIBossGuard nextUnit = mGuardUnits.FirstOrDefault(u => u.Owner != sender);
			
			if (nextUnit != null)
			{
				nextUnit.ChargePlayer();
			}
		}
	}
	
	/// <summary>
	/// Called for each guard as it reaches its stage 2 spot, and for the last guard in stage 2; the
	/// final battle begins only on the call that finds every guard ready.
	/// </summary>
	protected void CompleteFinalStageMove(FUnit unit)
	{
		unit.SetObstructs(true);
		TurnUnitTowardsPlayer(unit);
	
		if (!AllGuardsReady())
		{
			return;
		}
		
		mEncounterStarted = true;
		SetState(BossGuardState.FINAL_BATTLE);
		
		FWorld.Player.EnableInput();
		
		for (int i = 0; i < mGuardUnits.Count; i++)
		{
			FUnitAIBossGuard guardUnit = mGuardUnits[i];
			guardUnit.GoToFinalForm();
		}
	}
	
	protected bool AllGuardsReady()
	{
		return mGuardUnits.All(g => g.IsReady);
	}

	
	protected void NextBossStage()
	{
		// mTimer is reset with the stage so the next state's timeout starts fresh.
		mBossStage ++;
		mTimer = 0;
		
		switch (mBossStage)
		{
			case 1:
				
				mEncounterStarted = false;
				
				// Stage 1 moves the player two tiles below the centre and locks input until that
				// move finishes.
				mOwner.World.ForceMovePlayerToPoint(mOwner.TilePosition + new FPoint2(0, -2), false, () => 
					{
						FWorld.Player.EnableInput();
					});
				
				FWorld.Player.EnableInput(false);
				
				// PatrolPoints slots are used from 1 upward, so the list needs at least one more
				// entry than there are guards.
				int guardIndex = 1;
				
				for (int i = 0; i < mGuardUnits.Count; i++)
				{
					FUnitAIBossGuard guardUnit = mGuardUnits[i];
					
					guardUnit.StopActions();
					guardUnit.Owner.SetObstructs(false);
					
					guardUnit.DoMoveToPoint(PatrolPoints[guardIndex], 0, false, false, false, "Walk", -1.0f, null, unit => 
						{
							unit.SetObstructs(true);
							TurnUnitTowardsPlayer(unit);
							
							// The first guard to arrive restarts the state machine, even if others
							// are still walking.
							mEncounterStarted = true;
						});
					
					guardIndex ++;
				}
				
				break;

			case 2:
			
				mEncounterStarted = false;
			
				// Stage 2 moves the player to the centre; input stays locked until
				// CompleteFinalStageMove starts the final battle.
				mOwner.World.ForceMovePlayerToPoint(mOwner.TilePosition, false, null);

				FWorld.Player.EnableInput(false);
				
				guardIndex = 0;
				
				for (int i = 0; i < mGuardUnits.Count; i++)
				{
					FUnitAIBossGuard guardUnit = mGuardUnits[i];
					
					guardUnit.StopActions();
					guardUnit.Owner.SetObstructs(false);
					
					// The first guard goes four tiles right of the centre, every later one four
					// tiles left.
					guardUnit.DoMoveToPoint(mOwner.TilePosition + (guardIndex == 0 ? new FPoint2(4, 0) : new FPoint2(-4, 0)), 0, false, false, false, "Walk", -1.0f, null, unit => 
						{
							// The check is deferred to the next frame after the guard arrives.
							FGameUtil.ExecuteNextFrame(() => 
								{
									CompleteFinalStageMove(unit);
								});
						});
					
					guardIndex ++;
				}

				break;
			
			case 3:
			
				FWorld.Player.EnableInput(false);
				// Stage 3 locks input and plays the exit sequence.
				StartLeave();
				
				break;
		}
	}

	/// <summary>
	/// States of the guards' attack cycle; IDLE and ROTATION are used in stage 0, and FINAL_BATTLE
	/// holds the last stage's alternating charges.
	/// </summary>
	protected enum BossGuardState
	{
		IDLE,
		ROTATION,
		CHARGE,
		CHARGE_WINDUP,
		FINAL_BATTLE,
	}
}
