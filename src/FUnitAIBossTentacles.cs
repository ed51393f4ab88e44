/*
 * Runs a five-stage boss fight in which the boss itself cannot be damaged. Init stages a scripted
 * intro, after which Update spawns eggs near the boss on a timer and re-arms the two bottom
 * tentacle groups once the player is below them. A unit tagged "Emitted" landing on a tile
 * advances the stage. That pauses the fight, plays a hit sequence, clears and repopulates the
 * room, and then resumes or, at stage 5, ends the encounter. mEncounterStarted gates both Update
 * and message handling, so nothing reacts while a cutscene coroutine owns the flow.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;
using BXPCoreUtil;
using Flow.Data;

public class FUnitAIBossTentacles : FUnitAIBase
{
	/// <summary>
	/// Seconds between egg spawns. mSpawnInterval shrinks by cSpawnIntervalMultiplier each stage:
	/// 6.0, 5.4, 4.86, 4.374 and 3.9366 for stages 0 to 4.
	/// </summary>
	protected const float cDefaultSpawnInterval = 6.0f;
	protected float mSpawnInterval = cDefaultSpawnInterval;
	protected const float cSpawnIntervalMultiplier = 0.9f;
	protected const int cTotalStages = 5;

	/// <summary>
	/// Indexed by mBossStage - 1 in SetupBossStage, so only stages 1 to 4 spawn a set; stage 5 ends
	/// the fight instead.
	/// </summary>
	protected static readonly string[][] cSpawnSets =
	{
		new string[] { "VibroGuard", "VibroGuard", "PistolGuard", "PistolGuard" }, // Stage 2
		new string[] { "Trenchcoat", "Trenchcoat", "Wrenchman", "Wrenchman" }, // Stage 3
		new string[] { "Trenchcoat", "VibroGuard2", "Trenchcoat", "VibroGuard2" }, // Stage 4
		new string[] { "Slug", "Slug", "Slug" }, // Stage 5
	};

	/// <summary>
	/// Hits taken so far, from 0 to cTotalStages; it also picks the animation suffix and the spawn
	/// set.
	/// </summary>
	protected int mBossStage;
	protected bool mEncounterStarted;
	protected float mLastSpawnTime;

	/// <summary>
	/// Units sharing the names given in the boss's start data; Update resets them to their straight
	/// state once the player is below all of them.
	/// </summary>
	protected FUnit[] mBottomLeftTentacles;
	protected FUnit[] mBottomRightTentacles;
	protected bool mLeftTentaclesNeedReset;
	protected bool mRightTentaclesNeedReset;

	/// <summary>
	/// mZoomPos is the camera target for the intro and hit sequences; mHitPos is where the last
	/// stage-advancing unit stood and centres the explosion effects.
	/// </summary>
	protected Vector3 mZoomPos;
	protected Vector3 mHitPos;

	public FUnitAIBossTentacles(FUnit owner) : base(owner)
	{
	}

	protected override void Init()
	{
		// Setup only runs when the boss's room is the current one.
		if (mOwner.Room.State != FRoom.RoomStates.Current)
		{
			return;
		}

		base.Init();

		// Where the camera will go during boss encounter
		mZoomPos = mOwner.Position + new Vector3(1, 0);

		CollectImportantUnits();

		// Registers the boss on the tile three columns right of its own tile position.
		mOwner.AddToTile(mOwner.TilePosition + new FPoint2(3, 0));

		// Input stays off through the one-second delay and the whole intro coroutine that Enter
		// starts.
		FGameUtil.DelayExecute(1.0f, Enter);

		mOwner.World.InputEnabled = false;
		mOwner.PlayAnim("Dormant");
	}

	protected void CollectImportantUnits()
	{
		// Collect the stunnable tentacles
		FUnit[] units = null;
		// Both groups are looked up by name strings from start data; an invalid name or a null
		// result leaves the field unchanged.
		string name = mOwner.StartData.GetObjectProperty<string>("BottomLeft_Tentacle");
		if (FCoreUtil.Valid(name))
		{
			units = mOwner.Room.GetUnitsByName(name);
			if (units != null)
			{
				mBottomLeftTentacles = units;
			}
		}
		name = mOwner.StartData.GetObjectProperty<string>("BottomRight_Tentacle");
		if (FCoreUtil.Valid(name))
		{
			units = mOwner.Room.GetUnitsByName(name);
			if (units != null)
			{
				mBottomRightTentacles = units;
			}
		}
	}

	#region Start/Stop Encounter
	protected void Enter()
	{
		mOwner.World.InputEnabled = false;

		FGameUtil.StartCoroutine(DoStartEncounter());
	}

	protected IEnumerator DoStartEncounter()
	{
		// The player is walked to five tiles below the boss and given two seconds to arrive. The
		// intro then takes about 3.25 more seconds before input returns.
		mOwner.World.ForceMovePlayerToPoint(mOwner.TilePosition + new FPoint2(0, -5));

		// Wait for player to get to the point
		yield return new WaitForSeconds(2.0f);

		FWorld.Player.PlayAnim("Hit", false, null, false);
		FWorld.Player.ShowEmote("Surprise", false, -0.5f, 0.5f);

		yield return new WaitForSeconds(0.25f);

		FWorld.Player.SetIdle();

		mOwner.World.ZoomInToPosition(mZoomPos);

		// Wait until zoom is done
		yield return new WaitForSeconds(0.5f);

		mOwner.PlayAnim("Intro", false);
		yield return new WaitForSeconds(1.5f);

		// Make zoom return
		mOwner.World.ZoomOut();

		mOwner.World.BeginBossEncounter(mOwner);

		yield return new WaitForSeconds(1.0f);

		mOwner.World.InputEnabled = true;
		// From here Update starts spawning and ProcessMessage starts reacting.
		mEncounterStarted = true;
	}

	/// <summary>
	/// Final-stage exit: removes every enemy-tagged unit except the boss with a poof, ends the
	/// encounter as won, plays Dying then loops Dead, and lifts the pause set by DoBossHit.
	/// FinishLeave runs two seconds later.
	/// </summary>
	protected void StartLeave()
	{
		// Kill all the enemies in the room
		foreach (FUnit unit in mOwner.Room.Units)
		{
			if (unit == mOwner)
			{
				continue;
			}

			if (unit.IsTag("EnemyCharacter"))
			{
				mOwner.World.RemoveUnit(unit);

				mOwner.World.SpawnEffect("PoofEffect", unit.Position);
			}
		}

		// Play death anim
		mOwner.World.EndBossEncounter(true);
		mOwner.PlayAnim("Dying", false);
		mOwner.QueueAnim("Dead", true);
		mOwner.World.UnPause();
		FGameUtil.DelayExecute(2.0f, FinishLeave);
	}

	/// <summary>
	/// Drops loot, marks the boss dying and non-interactable, then hands control back to the
	/// player.
	/// </summary>
	protected void FinishLeave()
	{
		mOwner.World.ZoomOut();
		mOwner.DoLoot();
		mOwner.Dying = true;

		mOwner.SetNonInteractable();

		mOwner.World.InputEnabled = true;
	}
	#endregion

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		if (!mEncounterStarted)
		{
			return;
		}

		// Measured against world game time. For example, with the last spawn at 10.0 and an
		// interval of 5.4, a spawn fires on the first frame at or after 15.4.
		if (mLastSpawnTime + mSpawnInterval <= mOwner.World.Gametime)
		{
			SpawnSomethingBad();
		}

		// A side is re-armed only when every tentacle's tile row is greater than the player's.
		// Until then the flag keeps this check running each frame.
		if (mRightTentaclesNeedReset && mBottomRightTentacles.Length > 0)
		{
			bool good = mBottomRightTentacles.All(t => t.TilePosition.y > FWorld.Player.TilePosition.y);

			if (good)
			{
				for (int i = 0; i < mBottomRightTentacles.Length; i++)
				{
					FUnit t = mBottomRightTentacles[i];
					t.FullReset();

					t.PlayAnim("Stunned_End", false);
				}

				mRightTentaclesNeedReset = false;
			}
		}

		if (mLeftTentaclesNeedReset && mBottomLeftTentacles.Length > 0)
		{
			bool good = mBottomLeftTentacles.All(t => t.TilePosition.y > FWorld.Player.TilePosition.y);

			if (good)
			{
				for (int i = 0; i < mBottomLeftTentacles.Length; i++)
				{
					FUnit t = mBottomLeftTentacles[i];
					t.FullReset();

					t.PlayAnim("Stunned_End", false);
				}

				mLeftTentaclesNeedReset = false;
			}
		}
	}

	/// <summary>
	/// True only when at least one switch is named and no found switch is off. Names with no unit,
	/// or units without trigger AI, are skipped rather than counted as off.
	/// </summary>
	protected bool AllSwitchesOn()
	{
		string[] switches = mOwner.StartData.GetTriggerUnits();
		if (switches.Length == 0)
		{
			return false;
		}

		for (int i = 0; i < switches.Length; i++)
		{
			string name = switches[i];

			FUnit trigger = mOwner.World.GetUnitByName(name);
			if (trigger == null)
			{
				continue;
			}

			FUnitAITrigger switchAI = trigger.AI as FUnitAITrigger;
			if (switchAI == null)
			{
				continue;
			}

			if (!switchAI.On)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Turns on every named switch that is off. A name with no live unit is spawned from the room's
	/// prototype data, first tried as a unit, then as a door that spawns closed.
	/// </summary>
	protected void ActivateAllSwitches()
	{
		string[] switches = mOwner.StartData.GetTriggerUnits();
		if (switches.Length == 0)
		{
			return;
		}

		for (int i = 0; i < switches.Length; i++)
		{
			string name = switches[i];

			FUnit trigger = mOwner.World.GetUnitByName(name);
			if (trigger == null)
			{
				FProtoUnitStartData unitToAddData = mOwner.Room.ProtoRoom.ProtoUnitStartDatas.FirstOrDefault(d => d.Name == name);
				if (unitToAddData != null)
				{
					mOwner.Room.AddUnit(unitToAddData);
				}
				else
				{
					FProtoDoorStartData doorToAddData = mOwner.Room.ProtoRoom.ProtoDoorStartDatas.FirstOrDefault(d => d.Name == name);
					if (doorToAddData != null)
					{
						doorToAddData.CloseOnSpawn = true;

						mOwner.Room.AddDoor(doorToAddData);
					}
				}

				continue;
			}

			FUnitAITrigger switchAI = trigger.AI as FUnitAITrigger;
			if (switchAI == null)
			{
				continue;
			}

			if (!switchAI.On)
			{
				switchAI.DoTrigger(true);
			}
		}
	}

	/// <summary>
	/// Spawns one egg at a random offset from the boss, with x in the range -5..5 and y in -8..-2.
	/// The point is clamped into the room and snapped to the nearest fully open tile.
	/// </summary>
	protected void SpawnSomethingBad()
	{
		// Find a point near us to spawn at
		FPoint2 spawnPoint = mOwner.TilePosition;
		spawnPoint += new FPoint2(FRandom.Generic.RangeInt(-5, 5), FRandom.Generic.RangeInt(-8, -2));
		spawnPoint = mOwner.Room.ClampPoint(spawnPoint);

		FTile tile = mOwner.Room.GetClosestFullyOpenTile(spawnPoint);
		// With no open tile there is no spawn and no timer reset, so Update retries on the next
		// frame.
		if (tile == null)
		{
			return;
		}

		int unitID = -1;
		FRoom.SpawnUnitResult result = mOwner.World.SpawnUnitAtPosition("BossEgg", tile.Position, out unitID, false);
		if (result == FRoom.SpawnUnitResult.Success)
		{
			FUnit newUnit = mOwner.World.GetUnitByID(unitID);
			if (newUnit != null)
			{
				// The egg is sent the current stage as a string so it can choose its type.
				mOwner.SendMessage(newUnit, "PickEggType", mBossStage.ToString());
			}
		}

		// The timer restarts even when the spawn call fails, so a failed spawn waits a full
		// interval.
		mLastSpawnTime = mOwner.World.Gametime;
		mOwner.PlayAnim("Attack", false);
	}

	/// <summary>
	/// Spawns a named unit with a poof and renames it to the unit name plus a new GUID, so name
	/// lookups don't collide. Enemies come in facing down, already aggroed, unable to leash, and
	/// with a two-second wait queued first.
	/// </summary>
	protected void SpawnUnit(string unitName, FPoint2 position)
	{
		// Find the unit's prototype to get collision check
		FProtoUnit protoUnit = FApp.ProtoUnitManager.GetProtoUnit(unitName);
		// Unknown unit names are ignored.
		if (protoUnit == null)
		{
			return;
		}

		int unitID = -1;
		FRoom.SpawnUnitResult result = mOwner.World.SpawnUnitAtPosition(unitName, position, out unitID, false);
		if (result == FRoom.SpawnUnitResult.Success)
		{
			FUnit newUnit = mOwner.World.GetUnitByID(unitID);
			if (newUnit != null)
			{
				mOwner.World.SpawnEffect("PoofEffect", newUnit.Position);
				newUnit.Rename(unitName + System.Guid.NewGuid());

				FUnitAIEnemy newUnitAI = newUnit.AI as FUnitAIEnemy;
				if (newUnitAI != null)
				{
					newUnit.SetFacing(FAnimEntry.AnimFacing.DOWN, false);
					newUnitAI.SetState(FUnitAIEnemy.EnemyState.AGGROD);
					newUnitAI.CanLeash = false;

					// Add a wait to somewhat prevent enemies from hitting tentacle when they spawn
					newUnitAI.AddAction(
						new FUnitActionWait(mOwner.World.GetNextActionID(), mOwner, 2.0f));
				}
			}
		}
	}

	public override bool ProcessMessage(FUnitMessage m)
	{
		if (base.ProcessMessage(m))
		{
			return true;
		}

		// Messages are refused while a cutscene runs, so a second emitted unit cannot advance the
		// stage twice.
		if (!mEncounterStarted)
		{
			return false;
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

		bool foundMessage = true;
		switch (m.Message)
		{
			case "UnitAddedToTile":
				// An "Emitted"-tagged unit landing on any tile counts as a hit on the boss.
				if (sender.IsTag("Emitted"))
				{
					NextBossStage();
					mHitPos = sender.Position;
				}
				break;
			case "Attacked":
				// Attacks only produce feedback; the boss's stage is not changed by them.
				mOwner.World.SpawnFlyOffText(FLoc.GetString("Immune"), mOwner.Position, new Vector2(0, 50));
				FApp.SoundManager.PlaySoundSet("BossTentacles_Hit");
				break;
			default:
				foundMessage = false;
				break;
		}
		return foundMessage;
	}

	/// <summary>
	/// Both methods set the re-arm flag whatever the argument is.
	/// </summary>
	protected void InitBottomLeft(bool show)
	{
		mLeftTentaclesNeedReset = true;
	}

	protected void InitBottomRight(bool show)
	{
		mRightTentaclesNeedReset = true;
	}

	/// <summary>
	/// Rebuilds the room between stages. It resets AlienEgg units, kills enemies standing on
	/// pressure plates, removes leftover BossEggs, spawns the stage's attackers and three extra
	/// tentacles, flags tentacle re-arming and turns every switch on.
	/// </summary>
	protected void SetupBossStage()
	{
		// Make sure that all tentacles of any side are cleared out
		List<FUnit> unitList = new List<FUnit>(mOwner.Room.Units);
		for (int i = 0; i < unitList.Count; i++)
		{
			FUnit unit = unitList[i];
			if (unit.ProtoUnit.Name == "AlienEgg")
			{
				unit.FullReset();

				mOwner.World.SpawnEffect("PoofEffect", unit.Position);

			}
			else if (unit.ProtoUnit.Name == "PressurePlate")
			{
				FTile tile = mOwner.World.GetTile(unit.TilePosition);
				if (tile != null)
				{
					foreach (FUnit unitOnPlate in tile.Units)
					{
						if (unitOnPlate.IsTag("EnemyCharacter"))
						{
							unitOnPlate.Die();
						}
					}
				}
			}
			else if (unit.ProtoUnit.Name == "BossEgg")
			{
				mOwner.World.RemoveUnit(unit);

				mOwner.World.SpawnEffect("PoofEffect", unit.Position);
			}
		}

		// Initialize which tentacles will be straight and which will be stunned
		bool left = true;
		bool right = true;

		InitBottomLeft(left);
		InitBottomRight(right);

		if (mBossStage > 0 && mBossStage < cTotalStages)
		{
			// For example, stage 1 uses cSpawnSets[0], the four guards.
			string[] toSpawn = cSpawnSets[mBossStage - 1];

			// Spawn some things to attack the player
			for (int i = 0; i < toSpawn.Length; i++)
			{
				// Every attacker aims for the open tile closest to the room's horizontal middle on
				// row Room.Y; the tile is looked up again for each spawn.
				FPoint2 point = new FPoint2(mOwner.Room.X + (mOwner.Room.Width / 2), mOwner.Room.Y);

				FTile tile = mOwner.Room.GetClosestFullyOpenTile(point);
				SpawnUnit(toSpawn[i], tile.Position);
			}

			// Spawn some more tentacles for mercy
			for (int i = 0; i < 3; i++)
			{
				// Find a point near us to spawn at
				FPoint2 spawnPoint = mOwner.Room.GetRandomPoint();
				// The row is clamped to two to six rows below the boss.
				spawnPoint.y = Mathf.Clamp(spawnPoint.y, mOwner.TilePosition.y - 6, mOwner.TilePosition.y - 2);

				FTile tile = mOwner.Room.GetClosestFullyOpenTile(spawnPoint);
				SpawnUnit("Tentacle", tile.Position);
			}
		}

		// For example, stage 2 (even) calls InitBottomRight and stage 3 calls InitBottomLeft; both
		// sides were already flagged above.
		if (mBossStage % 2 == 0)
		{
			InitBottomRight(false);
		}
		else
		{
			InitBottomLeft(false);
		}

		ActivateAllSwitches();
	}

	/// <summary>
	/// Speeds up egg spawning, locks input, and stops Update and message handling until DoBossHit
	/// restarts the encounter.
	/// </summary>
	protected void NextBossStage()
	{
		mBossStage += 1;
		mSpawnInterval *= cSpawnIntervalMultiplier;

		mOwner.World.InputEnabled = false;
		mEncounterStarted = false;

		FGameUtil.StartCoroutine(DoBossHit());
	}

	/// <summary>
	/// Loops small explosions around mHitPos every 0.15 seconds. The explosion sound plays first on
	/// the seventh pass and then every sixth. Only DoBossHit's StopCoroutine ends the loop.
	/// </summary>
	protected IEnumerator DoExplosions()
	{
		int sfxIndex = 0;
		while (true)
		{
			Vector3 explosionPos = new Vector3(FRandom.Generic.RangeFloat(-0.5f, 0.5f), FRandom.Generic.RangeFloat(-0.5f, 0.5f));
			mOwner.World.SpawnEffect("SmallExplosion", mHitPos + explosionPos);

			yield return new WaitForSeconds(0.15f);

			if (sfxIndex >= 6)
			{
				FApp.SoundManager.PlaySoundSet("BossVan_Explode");
				sfxIndex = 0;
			}

			sfxIndex++;
		}
	}

	/// <summary>
	/// After the third hit, for example, healthRemaining is 5 - 3 = 2 and the HUD shows 2 of 5. The
	/// explosions run about three seconds in total.
	/// </summary>
	protected IEnumerator DoBossHit()
	{
		mOwner.World.ZoomInToPosition(mZoomPos);
		mOwner.PlayAnim("Hit", loop: true);

		Coroutine explosionsRoutine = FGameUtil.StartCoroutine(DoExplosions());

		yield return new WaitForSeconds(0.1f);

		// The world stays paused through SetupBossStage until UnPause here or in StartLeave.
		mOwner.World.Pause(true, false);
		int healthRemaining = cTotalStages - mBossStage;
		FApp.HUD.PageLegendWorld.SetBossHealth(healthRemaining, cTotalStages);
		FApp.HUD.PageLegendWorld.FlashBossHealth();

		yield return new WaitForSeconds(2.9f);

		FGameUtil.StopCoroutine(explosionsRoutine);

		// Next stage setup
		SetupBossStage();

		// Zero remaining health, reached at stage 5, ends the fight.
		if (healthRemaining > 0)
		{
			mOwner.World.ZoomInToPosition(new Vector3(mOwner.Room.X + (mOwner.Room.Width / 2), mOwner.Room.Y));
			yield return new WaitForSeconds(2.0f);

			// Player lands badly if he's above tentacles
			if (FWorld.Player.TilePosition.y == mOwner.TilePosition.y)
			{
				FTile pTile = mOwner.Room.GetClosestFullyOpenTile(FWorld.Player.TilePosition - new FPoint2(0, 1));
				FWorld.Player.SetTilePosition(pTile.Position);
			}

			mOwner.World.ZoomOut();
			mOwner.SetIdle();
			// Resetting the spawn time gives the player a full interval before the next egg.
			mLastSpawnTime = mOwner.World.Gametime;
			mOwner.World.InputEnabled = true;
			mEncounterStarted = true;

			mOwner.World.UnPause();
		}
		else
		{
			StartLeave();
		}
	}

	/// <summary>
	/// Appends a two-digit stage number to the boss's main animations; at stage 2, for example,
	/// "Attack" becomes "Attack03". Other names pass through unchanged.
	/// </summary>
	public override string GetAnimName(string anim)
	{
		int animNumber = mBossStage + 1;

		switch (anim)
		{
			case "Intro":
			case "Attack":
			case "Idle":
			case "Hit":
				anim += "0" + animNumber;
				break;
			default:
				break;
		}

		return anim;
	}
}
