/*
 * Runs a side-scrolling chase level in which the player's unit and an opposing vehicle ride across
 * three fixed lanes while the camera scrolls right, two copies of the room sprite leapfrog to make
 * an endless road, and obstacles spawn ahead in random lanes. Init builds the world and
 * LoadSpecialUnits sets up the lanes and both contestants. PostSceneLoad frames the camera and
 * starts an intro that unpauses play. Each FixedUpdate then moves contestants, checks obstacle
 * hits, lets the opponent steer toward the player's lane and picks charge or fire events as its HP
 * drops. Taps move the player one lane, and the level ends through Win, which plays an explosion
 * sequence before EndLevel transitions away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FWorldVanChase : FWorld
{
	/// <summary>
	/// Interval the opponent waits before its next lane check when the player has just left the
	/// lane the opponent shares.
	/// </summary>
	protected const float cTimeBetweenLaneChecksAfterPlayerMove = 1f;

	protected const float cDefaultTimeBetweenLaneChecks = 0.5f;

	protected const float cDefaultMoveSpeed = 7f;

	protected const float cDefaultTimeBetweenVanEvents = 5f;

	/// <summary>
	/// Shared by every non-player contestant; reset to the default each time a lane check runs, so
	/// a longer value set by a player move lasts for one check only.
	/// </summary>
	protected float mTimeBetweenLaneChecks = cDefaultTimeBetweenLaneChecks;

	protected float mCameraHalfWidth;

	protected float mCameraHalfHeight;

	/// <summary>
	/// Set when the player switches lanes and cleared only when a new press begins, so one drag
	/// yields at most one lane change.
	/// </summary>
	protected bool mSwitchedThisDrag;

	/// <summary>
	/// Two copies of the room sprite placed one room width apart; UpdateLanesAndContestants moves
	/// whichever falls behind to the front.
	/// </summary>
	protected List<Transform> mWorldSprites = new List<Transform>();

	/// <summary>
	/// Lane positions from top (index 0) to bottom (index 2); lane membership is decided by exact y
	/// match against these.
	/// </summary>
	protected Vector3[] mLanes = new Vector3[3];

	protected FAnimationController[] mLaneWarningBubbles = new FAnimationController[3];

	protected List<FUnit> mObstacles = new List<FUnit>();

	/// <summary>
	/// Game time at which SpawnObstacle next runs; any value of zero or less turns spawning off.
	/// </summary>
	protected float mNextObstacleSpawn;

	protected int mTimeLimit;

	protected float mTimeRemaining;

	protected string[] mTopObstaclesProtoUnits = new string[0];

	protected string[] mMiddleObstaclesProtoUnits = new string[0];

	protected string[] mBottomObstaclesProtoUnits = new string[0];

	protected float mNextVanEventCheck;

	protected List<string> mPossibleVanEvents = new List<string>();

	/// <summary>
	/// Running charge or fire routine, kept so Win, Lose and ReleaseStuff can stop it.
	/// </summary>
	protected Coroutine mVanEventRoutine;

	protected bool mRaceComplete;

	protected FBikeContestant mPlayerContestant;

	protected FBikeContestant mVanContestant;

	/// <summary>
	/// Built lazily by GetContestantInDirection once both contestants exist.
	/// </summary>
	protected FBikeContestant[] mContestants;

	public static IEnumerator Init(string worldName, FPlayerStartParams startParams = null)
	{
		if (FApp.WorldManager == null)
		{
			yield break;
		}
		FProtoWorld worldToUse = null;
		foreach (KeyValuePair<string, FProtoWorld> kvp in FApp.WorldManager.ProtoWorlds)
		{
			if (string.Equals(kvp.Key, worldName, StringComparison.OrdinalIgnoreCase))
			{
				worldToUse = kvp.Value;
				break;
			}
		}
		if (worldToUse == null)
		{
			yield break;
		}
		GameObject worldGO = new GameObject("LegendWorld_VanChase");
		FWorldVanChase legendWorld = worldGO.AddComponent<FWorldVanChase>();
		// Registered as the current world before the map loads, so anything the load reaches
		// through FApp.World sees this instance.
		FApp.World = legendWorld;
		legendWorld.ProtoWorld = worldToUse;
		legendWorld.mPather = new FPather(legendWorld);
		legendWorld.mPather.SetStopRange(0);
		legendWorld.LoadMap(startParams);
		yield return legendWorld.StartCoroutine(legendWorld.PostSceneLoad());
	}

	public override void Start()
	{
		mFlashShader = Shader.Find("GUI/Text Shader");
		mDefaultShader = Shader.Find("Sprites/Default");
		// The world starts paused; DoChaseIntro unpauses it once the intro is over.
		Pause(true, false);
		// Negative so no obstacle spawns during the intro.
		mNextObstacleSpawn = -1f;
	}

	protected override void LoadSpecialUnits(FPoint2 playerstart)
	{
		base.LoadSpecialUnits(playerstart);
		for (int i = 0; i < mLanes.Length; i++)
		{
			// Lanes are stacked 1.3 units apart downward from the player's start, e.g. a start y
			// of 2 gives lanes at 2, 0.7 and -0.6.
			mLanes[i] = FWorld.Player.Position + Vector3.down * (i * 1.3f);
		}
		for (int j = 0; j < mLaneWarningBubbles.Length; j++)
		{
			// One warning bubble per lane, hidden until an obstacle waits beyond the right edge of
			// the view in that lane.
			mLaneWarningBubbles[j] = SpawnDiscreteAnimation("WarningBubble", 200, "Play");
			mLaneWarningBubbles[j].GO.SetActive(value: false);
			mLaneWarningBubbles[j].GO.transform.position = mLanes[j];
		}
		// Obstacle prototype names are gathered per lane by tag; SpawnObstacleInLane picks among
		// them by lane index.
		mTopObstaclesProtoUnits = (from p in FApp.ProtoUnitManager.GetProtoUnitsWithTag("BikeRaceObstacle_Top")
			select p.Name).ToArray();
		mMiddleObstaclesProtoUnits = (from p in FApp.ProtoUnitManager.GetProtoUnitsWithTag("BikeRaceObstacle_Middle")
			select p.Name).ToArray();
		mBottomObstaclesProtoUnits = (from p in FApp.ProtoUnitManager.GetProtoUnitsWithTag("BikeRaceObstacle_Bottom")
			select p.Name).ToArray();
		if (ProtoWorld.LoadData.ContainsKey("PlayerCharacter"))
		{
			FWorld.Player.ChangeProto(FApp.ProtoUnitManager.GetProtoUnit(ProtoWorld.LoadData["PlayerCharacter"]));
		}
		FWorld.Player.SetFacing(FAnimEntry.AnimFacing.Right);
		FWorld.Player.SetIdle("Walk", force: true);
		mPlayerContestant = new FBikeContestant
		{
			Unit = FWorld.Player,
			MoveSpeed = 7.21f
		};
		string opponentProtoUnit = "BikerDude";
		if (ProtoWorld.LoadData.ContainsKey("OpponentProtoUnit"))
		{
			opponentProtoUnit = ProtoWorld.LoadData["OpponentProtoUnit"];
		}
		FProtoUnitStartData info = new FProtoUnitStartData
		{
			Name = "Opponent",
			ProtoUnit = opponentProtoUnit,
			Position = FPoint2.zero,
			Facing = FAnimEntry.AnimFacing.Right
		};
		int newID = -1;
		if (mCurrentRoom.SpawnUnit(info, out newID) == FRoom.SpawnUnitResult.Success)
		{
			FUnit vanUnit = GetUnitByID(newID);
			vanUnit.SetFacing(FAnimEntry.AnimFacing.Right);
			vanUnit.SetSortingOrder(110);
			mVanContestant = new FBikeContestant
			{
				Unit = vanUnit,
				MoveSpeed = cDefaultMoveSpeed
			};
			Transform vis = mVanContestant.Unit.GO.transform.Find("Vis");
			// The opponent's visual is pushed 2 units left so the intro can slide it into place.
			vis.localPosition = Vector2.left * 2f;
		}
	}

	protected override IEnumerator PostSceneLoad(bool revealWorld = true)
	{
		// The base load is told not to reveal the world; the intro's dimming handles the reveal
		// here.
		yield return StartCoroutine(base.PostSceneLoad(revealWorld: false));
		GameObject world1 = new GameObject("WorldSprite_1");
		world1.transform.parent = mCurrentRoom.transform;
		world1.transform.position = mCurrentRoom.transform.position;
		world1.GetOrCreateComponent<SpriteRenderer>().sprite = mCurrentRoom.RoomSprite.sprite;
		mWorldSprites.Add(world1.transform);
		GameObject world2 = new GameObject("WorldSprite_2");
		world2.transform.parent = mCurrentRoom.transform;
		// The second copy starts one room width to the right so the two sprites cover a continuous
		// strip.
		world2.transform.position = mCurrentRoom.transform.position + Vector3.right * mCurrentRoom.Width;
		world2.GetOrCreateComponent<SpriteRenderer>().sprite = mCurrentRoom.RoomSprite.sprite;
		mWorldSprites.Add(world2.transform);
		FApp.HUD.PageLegendWorld.EnableCharacterSwitching(enable: false);
		FPageLegendWorld.TouchHoldInterval = 0f;
		mCamera.orthographicSize = 3f;
		float cameraHeight = mCamera.orthographicSize * 2f;
		// With orthographic size 3 the view is 6 units tall, and its width follows the screen
		// aspect times the camera's viewport width.
		float cameraWidth = cameraHeight * Futile.Screen.Width / Futile.Screen.Height * mCamera.rect.width;
		mCameraHalfWidth = cameraWidth / 2f;
		mCameraHalfHeight = cameraHeight / 2f;
		Vector3 camPos = mCamera.transform.position;
		// Puts the bottom of the view half a unit below y 0 and the left edge at one view width
		// minus half a unit.
		camPos.y = cameraHeight / 2f - 0.5f;
		camPos.x = cameraWidth + cameraWidth / 2f - 0.5f;
		mCamera.transform.position = camPos;
		Vector3 pos = mPlayerContestant.Unit.Position;
		// Places the player 80% of the way from the left edge to the centre of the view, while the
		// opponent sits 10% in, near the left edge.
		pos.x = Mathf.Lerp(camPos.x - mCameraHalfWidth, camPos.x, 0.8f);
		mPlayerContestant.Unit.GO.transform.position = pos;
		// The player's start lane comes from its y; the opponent is moved onto the same lane so
		// both begin together.
		int startingLane = GetCurrentLane(FWorld.Player);
		mPlayerContestant.CurrentLane = startingLane;
		pos = mVanContestant.Unit.Position;
		pos.x = Mathf.Lerp(camPos.x - mCameraHalfWidth, camPos.x, 0.1f);
		pos.y = mLanes[startingLane].y;
		pos.z = mLanes[startingLane].z;
		mVanContestant.Unit.GO.transform.position = pos;
		mVanContestant.CurrentLane = startingLane;
		mTimeBetweenLaneChecks = cDefaultTimeBetweenLaneChecks;
		InputEnabled = false;
		FGameUtil.StartCoroutine(DoChaseIntro());
	}

	protected IEnumerator DoChaseIntro()
	{
		Transform vis = mVanContestant.Unit.GO.transform.Find("Vis");
		yield return new WaitForSeconds(FWorld.cRoomTransitionTime);
		FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
		FApp.SoundManager.PlaySoundSet("BossVan_Rev");
		Go.to(vis, 0.6f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.BackOut));
		yield return new WaitForSeconds(1.35f);
		FApp.SoundManager.PlaySoundSet("BossVan_Horn");
		BeginBossEncounter(mVanContestant.Unit);
		yield return new WaitForSeconds(FWorld.cRoomTransitionTime);
		mNextObstacleSpawn = Gametime + 1f;
		UnPause();
		InputEnabled = true;
	}

	public override void FixedUpdate()
	{
		if (!Paused)
		{
			// Uses the fixed step rather than frame time so movement and the camera scroll stay in
			// step with physics.
			float deltaTime = Time.fixedDeltaTime;
			mCurrentRoom.DoUpdate(deltaTime);
			// Logic (collisions, lane AI) runs unless logic is paused, and animation and movement
			// run unless animations are paused.
			UpdateLanesAndContestants(deltaTime, mState != FWorld.GameState.LOGIC_PAUSED, mState != FWorld.GameState.ANIM_PAUSED);
			if (State != FWorld.GameState.LOGIC_PAUSED)
			{
				mGametime += deltaTime;
				Go.instance.HandleFWorldUpdate(deltaTime);
				// Spawning only happens when a positive spawn time is set and has passed.
				if (mNextObstacleSpawn > 0f && Gametime > mNextObstacleSpawn)
				{
					SpawnObstacle();
				}
				// Walks backwards because RemoveObstacle can drop entries; obstacles more than 1
				// unit behind the left edge of the view are removed outright.
				for (int i = mObstacles.Count - 1; i >= 0; i--)
				{
					FUnit unit = mObstacles[i];
					if (unit != null && !(unit.GO == null) && unit.GO.transform.position.x < mCamera.transform.position.x - mCameraHalfWidth - 1f)
					{
						RemoveObstacle(unit, null);
					}
				}
				CheckEndConditions();
			}
			FApp.PlayerStats.TotalGameTime += deltaTime;
			mTimeRemaining -= deltaTime;
			if (mState != FWorld.GameState.ANIM_PAUSED)
			{
				UpdateEffects(deltaTime);
				if (!mCameraTweening)
				{
					// Scrolls the camera at 7 units per second unless another tween is moving it.
					mCamera.transform.Translate(Vector3.right * deltaTime * 7f);
				}
			}
		}
	}

	protected void UpdateLanesAndContestants(float deltaTime, bool updateLogic, bool updateAnims)
	{
		// Filled by both UpdateContestant calls, one flag per lane, marking lanes with an obstacle
		// still beyond the right edge of the view.
		bool[] obeastaclesOffScreen = new bool[mLanes.Length];
		UpdateContestant(mPlayerContestant, deltaTime, updateLogic, updateAnims, ref obeastaclesOffScreen);
		UpdateContestant(mVanContestant, deltaTime, updateLogic, updateAnims, ref obeastaclesOffScreen);
		if (!updateAnims)
		{
			return;
		}
		foreach (Transform sprite in mWorldSprites)
		{
			// A sprite whose position lags more than one room width behind the left view edge
			// jumps two widths forward, e.g. with width 20 at x 0 and 20, the one at 0 moves to
			// 40.
			if (sprite.position.x - (mCamera.transform.position.x - mCameraHalfWidth) < -mCurrentRoom.Width)
			{
				sprite.Translate(Vector3.right * mCurrentRoom.Width * 2);
			}
		}
		UpdateLaneWarningBubbles(deltaTime, obeastaclesOffScreen);
	}

	/// <summary>
	/// Moves a contestant forward, resolves obstacle hits in its lane, runs the opponent's
	/// lane-following step and ends any hit shake.
	/// </summary>
	protected void UpdateContestant(FBikeContestant contestant, float deltaTime, bool updateLogic, bool updateAnims, ref bool[] obstaclesOffScreen)
	{
		if (updateAnims)
		{
			contestant.Unit.Update(deltaTime);
		}
		bool alive = contestant.Unit.AliveAndWell;
		if (alive)
		{
			// Looks 0.1 units ahead for the other contestant; if found and this unit can be
			// knocked back, it may not pass it.
			FBikeContestant other = GetContestantInDirection(contestant.Unit, Vector2.right, 0.1f);
			float contestantMoveSpeed = contestant.MoveSpeed;
			float camMoveMaxX = mCamera.transform.position.x;
			if (other != null && !contestant.Unit.ProtoUnit.ImmuneToKnockback)
			{
				contestantMoveSpeed = Mathf.Min(other.MoveSpeed, contestantMoveSpeed);
				camMoveMaxX = other.Unit.Position.x - 1f;
			}
			// New x is the lesser of the normal step and the cap: the camera centre, or 1 unit
			// behind a blocking contestant. E.g. at x 9.9 with speed 7.21, a 0.02 step and the
			// camera at 10, it moves to 10, not 10.044.
			camMoveMaxX = Mathf.Min(contestant.Unit.Position.x + deltaTime * contestantMoveSpeed, camMoveMaxX);
			contestant.Unit.GO.transform.position = new Vector3(camMoveMaxX, contestant.Unit.Position.y, contestant.Unit.Position.z);
		}
		if (!updateLogic || mRaceComplete)
		{
			return;
		}
		for (int i = mObstacles.Count - 1; i >= 0; i--)
		{
			FUnit unit = mObstacles[i];
			int unitLane = GetCurrentLane(unit);
			// Hits use the contestant's CurrentLane field, which changes as soon as a lane switch
			// starts, so a contestant leaving a lane is already safe from that lane's obstacles.
			if (unitLane == contestant.CurrentLane && contestant.Unit.DistanceToUnitEdge(unit) < FUnitAIBase.cMoveTolerance)
			{
				HitContestant(contestant);
				RemoveObstacle(unit, contestant.Unit);
			}
			if (unitLane >= 0 && unit.GO.transform.position.x > mCamera.transform.position.x + mCameraHalfWidth + 1f)
			{
				obstaclesOffScreen[unitLane] = true;
			}
		}
		// Only a non-player contestant that is idle, not stunned by a hit and past its check
		// interval steers toward the player's lane.
		if (contestant.InputEnabled && contestant.State == FBikeContestant.ContestantStates.IDLE && !contestant.Unit.IsPlayer && Gametime > contestant.LastLaneCheck + mTimeBetweenLaneChecks)
		{
			contestant.LastLaneCheck = Gametime;
			mTimeBetweenLaneChecks = cDefaultTimeBetweenLaneChecks;
			if (contestant.CurrentLane != mPlayerContestant.CurrentLane && SwitchLanes(contestant, mPlayerContestant.CurrentLane - contestant.CurrentLane))
			{
				FApp.SoundManager.PlaySoundSet("BossVan_Rev");
				contestant.Unit.PlayAnim("Swerve");
			}
		}
		// While shaking, the visual jitters within 0.1 units; when the time passes it is
		// recentred, the marker reset to -1 and input restored.
		if (Gametime < contestant.ShakeUntilTime)
		{
			contestant.Unit.GO.transform.Find("Vis").localPosition = (Vector3)UnityEngine.Random.insideUnitCircle * 0.1f;
		}
		else if (contestant.ShakeUntilTime > 0f)
		{
			contestant.Unit.GO.transform.Find("Vis").localPosition = Vector2.zero;
			contestant.ShakeUntilTime = -1f;
			contestant.InputEnabled = true;
		}
	}

	protected void HitContestant(FBikeContestant contestant, int damage = 1)
	{
		// Damage is applied even if the contestant is mid-event; an idle van shakes for 1 second
		// and an idle player for 0.3.
		if (contestant == null || contestant.Unit == null)
		{
			return;
		}
		FlashUnit(contestant.Unit);
		if (contestant.State == FBikeContestant.ContestantStates.IDLE)
		{
			contestant.ShakeUntilTime = Gametime + ((!contestant.Unit.IsPlayer) ? 1f : 0.3f);
		}
		else if (contestant.ShakeUntilTime < 0f)
		{
			contestant.ShakeUntilTime = 1f;
		}
		contestant.Unit.SetHP(contestant.Unit.HP - damage);
		// Input stays off until the shake in UpdateContestant ends.
		contestant.InputEnabled = false;
		bool fireFollowup = false;
		FUnitAIBossVan ai = contestant.Unit.AI as FUnitAIBossVan;
		if (ai != null)
		{
			FApp.SoundManager.PlaySoundSet("BossVan_Hit");
			// Damage stages change the van's animation set: HP 7 or below uses index 2, HP 4 or
			// below index 3, and landing exactly on 7 or 4 also queues a transition animation.
			if (contestant.Unit.HP <= 7)
			{
				ai.AnimIndex = 2;
				if (contestant.Unit.HP == 7)
				{
					fireFollowup = true;
				}
				else if (contestant.Unit.HP <= 4)
				{
					ai.AnimIndex = 3;
					if (contestant.Unit.HP == 4)
					{
						fireFollowup = true;
					}
				}
			}
			// The health bar shows HP minus one against the maximum minus one, so it reads empty
			// at HP 1, the point where CheckEndConditions declares a win.
			FApp.HUD.PageLegendWorld.SetBossHealth(contestant.Unit.HP - 1, contestant.Unit.ProtoUnit.Health - 1);
			FApp.HUD.PageLegendWorld.FlashBossHealth();
		}
		contestant.Unit.PlayAnim("Hit");
		if (fireFollowup)
		{
			contestant.Unit.QueueAnim("Transition");
		}
	}

	protected void CheckEndConditions()
	{
		if (mRaceComplete)
		{
			return;
		}
		FUnit van = mVanContestant.Unit;
		// The race is won once the van's HP is 1 or lower.
		if (van.HP <= 1)
		{
			Win();
			mRaceComplete = true;
		}
		else if (mNextVanEventCheck <= Gametime)
		{
			mPossibleVanEvents.Clear();
			float nextVanEventDelay = 1f;
			// Event pool by van HP: above 7 nothing, 7 or below adds Charge, 4 or below adds Fire
			// as well.
			if (van.HP <= 7)
			{
				nextVanEventDelay = 0.8f;
				mPossibleVanEvents.Add("Charge");
				if (van.HP <= 4)
				{
					nextVanEventDelay = 0.5f;
					mPossibleVanEvents.Add("Fire");
				}
			}
			if (mPossibleVanEvents.Count > 0)
			{
				switch (FRandom.Generic.GetRandomElement(mPossibleVanEvents))
				{
				case "Charge":
					mVanEventRoutine = FGameUtil.StartCoroutine(DoVanCharge());
					break;
				case "Fire":
					mVanEventRoutine = FGameUtil.StartCoroutine(DoVanFireGun());
					break;
				}
			}
			// Next check comes after 2 + 5 times the delay: 7 s at full health, 6 s at HP 7 or
			// below, 4.5 s at HP 4 or below.
			mNextVanEventCheck = Gametime + 2f + 5f * nextVanEventDelay;
		}
		if (mRaceComplete)
		{
			mNextObstacleSpawn = -1f;
			// A copy of the list is iterated because removal changes the live list.
			foreach (FUnit unit in new List<FUnit>(mObstacles))
			{
				RemoveUnitImmediate(unit);
			}
		}
	}

	protected IEnumerator DoVanCharge()
	{
		// The lane is captured before the wind-up, so the player can escape by switching lanes
		// during the next 1.6 seconds.
		int vanLane = mVanContestant.CurrentLane;
		if (!IsObstacleInLane(vanLane))
		{
			// Ensures an obstacle is coming down the van's lane during its charge.
			SpawnObstacleInLane(vanLane);
		}
		mVanContestant.Unit.ShowEmote("Anger");
		// Any state other than idle stops the van's lane checks in UpdateContestant.
		mVanContestant.State = FBikeContestant.ContestantStates.CHARGING;
		yield return new WaitForSeconds(1f);
		Transform vis = mVanContestant.Unit.GO.transform.Find("Vis");
		FApp.SoundManager.PlaySoundSet("BossVan_Rev");
		// Slides only the visual forward to one unit short of the player's x; the unit itself
		// stays put.
		Go.to(vis, 0.6f, new GoTweenConfig().localPosition(new Vector3(FWorld.Player.Position.x - vis.position.x - 1f, 0f)).setEaseType(GoEaseType.ExpoIn));
		yield return new WaitForSeconds(0.6f);
		bool hitPlayer = false;
		// Hits the player for 2 if still in the charged lane; otherwise the van misses, is stunned
		// and waits 2 extra seconds before going idle.
		if (vanLane == mPlayerContestant.CurrentLane)
		{
			HitContestant(mPlayerContestant, 2);
			hitPlayer = true;
		}
		else
		{
			mVanContestant.State = FBikeContestant.ContestantStates.STUNNED;
			mVanContestant.Unit.PlayAnim("Stun");
		}
		Go.to(vis, 0.6f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.ExpoInOut));
		yield return new WaitForSeconds(0.6f);
		if (!hitPlayer)
		{
			yield return new WaitForSeconds(2f);
		}
		mVanContestant.State = FBikeContestant.ContestantStates.IDLE;
		mVanEventRoutine = null;
	}

	protected IEnumerator DoVanFireGun()
	{
		mVanContestant.Unit.ShowEmote("Surprise");
		mVanContestant.State = FBikeContestant.ContestantStates.FIRING;
		yield return new WaitForSeconds(1f);
		// After a one-second warning, an attack action against the player is queued on the van's
		// AI.
		mVanContestant.Unit.AI.AddAction(new FUnitActionAttack(GetNextActionID(), mVanContestant.Unit, FWorld.Player, false, "Attack"));
		yield return new WaitForSeconds(1f);
		mVanContestant.State = FBikeContestant.ContestantStates.IDLE;
		mVanEventRoutine = null;
	}

	protected void UpdateLaneWarningBubbles(float deltaTime, bool[] obstaclesOffScreen)
	{
		// A bubble plays its spawn animation only on the frame it turns on, then loops its play
		// animation.
		for (int i = 0; i < obstaclesOffScreen.Length; i++)
		{
			bool wasActive = mLaneWarningBubbles[i].GO.activeInHierarchy;
			bool isNowActive = obstaclesOffScreen[i];
			mLaneWarningBubbles[i].GO.SetActive(obstaclesOffScreen[i]);
			if (!wasActive && isNowActive)
			{
				mLaneWarningBubbles[i].PlayAnim(FAnimDefManager.GetAnimTypeID("Spawn"));
				mLaneWarningBubbles[i].QueueAnim(FAnimDefManager.GetAnimTypeID("Play"), loop: true);
			}
		}
		for (int i = mLaneWarningBubbles.Length - 1; i >= 0; i--)
		{
			mLaneWarningBubbles[i].Update(deltaTime);
			Vector3 bubblePos = mLaneWarningBubbles[i].GO.transform.position;
			// Bubbles are kept half a unit inside the right view edge while their y stays on their
			// lane.
			bubblePos.x = mCamera.transform.position.x + mCameraHalfWidth - 0.5f;
			mLaneWarningBubbles[i].GO.transform.position = bubblePos;
		}
	}

	protected void Win()
	{
		StartCoroutine(DoWin());
	}

	protected IEnumerator DoWin()
	{
		if (mVanEventRoutine != null)
		{
			FGameUtil.StopCoroutine(mVanEventRoutine);
		}
		FBikeContestant van = mVanContestant;
		// A far-off shake end keeps the van shaking, with input off, through the whole sequence.
		van.ShakeUntilTime = Gametime + 200f;
		InputEnabled = false;
		EndBossEncounter(win: true);
		van.Unit.PlayAnim("Hit");
		Go.killAllAbstractTweensWithTarget(van.Unit.GO.transform);
		// Drops the van below the bottom of the view over 7 seconds on a time-scale-independent
		// update.
		Go.to(van.Unit.GO.transform, 7f, new GoTweenConfig().vector3YProp("position", mCamera.transform.position.y - mCameraHalfHeight - 1f).setUpdateType(GoUpdateType.TimeScaleIndependentFixedUpate));
		float blowUpTime = 5f;
		int spawnIndex = 6;
		// About 34 explosions at 0.15 s intervals over 5 seconds; spawnIndex starts at 6 so the
		// first explosion sound plays at once, then every sixth explosion.
		while (blowUpTime > 0f)
		{
			// Random offsets relative to the van: 0 to 1 unit right and up to half a unit up or
			// down.
			Vector2 explosionPos = new Vector3(FRandom.Generic.RangeFloat(0f, 1f), FRandom.Generic.RangeFloat(-0.5f, 0.5f));
			SpawnEffect("SmallExplosion", van.Unit.GO.transform, explosionPos, 200, positionIsRelative: true);
			yield return new WaitForSeconds(0.15f);
			if (spawnIndex >= 6)
			{
				FApp.SoundManager.PlaySoundSet("BossVan_Explode");
				spawnIndex = 0;
			}
			blowUpTime -= 0.15f;
			spawnIndex++;
		}
		// The level ends after the explosions even though the drop tween is still running.
		StartCoroutine(EndLevel());
	}

	protected void Lose()
	{
		if (mVanEventRoutine != null)
		{
			FGameUtil.StopCoroutine(mVanEventRoutine);
		}
		// The player dies and the boss encounter closes as a loss.
		FWorld.Player.Die();
		EndBossEncounter(win: false);
	}

	public override void ReleaseStuff()
	{
		base.ReleaseStuff();
		if (mVanEventRoutine != null)
		{
			FGameUtil.StopCoroutine(mVanEventRoutine);
		}
	}

	protected IEnumerator EndLevel()
	{
		// Switches back to a fixed player character before leaving.
		SetPlayerCharacter("Mike");
		if (ProtoWorld.LoadData.ContainsKey("LeadsTo"))
		{
			string map = ProtoWorld.LoadData["LeadsTo"];
			// LeadsTo must read as a world name and entry point separated by a dot; fewer than two
			// parts logs a warning and the routine stops without a transition.
			string[] split = map.Split('.');
			if (split.Length < 2)
			{
				FLog.UnityWarning("Bike race map has wrong formatting for LeadsTo property. Expected {World Name}.{Entry Name} received : " + map);
				yield break;
			}
			string worldToLeadTo = split[0];
			string startPoint = split[1];
			FPlayerStartParams earlyDropParams = new FPlayerStartParams
			{
				EntryPoint = startPoint
			};
			TryWorldTransition(worldToLeadTo, null, earlyDropParams);
		}
		else
		{
			// With no LeadsTo, the world is torn down instead.
			FApp.DestroyWorld(true);
		}
	}

	public override void LateUpdate()
	{
	}

	public override bool HandleWorldTap(Vector3 screenPos, bool force = false)
	{
		if (!InputEnabled || Paused)
		{
			return false;
		}
		if (FWorld.Player == null || !FWorld.Player.Alive)
		{
			return false;
		}
		// A new press (not forced, not yet a hold) starts a new drag; its release after a hold comes
		// forced, and a hold cancelled off the road comes as a tap that is not forced.
		if (!force && !FApp.HUD.PageLegendWorld.IsHolding)
		{
			mSwitchedThisDrag = false;
		}
		if (mSwitchedThisDrag)
		{
			return false;
		}
		// Finds the lane whose screen y is nearest the touch; newLaneDist holds the best lane's
		// screen y, starting at 20000 so the first lane always wins.
		int playerLane = mPlayerContestant.CurrentLane;
		int laneIndex = 0;
		int newLane = 0;
		float newLaneDist = 20000f;
		Vector3[] lanes = mLanes;
		foreach (Vector3 lane in lanes)
		{
			Vector3 screenTouchPos = mCamera.WorldToScreenPoint(lane);
			if (Mathf.Abs(screenTouchPos.y - screenPos.y) < Mathf.Abs(newLaneDist - screenPos.y))
			{
				newLaneDist = screenTouchPos.y;
				newLane = laneIndex;
			}
			laneIndex++;
		}
		int delta = newLane - playerLane;
		if (delta == 0)
		{
			return false;
		}
		// Moves only one lane toward the touched lane, so tapping the bottom lane from the top
		// lane goes to the middle.
		SwitchLanes(mPlayerContestant, (int)Mathf.Sign(delta));
		// If the opponent shared the lane the player just left, its next check waits a full second
		// so it does not follow at once.
		if (mVanContestant.CurrentLane == playerLane)
		{
			mVanContestant.LastLaneCheck = Gametime;
			mTimeBetweenLaneChecks = cTimeBetweenLaneChecksAfterPlayerMove;
		}
		return false;
	}

	public override bool HandleWorldHold(Vector3 screenPos)
	{
		// Holds do nothing; lane changes come only through taps.
		return false;
	}

	protected bool SwitchLanes(FBikeContestant contestant, int direction, bool checkUnits = true)
	{
		// A contestant not on any lane cannot switch.
		int curLane = contestant.CurrentLane;
		if (curLane == -1)
		{
			return false;
		}
		if (contestant.Unit.IsPlayer)
		{
			mSwitchedThisDrag = true;
		}
		if (checkUnits)
		{
			FBikeContestant other = null;
			// Direction 1 means a higher lane index, which lies lower on screen, so it looks down;
			// otherwise it looks up, 1 unit either way.
			if (direction == 1)
			{
				other = GetContestantInDirection(contestant.Unit, Vector2.down, 1f);
			}
			else
			{
				other = GetContestantInDirection(contestant.Unit, Vector2.up, 1f);
			}
			if (other != null)
			{
				return false;
			}
		}
		// The target is clamped to the lane range, so a switch past the edge lane leaves it
		// unchanged while still returning true.
		curLane = Mathf.Clamp(curLane + direction, 0, mLanes.Length - 1);
		contestant.CurrentLane = curLane;
		Vector3 newPos = contestant.Unit.GO.transform.position;
		newPos.y = mLanes[curLane].y;
		// Earlier position tweens are killed so a new switch does not fight one still in progress.
		Go.killAllAbstractTweensWithTarget(contestant.Unit.GO.transform);
		Go.to(contestant.Unit.GO.transform, 0.25f, new GoTweenConfig().vector3YProp("position", newPos.y).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentFixedUpate));
		return true;
	}

	protected int GetCurrentLane(FUnit unit)
	{
		if (unit == null || unit.GO == null)
		{
			return -1;
		}
		int index = 0;
		Vector3[] lanes = mLanes;
		foreach (Vector3 lane in lanes)
		{
			// Exact y matching means a unit mid-switch between lanes reports -1.
			if (Mathf.Approximately(unit.GO.transform.position.y, lane.y))
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	protected void SpawnObstacle()
	{
		List<int> lanePool = Enumerable.Range(0, mLanes.Length).ToList();
		// Draws lanes from a pool without replacement, so two obstacles in one wave never share a
		// lane.
		int numObstacles = FRandom.Generic.RangeInt(1, 2);
		for (int i = 0; i < numObstacles; i++)
		{
			int lanePoolIndex = FRandom.Generic.RangeInt(0, lanePool.Count - 1);
			int chosenLane = lanePool[lanePoolIndex];
			lanePool.RemoveAt(lanePoolIndex);
			SpawnObstacleInLane(chosenLane);
		}
		FApp.SoundManager.PlaySoundSet("BossVan_ObstacleAhead");
		// Next wave comes 2.5 to 5 seconds later.
		mNextObstacleSpawn = Gametime + FRandom.Generic.RangeFloat(2.5f, 5f);
	}

	protected void SpawnObstacleInLane(int lane)
	{
		// Obstacles appear 10 units beyond the right view edge, which turns on that lane's warning
		// bubble until they scroll into view.
		Vector3 spawnPos = new Vector3(mCamera.transform.position.x + mCameraHalfWidth + 10f, mLanes[lane].y, mLanes[lane].z);
		string finalSpawn = null;
		switch (lane)
		{
		case 0:
			finalSpawn = ((mTopObstaclesProtoUnits != null) ? mTopObstaclesProtoUnits[FRandom.Generic.RangeInt(0, mTopObstaclesProtoUnits.Length - 1)] : null);
			break;
		case 1:
			finalSpawn = ((mMiddleObstaclesProtoUnits != null) ? mMiddleObstaclesProtoUnits[FRandom.Generic.RangeInt(0, mMiddleObstaclesProtoUnits.Length - 1)] : null);
			break;
		case 2:
			finalSpawn = ((mBottomObstaclesProtoUnits != null) ? mBottomObstaclesProtoUnits[FRandom.Generic.RangeInt(0, mBottomObstaclesProtoUnits.Length - 1)] : null);
			break;
		}
		if (finalSpawn == null)
		{
			return;
		}
		int newID = -1;
		// The unit is spawned at the origin and then moved into its lane, since its placement
		// comes from the camera rather than room coordinates.
		if (SpawnUnitAtPosition(finalSpawn, FPoint2.zero, out newID) == FRoom.SpawnUnitResult.Success)
		{
			FUnit unit = GetUnitByID(newID);
			unit.GO.transform.position = spawnPos;
			mObstacles.Add(unit);
		}
	}

	protected void RemoveObstacle(FUnit unit, FUnit hitBy)
	{
		if (!mObstacles.Contains(unit))
		{
			return;
		}
		mObstacles.Remove(unit);
		// With no hitter the obstacle is just removed, as for ones that scrolled off the left
		// edge.
		if (hitBy == null)
		{
			RemoveUnitImmediate(unit);
			return;
		}
		// Parented to the camera so the flight path stays put on screen while the camera scrolls.
		unit.GO.transform.parent = mCamera.transform;
		List<Vector3> splinePositions = new List<Vector3>();
		Vector3 pos = unit.Position;
		splinePositions.Add(pos);
		// Path goes 2 units right and 1 up or down at random, then back left by half the view
		// height plus 2.
		pos += Vector3.right * 2f + (FRandom.Generic.RandBool() ? Vector3.up : Vector3.down);
		splinePositions.Add(pos);
		pos += Vector3.left * (mCameraHalfHeight + 2f);
		splinePositions.Add(pos);
		GoSpline path = new GoSpline(splinePositions);
		Go.to(unit.GO.transform, 0.5f, new GoTweenConfig().positionPath(path).setUpdateType(GoUpdateType.TimeScaleIndependentFixedUpate));
		// Spins 180 degrees alongside the 0.5 s flight and removes the unit when the spin
		// completes.
		Go.to(unit.GO.transform, 0.5f, new GoTweenConfig().localRotation(new Vector3(0f, 0f, 180f), isRelative: true).setEaseType(GoEaseType.Linear).onComplete(delegate
		{
			RemoveUnitImmediate(unit);
		}));
		string effect = "PoofEffect";
		// A player hit shows a poof; any other hitter shows a small explosion.
		if (hitBy != FWorld.Player)
		{
			effect = "SmallExplosion";
		}
		SpawnEffect(effect, unit.Position, 200);
	}

	protected void RemoveUnitImmediate(FUnit unit)
	{
		// Tweens still on the transform are stopped before the unit is removed.
		Go.killAllAbstractTweensWithTarget(unit.GO.transform);
		RemoveUnit(unit, 0f);
	}

	protected bool IsObstacleInLane(int lane)
	{
		foreach (FUnit unit in mObstacles)
		{
			if (GetCurrentLane(unit) == lane)
			{
				return true;
			}
		}
		return false;
	}

	protected FBikeContestant GetContestantInDirection(FUnit unit, Vector2 dir, float distance)
	{
		// Returns null until both contestants exist, then builds the two-entry lookup once.
		if (mPlayerContestant == null || mVanContestant == null)
		{
			return null;
		}
		if (mContestants == null)
		{
			mContestants = new FBikeContestant[2] { mPlayerContestant, mVanContestant };
		}
		// Sweeps a circle of radius 0.5 along the direction and keeps only solid colliders whose
		// centre lies at or ahead along that direction.
		RaycastHit2D[] hits = Physics2D.CircleCastAll(unit.Position, 0.5f, dir, distance);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider == null || hit.collider.gameObject == null || hit.collider.isTrigger)
			{
				continue;
			}
			float rayDot = Vector2.Dot(hit.transform.position - unit.Position, dir);
			if (!(rayDot < 0f))
			{
				FBikeContestant contestant = mContestants.FirstOrDefault((FBikeContestant c) => c.Unit.GO == hit.transform.gameObject);
				if (contestant != null)
				{
					// Non-obstructing contestants and the querying unit itself are skipped, so
					// only the other blocking contestant is returned.
					if (!contestant.Unit.Obstructs || contestant.Unit == unit)
					{
						continue;
					}
					return contestant;
				}
			}
		}
		return null;
	}
}
