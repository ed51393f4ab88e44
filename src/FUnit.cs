/*
 * Represents one placed unit in a room and holds its whole game-side state: prototype, start data,
 * scene object, tile occupancy, animations, combat, doors, loot and messaging. The constructor
 * calls SetStartData, which runs SetProperties. Create must then run to take a pooled GameObject
 * and build the animation controller, and Release hands that GameObject back to the pool. The
 * world calls Update every frame; depending on the world's pause state it advances the AI, the
 * floating loot display, the animation controller and the overlay animation layers. Units talk
 * through SendMessage and ProcessMessage, which can forward to named units, and animation tags
 * come back through FireTag.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Implements IAnimTagResponder; Create registers this unit as its animation controller's tag
/// responder, so tags fired while animating reach FireTag.
/// </summary>
public class FUnit : IAnimTagResponder
{
	/// <summary>
	/// Result of a MoveTowards step. Fail_UnitCollision means the unit still moved, but only as far
	/// as the blocking unit's edge.
	/// </summary>
	public enum FUnitMoveResult
	{
		Success = 0,
		Fail_Generic = 1,
		Fail_UnitCollision = 2,
	}
	
	/// <summary>
	/// HP thresholds for the HUD's low-health display in SetHP. At 3 HP or less the first flag is
	/// set; at 1 HP or less both flags are set.
	/// </summary>
	public	const	int		cLowHP_1						= 3;
	public	const	int		cLowHP_2						= 1;

	/// <summary>
	/// Minimum game time, in seconds, between two footstep sounds while moving.
	/// </summary>
	public	const	float	cTimeBetweenFootsteps			= 0.2f;
	/// <summary>
	/// Seconds after the player really takes a hit during which PlayerCanBeAttacked is false.
	/// During that time further damage is skipped and CheckMove ignores the player.
	/// </summary>
	public	const	float	cAttackedCooldown				= 0.2f;
	/// <summary>
	/// Radius used by the position overload of DistanceToUnitEdge when no radius is given.
	/// </summary>
	public	const	float	cDefaultUnitRadius				= 0.5f;

	/// <summary>
	/// Stays invalid until SetProperties calls SetTilePosition with the start position.
	/// </summary>
	protected	FPoint2					mTilePosition					= FPoint2.invalid;
	protected	FUnitAIBase				mAI;
	/// <summary>
	/// Backing value for Obstructs. SetObstructs also enables or disables the colliders whenever a
	/// GameObject exists.
	/// </summary>
	protected	bool					mObstructs						= true;
	protected	bool					mAlive							= true;
	protected	bool					mDying;
	protected	bool					mLocked;
	protected	bool					mIsDroppedLoot;
	protected	bool					mInteractable					= true;
	protected	bool					mSpawnComplete;
	/// <summary>
	/// Collected units shown floating above this unit. Update moves them each frame and removes
	/// them once their ShowUntil time has passed.
	/// </summary>
	protected	List<FFloatyLoots>		mFloatyLoots					= new List<FFloatyLoots>();
	/// <summary>
	/// Game time of the last hit the player actually took; PlayerCanBeAttacked reads it.
	/// </summary>
	protected	float					mLastTimeAttacked;

	protected	FAnimationController	mAnimController;
	/// <summary>
	/// Price for this placement, taken from start data. When it is not positive, GetPurchasePrice
	/// uses the prototype's price instead.
	/// </summary>
	protected	int						mPurchasePrice;

	/// <summary>
	/// The first non-trigger CircleCollider2D on the GameObject, found in Create. CenterPoint and
	/// the edge distance checks use it.
	/// </summary>
	protected	CircleCollider2D		mCollider;
	protected	FAnimationController	mCurrentEmote;
	protected	Vector2					mCurrentEmoteOffset;

	protected	int						mHP;

	public		FProtoWeapon			Weapon;

	/// <summary>
	/// IDs of the units whose signals currently count towards opening this unit; Trigger maintains
	/// the list.
	/// </summary>
	protected	List<int>				mTriggeringUnits				= new List<int>();
	/// <summary>
	/// Tiles this unit is registered on, so RemoveFromTile can take it off each of them again.
	/// </summary>
	protected	List<FTile>				mTilesOccupying					= new List<FTile>();

	protected	FLoopingSoundHelper		mLoopingSoundHelper;

	/// <summary>
	/// -1 means no cap. Any other value caps the damage of one hit in OnAttacked before the damage
	/// modifier is applied.
	/// </summary>
	public		int						MaxDamageTakenPerHit			= -1;
	public		FAnimEntry.AnimFacing	Facing							= FAnimEntry.AnimFacing.West;
	
	public		int						ID								{ get; protected set; }
	public		string					Name							{ get; protected set; }
	public		string					LogName							{ get { return ID + ":" + ProtoUnit.Name; } }
	public		FWorld					World							{ get; protected set; }
	public		FRoom					Room							{ get; protected set; }
	public		bool					IsPlayer						{ get; set; }

	public		FProtoUnit				ProtoUnit						{ get; protected set; }
	public		GameObject				GO								{ get; protected set; }

	public		string					ProtoCollectibleName			{ get; set; }

	public		FPoint2					TilePosition					{ get { return mTilePosition; } }
	public		Vector3					Position						{ get { return this.GetPosition(); } }
	public		FUnitAIBase				AI								{ get { return mAI; } }

	public		bool					Obstructs						{ get { return mObstructs; } set { SetObstructs(value); } }
	/// <summary>
	/// A door whose start data is door data and that no longer obstructs counts as gone, unless it
	/// is tagged KeepAliveAfterOpen. Any other unit is alive and well when it is alive and not
	/// dying.
	/// </summary>
	public		bool					AliveAndWell					{ get { if(StartData is FProtoDoorStartData && !Obstructs && !IsTag("KeepAliveAfterOpen")) { return false; } return Alive && !Dying; } }
	/// <summary>
	/// A prototype with zero health counts as alive whatever mAlive holds.
	/// </summary>
	public		bool					Alive							{ get { return ProtoUnit.Health == 0 || mAlive; } set { SetAlive(value); } }
	public		bool					Dying							{ get { return mDying; } set { mDying = value; } }
	public		bool					Locked							{ get { return mLocked; } set { this.SetDoorLocked(value); } }
	protected	bool					IsDroppedLoot					{ get { return mIsDroppedLoot; } }
	public		bool					SpawnComplete					{ get { return mSpawnComplete; } }
	public		bool					Interactable					{ get { return mInteractable; } set { mInteractable = value; } }

	public		FAnimationController	AnimController					{ get { return mAnimController; } }
	public		bool					Visible							{ get { return GO != null && GO.activeInHierarchy; } }

	public		int						PurchasePrice					{ get { return this.GetPurchasePrice(); } }

	public		CircleCollider2D		Collider						{ get { return mCollider; } }
	public		Vector3					CenterPoint						{ get { return mCollider != null ? mCollider.bounds.center : Vector3.zero; } }

	/// <summary>
	/// A unit without AI always accepts input.
	/// </summary>
	public		bool					InputEnabled					{ get { return AI == null || AI.InputEnabled; } }
	public		bool					IsOnScreen						{ get { return World == null ? false : World.IsUnitOnScreen(this); } }

	/// <summary>
	/// Prototype speed times the prototype's speed modifier; 1 when no prototype is set.
	/// </summary>
	public		float					Speed							{ get { return ProtoUnit == null ? 1f : ProtoUnit.Speed * SpeedModifier; } }
	public		float					DamageTakenModifier				{ get { return ProtoUnit == null ? 1f : ProtoUnit.DamageTakenModifier; } }
	public		float					SpeedModifier					{ get { return ProtoUnit == null ? 1f : ProtoUnit.SpeedModifier; } }

	public		FPoint2					LastTilePosition				{ get; protected set; }
	public		Vector2					LastTilePositionVector			{ get { return new Vector2(LastTilePosition.x,LastTilePosition.y); } }

	/// <summary>
	/// True once more than cAttackedCooldown seconds have passed since the last counted hit. For
	/// example, after a hit at 10.0 a new hit counts only after 10.2.
	/// </summary>
	public		bool					PlayerCanBeAttacked				{ get { return World.Gametime > mLastTimeAttacked + cAttackedCooldown; } }

	public		int						HP								{ get { return mHP; } set { this.SetHP(value); } }

	public		FProtoUnitStartData		StartData						{ get; protected set; }
	
	/// <summary>
	/// Read from the AI's current action. This is null unless that action is an attack, and then it
	/// is the unit looked up by the attack's target ID. AI must not be null here.
	/// </summary>
	public		FUnit					AttackTarget					{ get { FUnitActionAttack a = AI.GetCurrentAction() as FUnitActionAttack; if(a == null) { return null; } return World.GetUnitByID(a.TargetID); } }
	/// <summary>
	/// The tile to attack. It is used only when the current attack action has no live target unit;
	/// otherwise it is invalid, and it is also invalid when there is no attack action.
	/// </summary>
	public		FPoint2					AttackPosition					{ get { FUnitActionAttack a = AI.GetCurrentAction() as FUnitActionAttack; if(a == null) { return FPoint2.invalid; } if(AttackTarget != null) { return FPoint2.invalid; } return a.TargetTile; } }

	public		FLoopingSoundHelper		LoopingSoundHelper				{ get { return mLoopingSoundHelper; } }

	public		FUnitAttackDesc			LastAttack						{ get { return mLastAttack; } }
	/// <summary>
	/// The last attack this unit received, written in OnAttacked.
	/// </summary>
	protected	FUnitAttackDesc			mLastAttack;
	/// <summary>
	/// The last attack this unit made. Attack checks it for the weapon cooldown, and Create clears
	/// it so a recreated unit can attack at once.
	/// </summary>
	protected	FUnitAttackDesc			mMyLastAttack;

	/// <summary>
	/// Empty when no player stats exist. Otherwise it is the stored mUniqueID, or an identifier
	/// that player stats compute for this unit.
	/// </summary>
	public		string					UniqueID						{ get { if(FApp.PlayerStats == null) { return string.Empty; } return mUniqueID ?? FApp.PlayerStats.GetUnitIdentifier(this); } }
	
	/// <summary>
	/// Tile type of the tile most recently entered. It is added after the prototype name to pick
	/// the footstep sound set.
	/// </summary>
	protected	string					mCurrentTileType				= "Tile";

	/// <summary>
	/// Overlay animation controllers keyed "animDef_animName|id". AddAnimationLayer creates the
	/// dictionary on first use.
	/// </summary>
	protected	Dictionary<string, FAnimationController>	mAnimLayers	= null;
	/// <summary>
	/// The sorting order last passed to SetSortingOrder; it is applied again each time a layer is
	/// added.
	/// </summary>
	protected	int						mBaseSortingOrder;
	/// <summary>
	/// Layers that finished during the previous frame. Update removes them before it walks the
	/// dictionary, because the dictionary cannot change during its own foreach.
	/// </summary>
	protected	List<FAnimationController>					mAnimLayersToRemove					= new List<FAnimationController>();

	protected	FAnimationController	mCountdownAnim;
	private		int						mNextAnimID						= 0;

	protected	string					mUniqueID;
	
	/// <summary>
	/// The raised world position that SetUINodePosition last converted to screen space.
	/// </summary>
	protected	Vector3					mLastUINodePosition				= Vector3.zero;
	protected	float					mLastFootstepTime				= 0f;

	protected	string					mIdleAnim						= "Idle";
	protected	bool					mShowTileVisibility				= false;

	protected	FNode					mUINode;
	protected	FLabelDropshadow		mPurchasePriceLabel;
	/// <summary>
	/// Size in UI units of the node that holds the price label.
	/// </summary>
	protected	Vector3					mUINodeSize						= new Vector3(96, 96, 0f);

	/// <summary>
	/// Set when spawning is over, either at once or when the drop tween ends. The next Update that
	/// is not logic-paused calls SpawnCompleted and clears the flag, so the call always happens on
	/// the update path.
	/// </summary>
	protected	bool					mCallSpawnCompleted;
	/// <summary>
	/// Cached IDs of the units that receive forwarded messages. TryGetForwardUnits fills it on
	/// first use from the ForwardMessagesTo property.
	/// </summary>
	protected	int[]					mUnitsToForwardMessages;
   
	/// <summary>
	/// Leaves the unit without start data. SetStartData must run before any member that reads
	/// ProtoUnit or StartData is used.
	/// </summary>
	public FUnit()
	{
	}
	
	/// <summary>
	/// Room and World must be set before SetStartData, because SetProperties reads both of them.
	/// </summary>
	public FUnit(FRoom room, FProtoUnitStartData pusd, int newID)
	{
		this.Room		= room;
		this.World		= room.World;
		this.ID			= newID;

		this.SetStartData(pusd);
	}

	/// <summary>
	/// Writes the unit's state to the log. Tags are printed six per line. Detail lines use the
	/// indent twice, because increment holds the same text as indention.
	/// </summary>
	public void Dump(string indention)
	{
		string increment = indention;
		string isPlayer = string.Empty;
		if(this.IsPlayer) { isPlayer = " (PLAYER)"; }
		FLog.Log(indention + "[" + this.ID.ToString("D04") + "]: Name='" + this.Name + "', " + ProtoUnit.Name + isPlayer + ", TilePos=" + mTilePosition + ".");
		FLog.Log(indention + increment + "Alive=" + this.Alive + ", Dying=" + this.Dying + ", Locked=" + this.Locked);
		string tags = string.Empty;
		int i = 0;
		foreach(int tagID in this.ProtoUnit.Tags)
		{
			if(i > 0)
			{
				tags += ", ";
			}
			tags += FTagManager.GetTagName(tagID);
			i++;

			if(i > 5)
			{
				FLog.Log(indention + increment + "Tags=" + tags);
				tags = string.Empty;
				i = 0;
			}
		}

		// Prints the tags left over. When the tag count was a multiple of six, i is 0 here and
		// nothing more is printed.
		if(i > 0)
		{
			FLog.Log(indention + increment + "Tags=" + tags);
		}

		if(mAI == null)
		{
			FLog.Log(indention + "No AI.");
		}
		else
		{
			FLog.Log(indention + "AI: " + this.mAI.Actions.Count + " actions, Spawn=" + this.mAI.SpawnPoint + ", PatrolPoints=" + this.mAI.PatrolPoints.Count + ".");
		}
	}

	public void Log(string text)
	{
		FLog.Log(this.LogName + "::" + text);
	}

	/// <summary>
	/// Replaces the AI. The old AI is stopped and released first. The new one is built by
	/// reflection from "FUnitAI" + aiType, with this unit as its constructor argument.
	/// </summary>
	public void SetAI(string aiType)
	{
		if(mAI != null)
		{
			mAI.StopActions();
			mAI.ReleaseStuff();
			mAI = null;
		}

		// Type.GetType with a name that has no assembly part searches only the calling assembly
		// and the core library. So the AI class must live there, with no namespace.
		Type t = Type.GetType("FUnitAI" + aiType);
		if(t != null)
		{
			mAI = (FUnitAIBase)Activator.CreateInstance(t, this);
		}
		else if(aiType == "None")
		{
			Obstructs = false;
		}
		else
		{
			mAI = new FUnitAIBase(this);
		}
	}
	
	public bool IsTag(int id)
	{
		return ProtoUnit.IsTag(id);
	}
	
	public bool IsTag(string tag)
	{
		return ProtoUnit.IsTag(tag);
	}
	
	/// <summary>
	/// Rebuilds the properties from the current start data and recreates the visuals in the room.
	/// It returns silently when the prototype, the start data, the room or the room's object is
	/// missing.
	/// </summary>
	public void FullReset()
	{
		if(ProtoUnit == null || StartData == null || Room == null || Room.gameObject == null) { return; }

		this.SetProperties();

		this.Create(this.Room.gameObject);
	}

	public void SetStartData(FProtoUnitStartData pusd)
	{
		this.StartData = pusd;
		this.SetProperties();
	}

	/// <summary>
	/// Copies everything from StartData and its prototype. ProtoUnit is assigned first because the
	/// lines after it read Obstructs, Health and the weapon from it.
	/// </summary>
	protected void SetProperties()
	{
		Name					= StartData.Name;
		ProtoUnit				= StartData.GetProtoUnit;
		Obstructs				= ProtoUnit.Obstructs;
		ProtoCollectibleName	= StartData.ProtoCollectible;
		mPurchasePrice			= StartData.PurchasePrice;

		mIdleAnim				= "Idle";

		mHP						= ProtoUnit.Health;
		SyncWeaponWithProto();

		// A facing of None is resolved once and written back into StartData, so later resets keep
		// the same facing. Attackable units get a random facing from RangeInt(1, 4); all others
		// face South.
		if(StartData.Facing == FAnimEntry.AnimFacing.None)
		{
			if(IsTag("Attackable"))
			{
				StartData.Facing = (FAnimEntry.AnimFacing)FRandom.Generic.RangeInt(1, 4);
			}
			else
			{
				StartData.Facing = FAnimEntry.AnimFacing.South;
			}
		}
		Facing = StartData.Facing;

		mLoopingSoundHelper = new FLoopingSoundHelper();

		// Door data sets the lock state, which also switches the idle animation to Idle_Locked.
		FProtoDoorStartData pdsd = StartData as FProtoDoorStartData;
		if(pdsd != null)
		{
			SetDoorLocked(pdsd.Locked);
		}

		FProtoDroppedLootStartData pdlsd = StartData as FProtoDroppedLootStartData;
		if(pdlsd != null)
		{
			mIsDroppedLoot = pdlsd.IsDroppedLoot;
		}

		// Registers the unit on its start tile. force is false, so the GameObject is not moved.
		SetTilePosition(this.StartData.Position, false);

		SetAI(ProtoUnit.AIType);
		// With patrol points, the start position becomes patrol point 0. Each named point that the
		// room's prototype resolves follows it, and names that do not resolve are skipped.
		if(mAI != null && StartData.PatrolPoints.Count > 0 && Room != null)
		{
			mAI.PatrolPoints.Add(StartData.Position);

			for(int i = 0; i < StartData.PatrolPoints.Count; i++)
			{
				FPointData pd = Room.ProtoRoom.GetPointData(StartData.PatrolPoints[i]);
				if(pd != null)
				{
					mAI.PatrolPoints.Add(pd.Position);
				}
			}
		}

		// Records the world and room this unit lives in. World is read without a null check, so it
		// must be set by now.
		StartData.World = World.ProtoWorld.Name;
		StartData.Room = (Room != null)? Room.Name : "RoomUnknown";
	}

	public void Rename(string name)
	{
		this.Name = name;
	}

	/// <summary>
	/// Takes the weapon from the prototype, replacing any weapon set earlier through SetWeapon.
	/// </summary>
	public void SyncWeaponWithProto()
	{
		Weapon	= ProtoUnit.GetProtoWeapon();
	}

	/// <summary>
	/// If the price node is on stage it is unparented; then it is disposed and the label reference
	/// dropped, so that CreateUINode builds both again.
	/// </summary>
	public void ReleaseUI()
	{
		if(mUINode != null)
		{
			if(mUINode.OnStage)
			{
				FLog.Log("Unit.ReleaseUI: " + LogName + " has a node, it's on stage, Unparenting it.");
				mUINode.Unparent();
			}
			else
			{
				FLog.Log("Unit.ReleaseUI: " + LogName + " has a node, but it's not on stage.");
			}
			mUINode.Dispose();
			mUINode				= null;
			mPurchasePriceLabel	= null;
		}
	}

	/// <summary>
	/// Adds the existing price node to the world's render stage or takes it off, without rebuilding
	/// it. It does nothing when no node was created.
	/// </summary>
	public void ShowUINode(bool show)
	{
		if(mUINode == null) { return; }

		if(show)
		{
			if(!mUINode.OnStage)
			{
				mUINode.SetParent(World.RenderStage);
			}
		}
		else
		{
			if(mUINode.OnStage)
			{
				mUINode.Unparent();
			}
		}
	}

	/// <summary>
	/// Tears the unit down: UI, AI actions and looping sounds are stopped, the price colour handler
	/// is unsubscribed, and the GameObject goes back to the prefab pool.
	/// </summary>
	public void Release()
	{
		this.ReleaseUI();

		if(mAI != null)
		{
			mAI.ReleaseStuff();
			mAI.StopActions();
		}

		LoopingSoundHelper.StopAllLoopingSounds();

		// Removing a handler that was never added leaves the delegate unchanged, so this also runs
		// for units that have no price.
		FApp.PlayerStats.StatsUpdatedAction -= UpdatePlayerState;

		if(this.GO != null)
		{
			FApp.PrefabPool.ReleaseObject(this.GO);
		}
	}

	/// <summary>
	/// Builds or refreshes the scene object for the current prototype. A pooled GameObject is taken
	/// only on the first call and reused on later ones. Each call resets position, scale, tint,
	/// collider, animation controller and shadow. Dropped loot either arcs out from the tile it
	/// came from or goes straight to the player. The method ends by applying obstruction again,
	/// showing the unit, playing idle and creating a price label if one is needed.
	/// </summary>
	public void Create(GameObject roomGO)
	{
		if(ProtoUnit == null)
		{
			return;
		}

		if(GO == null)
		{
			GO = FApp.PrefabPool.GetObject(this.ProtoUnit.PrefabName);

			// The shadow child is destroyed only when a new GameObject is taken, since later calls
			// reuse the same object.
			if(IsTag("NoShadow"))
			{
				Transform shadowTransform = GO.transform.Find("Shadow");
				if(shadowTransform != null)
				{
					GameObject.Destroy(shadowTransform.gameObject);
				}
			}
		}

		GO.name = ID.ToString();
		GO.transform.position		= new Vector3(mTilePosition.x, mTilePosition.y, 0.0f);
		GO.transform.localScale		= Vector3.one;

		World.ResetUnitShader(this);
		SetColor(World.BaseTileTint);

		// Overlay layers and this unit's outgoing attack cooldown are reset, so a recreated unit
		// can attack at once.
		RemoveAnimationLayers();
		mMyLastAttack			= null;
		mLastTimeAttacked		= 0f;
		
		// Trigger colliders are skipped; the first solid collider becomes Collider.
		foreach(CircleCollider2D component in GO.GetComponents<CircleCollider2D>())
		{
			if(!component.isTrigger)
			{
				mCollider = component;
				break;
			}
		}
		
		FAnimDef animDef = FAnimDefManager.GetAnimDef(this.ProtoUnit.VisualName);
		// Without an animation definition the unit is hidden and gets no animation controller.
		// Through SetVisible this also takes it off its tile.
		if(animDef == null)
		{
			this.SetVisible(false);
			FLog.Warning("No anim def for ProtoUnit '" + ProtoUnit.Name + "' found, VisualName='" + ProtoUnit.VisualName + "'.");
			return;
		}

		// A prefab without a Vis child stops here. By then the collider has been found, but the
		// unit has not been shown.
		Transform visTransform = GO.transform.Find("Vis");
		if(visTransform == null)
		{
			return;
		}
		
		string visualName	= ProtoUnit.VisualName;

		// The controller survives recreation. It is only pointed at the new visual object,
		// animation definition and name.
		if(mAnimController == null)
		{
			mAnimController = new FAnimationController(visualName, animDef, visTransform.gameObject);
			mAnimController.TagResponder = this;
		}
		else
		{
			mAnimController.GO			= visTransform.gameObject;
			mAnimController.UnitName	= visualName;
			mAnimController.AnimDef		= animDef;
		}
		mAnimController.Facing = Facing;

		Transform shadowTrans = GO.transform.Find("Shadow");
		if(shadowTrans != null)
		{
			shadowTrans.gameObject.SetActive(true);
		}
		
		if(IsDroppedLoot)
		{
			// Drops that persist get a fresh GUID as their name when theirs is not valid, before
			// player stats record them.
			if(IsTag("SpawnPersists"))
			{
				if(!StartData.Name.Valid())
				{
					StartData.Name = Guid.NewGuid().ToString();
				}
				FApp.PlayerStats.AddSpawnedUnit(StartData);
			}

			PlaySoundSet(ProtoUnit.Name + "_Spawn");

			FPoint2 animStartTile = TilePosition;
			bool doFromAnim = true;
			FProtoDroppedLootStartData pdlsd = StartData as FProtoDroppedLootStartData;
			if(pdlsd != null)
			{
				// Loot that carries a collectible (and is not tagged DontSpawnOnPlayer), or loot
				// marked for auto-award, stays at zero scale and skips the arc. It marks spawning
				// as complete and tells the player it has arrived.
				if((ProtoCollectibleName.Valid() && !IsTag("DontSpawnOnPlayer")) || pdlsd.AutoAwardToPlayer)
				{
					GO.transform.localScale = Vector3.zero;
					doFromAnim = false;

					mCallSpawnCompleted = true;

					FWorld.Player.SendMessage(this, "UnitAddedToTile");
				}
				else
				{
					// Otherwise the arc starts from the tile the loot was dropped from, when that
					// tile is known.
					if(pdlsd.PositionSpawnedFrom != FPoint2.invalid)
					{
						animStartTile = pdlsd.PositionSpawnedFrom;
					}
				}
			}

			if(doFromAnim)
			{
				GO.transform.localScale = Vector3.zero;

				// A spline with three points that bends one unit above the midpoint. For example,
				// from (2, 2) to (4, 2) it passes through (3, 3).
				List<Vector3> points = new List<Vector3>();
				Vector2 animStart = new Vector2(animStartTile.x, animStartTile.y);
				points.Add(animStart);
				points.Add(Vector3.Lerp(animStart, Position, 0.5f) + Vector3.up * 1f);
				points.Add(Position);
				GoSpline s = new GoSpline(points);
				// The 0.4 s path tween marks spawning as complete when it ends. The 0.25 s scale
				// tween grows the loot from zero with BackOut easing.
				Go.to(GO.transform, 0.4f, new GoTweenConfig().positionPath(s).onComplete((tween) => 
				                                                                        {
					mCallSpawnCompleted = true;
				}).setUpdateType(GoUpdateType.Update));
				Go.to(GO.transform, 0.25f, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.Update));
			}

			// A dropped unit that has enemy AI starts aggroed.
			if(AI != null)
			{
				FUnitAIEnemy aiEnemy = AI as FUnitAIEnemy;
				if(aiEnemy != null)
				{
					aiEnemy.SetState(FUnitAIEnemy.EnemyState.AGGROD);
				}
			}
		}
		else
		{
			// Units that are not dropped loot complete their spawn on the next Update.
			mCallSpawnCompleted = true;
		}

		mTriggeringUnits.Clear();

		Interactable = true;

		// Applying the stored flag again pushes it onto the colliders of what may be a new
		// GameObject.
		SetObstructs(mObstructs);
		SetVisible(true);

		SetIdle();

		// Units with a price get a label, unless their reveal is a fanfare.
		if(this.PurchasePrice > 0 && !StartData.IsFanfareReveal)
		{
			CreateUINode();
		}
	}
	
	/// <summary>
	/// Builds or reuses the price node on the world's render stage and a drop-shadow price label
	/// inside it, then places the node above the unit.
	/// </summary>
	protected void CreateUINode()
	{
		if(ProtoUnit == null)
		{
			return;
		}

		// Aspect ratio scaling.
		const float targetAspect	= 4f / 3f; // our aspect
		float currentAspect			= Futile.Screen.Width / Futile.Screen.Height; // current device aspect
		// The label scale makes up for screens that differ from 4:3. For example, with a current
		// aspect of 16/9 the ratio is (4/3)/(16/9) = 0.75.
		float aspectScaleRatio		= targetAspect / currentAspect;

		if(mUINode == null)
		{
			mUINode = new FNode("UINode" + this.ToString());
		}
		mUINode.SetParent(FApp.World.RenderStage);
		mUINode.DockInside(FApp.World.RenderStage, FNode.InnerDock.Center, mUINodeSize, 0f, 0f);

		if(this.PurchasePrice > 0)
		{
			if(mPurchasePriceLabel == null)
			{
				mPurchasePriceLabel				= new FLabelDropshadow(Name + ".PurchasePrice", "DefaultStyle", string.Empty, 48f);
			}
			mPurchasePriceLabel.Scale			= aspectScaleRatio;
			mPurchasePriceLabel.SetParent(mUINode);
			mPurchasePriceLabel.DockInside(mUINode, FNode.InnerDock.Center, mUINodeSize, 0, 0);
			mPurchasePriceLabel.Text			= this.PurchasePrice.ToString();

			// Subscribes to stats updates so the label colour follows the coin count, then applies
			// the current state at once.
			FApp.PlayerStats.StatsUpdatedAction	+= UpdatePlayerState;
			UpdatePlayerState(FApp.PlayerStats.CurrentPlayerState);
		}

		SyncUINode(Position, true);
	}

	/// <summary>
	/// Black when the player has at least the price in coins, red otherwise. For example, a price
	/// of 50 with 49 coins shows red.
	/// </summary>
	protected void UpdatePlayerState(FPlayerState state)
	{
		if(mPurchasePriceLabel == null) { return; }
		if(this.PurchasePrice <= 0) { return; }

		mPurchasePriceLabel.SetTextColor(state.Coins >= PurchasePrice ? Color.black : Color.red, Color.gray);
	}

	public void SyncUINode(bool force)
	{
		SyncUINode(Position, force);
	}

	public void SyncUINode(Vector3 position, bool force)
	{
		if(mUINode == null || ProtoUnit == null) { return; }
		UpdateUINodePosition(position, force);
	}

	/// <summary>
	/// Unforced calls skip a position that is equal or epsilon-equal to the stored one. Forced
	/// calls always place the node and also mark its tree dirty.
	/// </summary>
	protected void UpdateUINodePosition(Vector3 position, bool force)
	{
		if(mUINode == null) { return; }
		if(!force)
		{
			if(position == mLastUINodePosition)	{ return; }
			if(FUtil.EpsilonEqual(position, mLastUINodePosition)) { return; }
		}
		
		SetUINodePosition(position);
		if(force)
		{
			mUINode.MarkDirtyRecursive();
		}
	}
	
	/// <summary>
	/// Raises the anchor 0.85 units above the given position, converts it to screen space and docks
	/// the node there. The node's scale comes from the world's orthographic-based node scale.
	/// </summary>
	protected void SetUINodePosition(Vector3 position)
	{
		if(ProtoUnit == null) { return; }
		if(mUINode == null) { return; }
		if(FApp.World == null || FApp.World.RenderStage == null) { return; }

		position +=  Vector3.up * 0.85f;
		mLastUINodePosition = position;

		Vector3 screenPos = FApp.World.GetScreenPosition(position);

		mUINode.DockInside(FApp.World.RenderStage, FNode.InnerDock.Center, mUINodeSize, screenPos);
		mUINode.Scale = World.OrthographicBasedFNodeScale;
	}

	/// <summary>
	/// Plays idle only when no animation is queued, so queued animations are never cut off. A
	/// non-interactable unit plays Idle_NoInteract when that animation exists; otherwise the
	/// current idle name loops from frame 0.
	/// </summary>
	public void SetIdle()
	{
		if(mAnimController == null) { return; }
		if(mAnimController.HasAnimsInQueue()) { return; }

		if(!Interactable)
		{
			if(PlayAnim("Idle_NoInteract")) { return; }
		}
		PlayAnim(mIdleAnim, true, 0);
	}

	/// <summary>
	/// Changes the idle name. With force false, an unchanged name does nothing. With
	/// setAnimImmediate false the name is only stored, and it plays the next time SetIdle() runs.
	/// </summary>
	public void SetIdle(string idle, bool force = true, bool setAnimImmediate = true)
	{
		if(mIdleAnim == idle && !force) { return; }
		
		mIdleAnim = idle;

		if(setAnimImmediate)
		{
			SetIdle();
		}
	}

	protected virtual void SpawnCompleted()
	{
		mSpawnComplete = true;
	}

	/// <summary>
	/// Moves the unit to another room and reparents its GameObject. Tile registration is not
	/// changed here.
	/// </summary>
	public void SetRoom(FRoom room)
	{
		if(room == null) { return; }

		this.Room	= room;
		this.World	= room.World;

		if(this.GO != null)
		{
			this.GO.transform.parent = room.transform;
		}
	}

	protected bool CanChangeToProto(FProtoUnit protoUnit)
	{
		return protoUnit != null && protoUnit.CheckSpawnRequirements();
	}

	/// <summary>
	/// Swaps the prototype in place and rebuilds the visuals, keeping the current animation, loop
	/// flag, frame and tag firing. If the new prototype fails its spawn requirements and force is
	/// false, a NotAvailable text appears and the prototype named by its DisplayName is tried. If
	/// that also fails, nothing changes.
	/// </summary>
	public void ChangeProto(FProtoUnit newProto, bool force = false)
	{
		if(!CanChangeToProto(newProto) && !force)
		{
			FWorld.Player.World.SpawnFlyOffText(FLoc.GetString("NotAvailable"), FWorld.Player.Position, new Vector2(0, 32));
			if(newProto.DisplayName != newProto.Name)
			{
				newProto = FApp.ProtoUnitManager.GetProtoUnit(newProto.DisplayName);
			}
			
			if(!CanChangeToProto(newProto))
			{
				return;
			}
		}

		// The animation state is captured before Create, because Create calls SetIdle on the same
		// controller.
		string animType = FAnimDefManager.GetAnimTypeByID(AnimController.Animator.CurrentAnimTypeID);
		bool loop		= AnimController.Animator.Loop;
		int startFrame	= AnimController.Animator.CurrentFrame;
		bool fireTags	= AnimController.Animator.FireTags;

		ProtoUnit		= newProto;
		SyncWeaponWithProto();

		Create(Room.gameObject);
		// If the new visual does not have the captured animation, it falls back to the Idle
		// animation.
		if(!PlayAnim(animType, loop, startFrame, fireTags))
		{
			SetIdle("Idle");
		}
	}
	
	/// <summary>
	/// PAUSED stops everything. LOGIC_PAUSED skips spawn completion, the AI and the floating loot,
	/// but still animates. ANIM_PAUSED runs the logic but freezes the animations and the emote.
	/// </summary>
	public virtual void Update(float deltaTime)
	{
		if(World.State == FWorld.GameState.PAUSED) { return; }

		if(World.State != FWorld.GameState.LOGIC_PAUSED)
		{
			if(mCallSpawnCompleted)
			{
				SpawnCompleted();
				mCallSpawnCompleted = false;
			}

			if(mAI != null)
			{
				mAI.Update(deltaTime);
			}

			// The floating loot forms a stack above the unit. Each item eases towards a target
			// point, and the next item's target is offset from that item's new position.
			if(mFloatyLoots.Count > 0)
			{
				Vector2 floatPos = Position + Vector3.up * 0.75f;
				FRandom r = FRandom.Generic;
				for(int i = 0; i < mFloatyLoots.Count; i++)
				{
					FFloatyLoots fl = mFloatyLoots[i];
					if(fl == null || fl .Unit == null || fl.Unit.GO == null)
					{
						// Entries whose unit or GameObject is gone are dropped, and the index
						// steps back so the next entry is not skipped.
						mFloatyLoots.RemoveAt(i); i--;
						continue;
					}

					// After ShowUntil, each entry starts one 0.25 s shrink tween. When the tween
					// ends it removes the unit from the world and the entry from the list. Until
					// then the item drifts towards this unit.
					if(fl.ShowUntil <= World.Gametime)
					{
						if(fl.Despawning)
						{
							fl.Unit.GO.transform.position = Vector3.Lerp(fl.Unit.GO.transform.position, Position, deltaTime * 10f); // just to make the lingering ones flutter towards yo face.
						}
						else
						{
							fl.Despawning = true;
							Go.to(fl.Unit.GO.transform, 0.25f, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BackIn).onComplete((tween) =>
							{		
								World.RemoveUnit(fl.Unit);
								mFloatyLoots.Remove(fl);
							}));
						}
					}
					else
					{
						// Seeding with the index gives each stack slot the same offset direction
						// every frame.
						r.SetSeed(i);
						fl.Unit.GO.transform.position	= Vector3.Lerp(fl.Unit.GO.transform.position, new Vector3(floatPos.x, floatPos.y, 0), deltaTime * 10f);
						floatPos = fl.Unit.GO.transform.position + r.RandomDirectionFixVector3().ToVector3() * 0.25f;
					}
				}
			}
		}

		if(World.State != FWorld.GameState.ANIM_PAUSED)
		{
			if(mAnimController != null)
			{
				mAnimController.Update(deltaTime);
			}

			if(mAnimLayers != null)
			{
				// Layers found finished last frame are destroyed first. Layers that finish during
				// this frame are queued for the next one.
				if(mAnimLayersToRemove.Count > 0)
				{
					for(int i = 0; i < mAnimLayersToRemove.Count; i++)
					{
						FAnimationController removeMe = mAnimLayersToRemove[i];
						RemoveAnimationLayer(removeMe);
					}
					mAnimLayersToRemove.Clear();
				}

				foreach(FAnimationController animLayer in mAnimLayers.Values)
				{
					animLayer.Update(deltaTime);
					if(!animLayer.IsAnimating() && !animLayer.HasAnimsInQueue())
					{
						mAnimLayersToRemove.Add(animLayer);
					}
				}
			}

			SyncEmote();
		}
	}

	/// <summary>
	/// In front means a positive dot product between the facing direction and the offset to the
	/// other unit. A unit exactly to the side therefore counts as behind.
	/// </summary>
	public bool UnitInFront(FUnit unit)
	{
		return DotToUnit(unit) > 0;
	}

	public bool UnitBehind(FUnit unit)
	{
		return !UnitInFront(unit);
	}
	
	public float DotToUnit(FUnit unit)
	{
		return Vector2.Dot(this.Forward(), unit.Position - this.Position);
	}

	/// <summary>
	/// Converts the position with an int cast; for example (3.7, 2.2) becomes tile (3, 2).
	/// </summary>
	public bool CanPath(Vector3 position)
	{
		return this.CanPath(new FPoint2((int)position.x, (int)position.y), false);
	}

	/// <summary>
	/// Runs a full path search from the current tile. It succeeds when the unit is already in range
	/// or the path completes, and also on a partial path when partialOk is true.
	/// </summary>
	public bool CanPath(FPoint2 position, bool partialOk = false)
	{
		FPath path					= new FPath();
		FPather.PathResult result	= World.FindPath(this, TilePosition, null, position, 0, null, path, false);
		if(result == FPather.PathResult.InRangeAtStart || result == FPather.PathResult.Complete || (partialOk && result == FPather.PathResult.Partial))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Spends movementSpeed * deltaTime along the path and can pass several waypoints in one call.
	/// Waypoints within cMoveTolerance snap into place and advance the index. Otherwise the unit
	/// steps towards the current waypoint, checking for unit collisions first. The index reached is
	/// reported through newWaypointIndex.
	/// </summary>
	public FUnitMoveResult MoveTowards(FPath path, int currentWaypointIndex, float movementSpeed, float deltaTime, bool setAnimation, out int newWaypointIndex)
	{
		newWaypointIndex = currentWaypointIndex;

		if(GO == null)
		{
			return FUnitMoveResult.Fail_Generic;
		}

		if(path == null || currentWaypointIndex >= path.NumberWaypoints)
		{
			return FUnitMoveResult.Fail_Generic;
		}

		// Example: speed 4 and deltaTime 0.25 give a budget of 1. With a waypoint 0.6 away, the
		// unit reaches it, snaps, and spends the remaining 0.4 on the next waypoint.
		float movementleft = movementSpeed * deltaTime;
		while(newWaypointIndex < path.NumberWaypoints && movementleft > 0)
		{
			FPoint2 w		= path.GetWaypoint(newWaypointIndex);
			Vector3 nextWP	= new Vector3(w.x, w.y, 0);
			Vector3 deltaWP = nextWP - GO.transform.position;
			deltaWP.z		= 0.0f;
			float magDelta	= deltaWP.magnitude;
			if(magDelta < FUnitAIBase.cMoveTolerance)
			{
				GO.transform.position = nextWP;
				SyncTilePosition();
				newWaypointIndex++;
				continue;
			}

			float movement = movementleft;
			if(movement > magDelta)
			{
				movement = magDelta;
			}
			movementleft -= movement;

			deltaWP.Normalize();

			float actualDistance = 0f;
			// On a collision the unit moves only actualDistance, the gap to the blocker's edge,
			// and the index does not advance.
			if(!CheckMove(deltaWP, movement, out actualDistance))
			{
				deltaWP *= actualDistance;
				this.GO.transform.Translate(deltaWP);
				return FUnitMoveResult.Fail_UnitCollision;
			}
			deltaWP *= movement;

			GO.transform.Translate(deltaWP);

			if(setAnimation)
			{
				this.SetFacing(GetFacingFromDir(deltaWP));
			}

			deltaWP				= nextWP - GO.transform.position;
			float newMagDelta	= deltaWP.magnitude;
			// Snaps when the unit is now within tolerance, or further away than before, which
			// means it stepped past the waypoint.
			if(newMagDelta < FUnitAIBase.cMoveTolerance || magDelta < newMagDelta) // positive magnitude for both indicates that we've just oversteped our destination.
			{
				GO.transform.position	= nextWP;
				SyncTilePosition();
				newWaypointIndex++;
			}
			else
			{
				if((World.Gametime - mLastFootstepTime) >= cTimeBetweenFootsteps)
				{
					PlaySoundSet(ProtoUnit.Name + "_" + mCurrentTileType);
					mLastFootstepTime = World.Gametime;
				}
				
				// Ending short of the waypoint leaves no budget, since the step used the whole
				// remainder, so the call returns here.
				SyncTilePosition();
				return FUnitMoveResult.Success;
			}
		}

		return FUnitMoveResult.Success;
	}
	
	/// <summary>
	/// Moves towards one point without waypoints. Unlike the path version, it also checks tiles,
	/// and footsteps can play on the step that arrives.
	/// </summary>
	public FUnitMoveResult MoveTowards(Vector2 targetPoint, float movementSpeed, float deltaTime, bool setAnimation)
	{
		Vector2 delta	= targetPoint - (Vector2)GO.transform.position;
		float dist		= delta.magnitude;
		float movement	= movementSpeed * deltaTime;
		if(movement > dist)
		{
			movement = dist;
		}

		delta.Normalize();
		
		float actualDistance = 0f;
		if(!CheckMove(delta, movement, out actualDistance, true))
		{
			delta *= actualDistance;
			this.GO.transform.Translate(delta);
			return FUnitMoveResult.Fail_UnitCollision;
		}
		
		delta *= movement;
		GO.transform.Translate(delta);

		if(setAnimation)
		{
			this.SetFacing(GetFacingFromDir(delta));
		}
		
		delta			= targetPoint - (Vector2)GO.transform.position;
		float newDist	= delta.magnitude;
		if(newDist < FUnitAIBase.cMoveTolerance || dist < newDist) // positive distance for both indicates that we've just oversteped our destination.
		{
			GO.transform.position = targetPoint;
		}
		
		if((World.Gametime - mLastFootstepTime) >= cTimeBetweenFootsteps)
		{
			PlaySoundSet(ProtoUnit.Name + "_" + mCurrentTileType);
			mLastFootstepTime = World.Gametime;
		}

		SyncTilePosition();
		return FUnitMoveResult.Success;
	}

	/// <summary>
	/// Reusable buffers for circle cast results.
	/// </summary>
	private List<FUnit> mUnitsHit = new List<FUnit>();
	private List<FTile> mTilesHit = new List<FTile>();
	/// <summary>
	/// Tests the spot desiredDistance ahead with a unit cast of radius 0.5. Movers that do not
	/// obstruct always pass. It skips this unit, prototypes on the ignore list, a player inside the
	/// hit cooldown, and units not clearly ahead, meaning a dot product with the direction below
	/// 0.5.
	/// </summary>
	protected bool CheckMove(Vector3 direction, float desiredDistance, out float actualDistance, bool checkTiles = false)
	{
		actualDistance = desiredDistance;

		if(GO == null)
		{
			return false;
		}

		if(!Obstructs)
		{
			return true;
		}
		
		Vector2 checkPosition = GO.transform.position + direction * desiredDistance;
		int numHit = World.GetUnitsByCircleCast(checkPosition, 0.5f, mUnitsHit);
		for(int i = 0; i < numHit; i++)
		{
			FUnit other = mUnitsHit[i];
			if(other == this)
			{
				continue;
			}

			if(ProtoUnit.IgnoreCollisionWithProtoUnits != null && ProtoUnit.IgnoreCollisionWithProtoUnits.Length > 0 && ProtoUnit.IgnoreCollisionWithProtoUnits.Contains(other.ProtoUnit.Name))
			{
				continue;
			}

			if(other.IsPlayer && !other.PlayerCanBeAttacked)
			{
				continue;
			}

			float dot = Vector2.Dot(direction, other.CenterPoint - (Vector3)checkPosition);
			if(dot < 0.5f) { continue; } // already overlapping...

			actualDistance = this.DistanceToUnitEdge(other, false);

			// Only the first unit that qualifies is judged. actualDistance becomes the edge gap,
			// and if CollidedWithUnit says no, the method returns true without checking further
			// units or tiles.
			return !this.CollidedWithUnit(other);
		}

		if(checkTiles)
		{
			// Tiles are checked only when asked. The first tile ahead stops the move, and
			// actualDistance is the distance from centre to centre minus one tile.
			numHit = World.GetTilesByCircleCast(checkPosition, 0.4f, mTilesHit, true);
			for(int j = 0; j < numHit; j++)
			{
				FTile other = mTilesHit[j];
				Vector2 delta = other.Position.ToVector2() - checkPosition;
				float dot = Vector3.Dot(direction, delta);
				if(dot < 0.5f) { continue; } // already overlapping...

				actualDistance = delta.magnitude - 1f;
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Missing units and units that do not obstruct never collide. Otherwise the AI decides, and a
	/// unit without AI always collides.
	/// </summary>
	public bool CollidedWithUnit(FUnit otherUnit)
	{
		if(otherUnit == null || otherUnit == this)
		{
			return false;
		}
		
		if(!otherUnit.Obstructs)
		{
			return false;
		}
		
		if(mAI != null)
		{
			return mAI.CollidedWithUnit(otherUnit);
		}
		
		return true;
	}

	public float DistanceFromTileCenter()
	{
		Vector2 worldPos		= Position;
		Vector2 worldPos2		= new Vector2(TilePosition.x, TilePosition.y);
		return Vector2.Distance(worldPos, worldPos2);
	}

	public void SnapToTileCenter()
	{
		GO.transform.position = new Vector3(TilePosition.x, TilePosition.y, Position.z);
	}

	/// <summary>
	/// Rounds the GameObject position to the nearest tile. Mathf.RoundToInt sends halves to the
	/// even number, so (2.5, 2.4) maps to (2, 2).
	/// </summary>
	public void SyncTilePosition()
	{
		if(GO == null) { return; }
		SetTilePosition(new FPoint2(Mathf.RoundToInt(GO.transform.position.x), Mathf.RoundToInt(GO.transform.position.y)));
	}
	
	/// <summary>
	/// Moving re-registers the unit: it leaves every tile it occupies, saving LastTilePosition, and
	/// joins the new one. Calls with the same position are skipped unless forced. force also snaps
	/// the GameObject onto the tile, so GO must exist then.
	/// </summary>
	public void SetTilePosition(FPoint2 newPosition, bool force = false)
	{
		if(newPosition == mTilePosition && !force)
		{
			return;
		}
		
		RemoveFromTile();
		mTilePosition = newPosition;
		AddToTile();

		if(force)
		{
			GO.transform.position = new Vector3(mTilePosition.x, mTilePosition.y, GO.transform.position.z);
		}

		if(mShowTileVisibility)
		{
			this.Room.SyncTileVisibility();
		}
	}
	
	public void RemoveFromTile()
	{
		LastTilePosition = mTilePosition;
		for(int i = 0; i < mTilesOccupying.Count; i++)
		{
			FTile tile = mTilesOccupying[i];
			if(tile == null) { continue; }
			tile.RemoveUnit(this);
		}
		mTilesOccupying.Clear();
	}
	
	/// <summary>
	/// The default point stands for the current tile, so passing (0, 0) also uses mTilePosition.
	/// </summary>
	public void AddToTile(FPoint2 position = default(FPoint2))
	{
		if(position == default(FPoint2))
		{
			position = mTilePosition;
		}

		FTile tile = Room.GetTile(position);
		if(tile != null)
		{
			tile.AddUnit(this);
			// Stores the tile type for the footstep sounds.
			mCurrentTileType = tile.ProtoTile.TileType;
			if(!mTilesOccupying.Contains(tile))
			{
				mTilesOccupying.Add(tile);
			}
		}
	}

	/// <summary>
	/// Before Create, or without a GameObject, the tile position serves as the world position.
	/// </summary>
	public Vector3 GetPosition()
	{
		if(GO == null)
		{
			return new Vector3(mTilePosition.x, mTilePosition.y, 0);
		}
		
		return GO.transform.position;
	}
	
	public bool IsAdjacent(FUnit other)
	{
		return DistanceToUnitEdge(other, false) < FUnitAIBase.cMoveTolerance;
	}
	
	/// <summary>
	/// Uses the other unit's collider centre and adds 0.05 to its radius. The other unit must have
	/// a Collider.
	/// </summary>
	public float DistanceToUnitEdge(FUnit other, bool singleAxis = false)
	{
		if(other == null) { return 0f; }
		return DistanceToUnitEdge(other.Position + (Vector3)other.Collider.offset, singleAxis, other.Collider.radius + 0.05f); // compensate for float error with the other + 0.05f
	}
	
	/// <summary>
	/// Subtracts the radius twice from the centre distance, treating both units as the same size;
	/// for example, centres 1.2 apart with radius 0.5 give 0.2. With singleAxis, a gap above
	/// tolerance between points that differ on both axes returns 1000, so they count as not in
	/// line.
	/// </summary>
	public float DistanceToUnitEdge(Vector3 pos, bool singleAxis, float radius = cDefaultUnitRadius)
	{
		float dist = Vector2.Distance(pos, Position);
		dist -= radius;
		dist -= radius;

		if(singleAxis && dist > FUnitAIBase.cMoveTolerance)
		{
			if(Mathf.Abs(pos.x - Position.x) > FUnitAIBase.cMoveTolerance)
			{
				if(Mathf.Abs(pos.y - Position.y) > FUnitAIBase.cMoveTolerance)
				{
					dist = 1000; // not inline!
				}
			}
		}

		return dist;
	}
	
	/// <summary>
	/// Passes force on to the main controller, and sets the new facing on each overlay layer.
	/// </summary>
	public void SetFacing(FAnimEntry.AnimFacing facing, bool force = false)
	{
		if(this.Facing == facing && !force) { return; }

		this.Facing = facing;

		if(mAnimController != null)
		{
			mAnimController.SetFacing(this.Facing, force);
		}
		if(mAnimLayers != null)
		{
			foreach(FAnimationController animLayer in mAnimLayers.Values)
			{
				animLayer.SetFacing(Facing);
			}
		}
	}

	/// <summary>
	/// Replays the current animation. Any animation whose name contains Idle goes through SetIdle,
	/// so the idle rules still apply.
	/// </summary>
	public void RefreshAnimation()
	{
		string animType = FAnimDefManager.GetAnimTypeByID(mAnimController.Animator.CurrentAnimTypeID);
		if(!animType.Valid()) { return; }

		if(animType.Contains("Idle"))
		{
			SetIdle();
		}
		else
		{
			PlayAnim(animType, mAnimController.Animator.Loop, mAnimController.Animator.CurrentFrame, mAnimController.Animator.FireTags);
		}
	}

	public void FacePosition(Vector2 position)
	{
		this.SetFacing(GetFacingFromDir(position - (Vector2)this.Position));
	}

	public void FacePosition(FPoint2 tile)
	{
		this.FacePosition(new Vector2(tile.x, tile.y));
	}

	/// <summary>
	/// The AI may rename the requested animation before its ID is looked up. Unknown names return
	/// false.
	/// </summary>
	public bool PlayAnim(string animType, bool loop = true, int? startFrame = null, bool fireTags = true)
	{
		if(mAI != null)
		{
			animType = mAI.GetAnimName(animType);
		}
		
		int animTypeID = FAnimDefManager.GetAnimTypeID(animType);
		if(animTypeID < 0) { return false; }

		return PlayAnim(animTypeID, loop, startFrame, fireTags);
	}

	public bool PlayAnim(int type, bool loop = true, int? startFrame = null, bool fireTags = true)
	{
		if(mAnimController == null) { return false; }
		return mAnimController.PlayAnim(type, loop, startFrame, false, fireTags);
	}

	/// <summary>
	/// Compares by the requested name, without the AI's renaming. The unit must have an animation
	/// controller.
	/// </summary>
	public bool IsPlayingAnim(string animType)
	{
		if(!mAnimController.IsAnimating()) { return false; }
		
		int animTypeID = FAnimDefManager.GetAnimTypeID(animType);
		if(animTypeID < 0) { return false; }

		return mAnimController.Animator.CurrentAnimTypeID == animTypeID;
	}

	public bool QueueAnim(string animType, bool loop = true)
	{
		if(mAI != null)
		{
			animType = mAI.GetAnimName(animType);
		}

		int animTypeID = FAnimDefManager.GetAnimTypeID(animType);
		if(animTypeID < 0) { return false; }

		return QueueAnim(animTypeID, loop);
	}
	
	public bool QueueAnim(int type, bool loop = true)
	{
		if(mAnimController == null) { return false; }
		return mAnimController.QueueAnim(type, loop);
	}

	/// <summary>
	/// Returns 0 when nothing is animating. OpenDoorImmediate uses this as the delay before an
	/// opened door is removed.
	/// </summary>
	public float GetCurrentAnimLength()
	{
		if(mAnimController == null) { return 0f; }
		if(mAnimController.Animator == null) { return 0f; }
		if(!mAnimController.IsAnimating()) { return 0f; }

		return mAnimController.Animator.GetCurrentAnimLength();
	}

	/// <summary>
	/// Normalises the direction and takes the first axis whose component is past 0.5, horizontal
	/// first. Anything else, including straight down or zero, gives South. For example, (1, 1)
	/// normalises to about (0.707, 0.707), so East wins over North.
	/// </summary>
	public static FAnimEntry.AnimFacing GetFacingFromDir(Vector2 dir)
	{
		dir = dir.normalized;
		float distRight	= Vector3.Dot(dir, Vector3.right);
		float distUp	= Vector3.Dot(dir, Vector3.up);
		
		FAnimEntry.AnimFacing newFacing	= FAnimEntry.AnimFacing.South;

		if(distRight > 0.5f)
		{
			newFacing = FAnimEntry.AnimFacing.East;
		}
		else if(distRight < -0.5f)
		{
			newFacing = FAnimEntry.AnimFacing.West;
		}
		else if(distUp > 0.5f)
		{
			newFacing = FAnimEntry.AnimFacing.North;
		}
		return newFacing;
	}
	
	public Vector2 GetDirFromFacing()
	{
		return GetDirFromFacing(Facing);
	}

	/// <summary>
	/// Unit vector for a cardinal facing; any other facing value gives zero.
	/// </summary>
	public static Vector2 GetDirFromFacing(FAnimEntry.AnimFacing facing)
	{
		Vector2 dir = Vector2.zero;
		switch(facing)
		{
		case FAnimEntry.AnimFacing.West: dir	= Vector2.left; break;
		case FAnimEntry.AnimFacing.East: dir	= Vector2.right; break;
		case FAnimEntry.AnimFacing.North: dir	= Vector2.up; break;
		case FAnimEntry.AnimFacing.South: dir	= Vector2.down; break;
		}
		return dir;
	}

	/// <summary>
	/// Turns the facing vector 90 degrees anticlockwise; facing North (0, 1) gives (-1, 0). Right
	/// turns it clockwise, and Back reverses it.
	/// </summary>
	public Vector2 Left()
	{
		Vector2 dir = this.GetDirFromFacing();
		return new Vector2(-dir.y, dir.x);
	}

	public Vector2 Right()
	{
		Vector2 dir = this.GetDirFromFacing();
		return new Vector2(dir.y, -dir.x);
	}

	public Vector2 Back()
	{
		Vector2 dir = this.GetDirFromFacing();
		return new Vector2(-dir.x, -dir.y);
	}

	public Vector2 Forward()
	{
		return this.GetDirFromFacing();
	}
	
	
	public FPoint2 LeftFP2()
	{
		return Left().ToFPoint2();
	}
	
	public FPoint2 RightFP2()
	{
		return Right().ToFPoint2();
	}
	
	public FPoint2 BackFP2()
	{
		return Back().ToFPoint2();
	}
	
	public FPoint2 ForwardFP2()
	{
		return Forward().ToFPoint2();
	}

	public FPoint2 GetFPDirFromFacing()
	{
		return GetFPDirFromFacing(Facing);
	}
	
	public static FPoint2 GetFPDirFromFacing(FAnimEntry.AnimFacing facing)
	{
		Vector2 v = GetDirFromFacing(facing);
		// Casting the unit vector to ints gives components of exactly -1, 0 or 1.
		return new FPoint2((int)v.x, (int)v.y);
	}
	
	/// <summary>
	/// Normalised direction from tile to tile; it is zero when both units share a tile.
	/// </summary>
	public Vector2 GetTileDirectionToUnit(FUnit other)
	{
		Vector2 here	= new Vector2(TilePosition.x, TilePosition.y);
		Vector2 there	= new Vector2(other.TilePosition.x, other.TilePosition.y);
		Vector2 dir		= there - here;
		return dir.normalized;
	}
	
	/// <summary>
	/// Tints the material of every child SpriteRenderer, with an optional tween. The GameObject is
	/// switched on for a moment so its children are found, then its earlier active state comes
	/// back. NoWorldTint prototypes get white unless force is set.
	/// </summary>
	public void SetColor(Color color, bool animate = false, bool force = false, float animTime = 0.2f)
	{
		if(GO == null) { return; }
		bool goWasActive = this.GO.activeSelf;
		this.GO.SetActive(true);
		
		if(!force && ProtoUnit.NoWorldTint)
		{
			color = Color.white;
		}

		for(int i = 0; i < this.GO.GetComponentsInChildren<SpriteRenderer>().Length; i++)
		{
			SpriteRenderer renderer = this.GO.GetComponentsInChildren<SpriteRenderer>()[i];

			if(animate)
			{
				// Running colour tweens on the renderer are killed so that an older tween does not
				// work against the new one.
				Go.killAllAbstractTweensWithTarget(renderer);
				Go.to(renderer, animTime, new GoTweenConfig().materialColor(color).setUpdateType(GoUpdateType.Update));
			}
			else
			{
				renderer.material.color = color;
			}
		}

		this.GO.SetActive(goWasActive);
	}

	public void ResetObstructs()
	{
		if(ProtoUnit == null) { return; }
		SetObstructs(ProtoUnit.Obstructs);
	}

	/// <summary>
	/// The flag is stored even without a GameObject, so Create can apply it later. Every active
	/// child Collider2D is enabled or disabled to match.
	/// </summary>
	public void SetObstructs(bool v)
	{
		mObstructs			= v;
		if(GO == null) { return; }
		
		for(int i = 0; i < GO.GetComponentsInChildren<Collider2D>().Length; i++)
		{
			Collider2D col = GO.GetComponentsInChildren<Collider2D>()[i];
			col.enabled	= v;
		}
	}
	
	/// <summary>
	/// Setting false drops loot at once; setting true clears Dying.
	/// </summary>
	public void SetAlive(bool v)
	{
		mAlive	= v;

		if(!v)
		{
			DoLoot();
		}
		else
		{
			Dying	= false;
		}
	}

	/// <summary>
	/// Checks the prototype's weapon. No weapon means no attack, and a weapon that uses ammo needs
	/// at least one in player stats.
	/// </summary>
	public bool CanAttackWithWeapon()
	{
		FProtoWeapon weapon = ProtoUnit.GetProtoWeapon();
		if(weapon == null) { return false; }

		bool ok = true;
		if(ok && weapon.HasAmmoResource)
		{
			int count = FApp.PlayerStats.GetAmmoAmount(weapon.AmmoResource);
			if(count <= 0)
			{
				return false;
			}
		}

		return ok;
	}

	/// <summary>
	/// A weapon without ammo needs nothing spent. Otherwise one unit of ammo is taken, and failing
	/// to take it stops the attack.
	/// </summary>
	public bool UseWeaponAmmo()
	{
		FProtoWeapon weapon = ProtoUnit.GetProtoWeapon();
		if(weapon == null || !weapon.HasAmmoResource) { return true; }
		return FApp.PlayerStats.UseAmmoAmount(weapon.AmmoResource, 1);
	}

	/// <summary>
	/// Fires the current weapon at a given or AI-chosen target. It returns null when there is no
	/// weapon, no target unit or tile, the cooldown is still running, or there is no ammo. The
	/// cooldown and ammo are spent before the prefab is loaded. The spawned weapon object gets
	/// owner, weapon and target, and CleanupAfterAttack runs on the next frame.
	/// </summary>
	public FWeaponObj Attack(FUnit target = null, FPoint2 position = default(FPoint2))
	{
		if(Weapon == null) { return null; }
		if(target == null)
		{
			target = AttackTarget;
		}
		// A default (0, 0) position means none was given, and the AI's attack tile is used.
		if(position == default(FPoint2))
		{
			position = AttackPosition;
		}
		if(target == null && position == FPoint2.invalid) { return null; }
		// For example, with a 1 s cooldown and the last attack at 5.0, calls are refused until
		// game time reaches 6.0.
		if(mMyLastAttack != null && World.Gametime - mMyLastAttack.Time < Weapon.Cooldown) { return null; }
		if(!UseWeaponAmmo()) { return null; }

		int id = 0;
		if(target != null)
		{
			id = target.ID;
		}
		mMyLastAttack		= new FUnitAttackDesc();
		mMyLastAttack.ID	= id;
		mMyLastAttack.Time	= World.Gametime;

		GameObject prefab = FUtil.LoadPrefab("Prefabs/Weapons/" + Weapon.PrefabName);
		if(prefab == null)
		{
			return null;
		}

		Vector2 targetPos = new Vector2(position.x, position.y);
		if(target != null) { targetPos = target.Position; }
		Vector2 moveDir = (targetPos - (Vector2)Position).normalized;

		// Single-axis weapons fire along the facing direction, not straight at the target.
		if(Weapon.SingleAxis && moveDir != Vector2.zero)
		{
			moveDir = this.GetDirFromFacing();
		}

		GameObject weaponGO	= (GameObject)GameObject.Instantiate(prefab);
		FWeaponObj obj		= weaponGO.GetComponent<FWeaponObj>();
		obj.Owner			= this;
		obj.ProtoWeapon		= this.Weapon;
		obj.Target			= target;

		switch(Weapon.Type)
		{
		// A melee object appears one unit from the attacker, towards the target. A ranged one
		// starts at the attacker and moves at the weapon speed.
		case "Melee":
			weaponGO.transform.position	= (Vector2)GO.transform.position + moveDir;
			break;
		case "Ranged":
			weaponGO.transform.position	= GO.transform.position;
			if(!Weapon.SingleAxis)
			{
				moveDir = (targetPos - (Vector2)GO.transform.position).normalized;
			}
			obj.MoveVector				= moveDir * Weapon.Speed;
			// A ranged shot aimed at a unit with a weapon that cannot target ground gets a zero
			// land position; otherwise it lands at the target position.
			obj.LandPosition			= !Weapon.CanTargetGround && position == FPoint2.invalid ? Vector2.zero : targetPos; // yes i know it's confusing
			break;
		}

		FGameUtil.ExecuteNextFrame(CleanupAfterAttack);
		return obj;
	}

	/// <summary>
	/// Runs one frame after Attack. It switches to the weapon's follow-up weapon when one is named
	/// and exists, and refreshes the HUD button. Then it finishes the AI's current attack action,
	/// if there is one.
	/// </summary>
	protected void CleanupAfterAttack()
	{
		if(Weapon.SwitchToWeaponAfterUse.Valid())
		{
			FProtoWeapon newWeapon = FApp.ProtoWeaponManager.GetProtoWeapon(Weapon.SwitchToWeaponAfterUse);
			if(newWeapon != null)
			{
				ProtoUnit.SetWeapon(newWeapon.Name);
				this.SyncWeaponWithProto();

				if(FApp.HUD.PageLegendWorld != null)
				{
					FApp.HUD.PageLegendWorld.SyncSpecialWeaponButton();
				}
			}
		}

		FUnitActionAttack attackAction = AI.GetCurrentAction() as FUnitActionAttack;
		if(attackAction == null)
		{
			return;
		}

		attackAction.Finish();
	}

	public void StunAttackTarget()
	{
		FWeaponObj obj	= Attack(null, default(FPoint2));
		if(obj == null) { return; }
		obj.StunTime	= Weapon.StunTime;
	}

	/// <summary>
	/// Immune prototypes refuse the stun, and so does an AI that claims the Stunned message.
	/// Otherwise all current actions stop, a stun action of stunTime starts and the unit flashes.
	/// </summary>
	public bool OnStunned(FUnit attacker, float stunTime)
	{
		if(ProtoUnit.ImmuneToStun)
		{
			return false;
		}

		FUnitMessage m	= new FUnitMessage();
		m.SenderID		= attacker.ID;
		m.RecipientID	= ID;
		m.Message		= "Stunned";
		if(ProcessMessage(m)) { return false; }

		AI.StopActions();
		AI.AddAction(new FUnitActionStunned(World.GetNextActionID(), this, stunTime));

		World.FlashUnit(this);

		return true;
	}

	public void SetLastAttackTarget(int targetID)
	{
		if(mAI != null)
		{
			mAI.SetLastAttackTarget(targetID);
		}
	}

	public void SetWeapon(FProtoWeapon weapon)
	{
		Weapon = weapon;
	}

	/// <summary>
	/// Takes damage from the given weapon or else the attacker's. It rejects zero damage and,
	/// unless forced, units whose interact requirements fail. Without a push direction, ranged
	/// weapons push straight away from the attacker and short-range ones along the attacker's
	/// facing. A crit multiplies the damage when RangeInt(0, 100) is at most CritChance, so
	/// CritChance 25 with a roll of 25 still crits.
	/// </summary>
	public bool OnAttacked(FUnit attacker, Vector2? pushDir = null, bool force = false, FProtoWeapon weaponToUse = null)
	{
		if(attacker == null)
		{
			return false;
		}
		
		if(!ProtoUnit.CheckInteractRequirements() && !force)
		{
			return false;
		}

		FProtoWeapon weapon = weaponToUse;
		if(weapon == null)
		{
			weapon = attacker.Weapon;
		}

		int damage = weapon.Damage;
		if(damage <= 0)
		{
			return false;
		}

		FUnitMessage m	= new FUnitMessage();
		m.SenderID		= attacker.ID;
		m.RecipientID	= ID;
		m.Message		= "Attacked";
		// This unit's own switch has no Attacked case, so only the AI can claim this message;
		// force ignores the claim.
		if(ProcessMessage(m) && !force) { return false; }

		if(pushDir == null || (pushDir != null && pushDir.Value == Vector2.zero))
		{
			if(weapon.Range > 1)
			{
				Vector3 d	= Position - attacker.Position;
				pushDir		= (Vector2)d.normalized;
			}
			else
			{
				pushDir		= attacker.GetDirFromFacing();
			}
		}
		
		if(weapon.CritChance > 0)
		{
			int critRoll = FRandom.Generic.RangeInt(0, 100);
			if(critRoll <= weapon.CritChance)
			{
				damage = damage * weapon.CritMultiplier;
				World.SpawnFlyOffText(FLoc.GetString("Crit"), Position, new Vector2(0, 32));
			}
		}

		return OnAttacked(attacker, damage, pushDir.Value, weapon.Knockback);
	}

	/// <summary>
	/// Applies one hit. A dead or dying unit reports true, as if killed, while non-interactable and
	/// non-Attackable units ignore the hit. Otherwise it records the attack, applies knockback,
	/// caps and scales the damage, subtracts HP, restores any stun the knockback cut off, flashes
	/// the unit, and returns whether HP is now zero or below.
	/// </summary>
	public bool OnAttacked(FUnit unit, int damage, Vector2 pushDir, int knockbackAmount = 0, bool forceKnockback = false)
	{
		if(!Alive || Dying)
		{
			return true;
		}

		if(!Interactable)
		{
			return false;
		}

		if(!IsTag("Attackable"))
		{
			return false;
		}
		
		mLastAttack			= new FUnitAttackDesc();
		mLastAttack.ID		= unit.ID;
		mLastAttack.Time	= World.Gametime;

		bool canBeAttacked	= true;
		if(IsPlayer)
		{
			if(!PlayerCanBeAttacked)
			{
				canBeAttacked = false;
			}
			else
			{
				mLastTimeAttacked = World.Gametime;
			}
		}

		// Push below stops every action, so the remaining stun time is read first and added back
		// afterwards if the unit survives.
		FUnitActionStunned stunned	= AI.GetCurrentAction() as FUnitActionStunned;
		float timeRemaining			= 0f;
		if(stunned != null)
		{
			timeRemaining = stunned.TimeRemaining;
		}
		
		// AlwaysMovesOnKnockback units are pushed at least one tile, even by weapons without
		// knockback.
		if(knockbackAmount == 0 && IsTag("AlwaysMovesOnKnockback"))
		{
			knockbackAmount = 1;
		}

		Push(pushDir, knockbackAmount, true, forceKnockback);
		
		if(MaxDamageTakenPerHit > -1)
		{
			damage = Mathf.Min(MaxDamageTakenPerHit, damage);
		}
		if(damage > 0)
		{
			// The modifier result rounds up. For example, a cap of 2 with 5 damage and a modifier
			// of 1.5 gives min 2, then ceil(3.0) = 3; 3 damage at 0.5 gives ceil(1.5) = 2.
			damage = Mathf.CeilToInt(damage * DamageTakenModifier);
		}
		
		// A player still inside the hit cooldown is pushed and flashed but loses no HP.
		if(canBeAttacked)
		{
			HP = HP - damage;
			SetHP(HP);
		}
		
		if(HP > 0 && timeRemaining > 0)
		{
			FUnitActionStunned stun	= new FUnitActionStunned(World.GetNextActionID(), this, timeRemaining);
			mAI.AddAction(stun);
		}
		
		World.FlashUnit(this);
		return HP <= 0;
	}

	/// <summary>
	/// NoKill units keep at least 1 HP. The player's HP goes through player stats, which may adjust
	/// it, and the HUD's low-health flags are refreshed. Any result of zero or below calls Die.
	/// </summary>
	public void SetHP(int newHP)
	{
		if(IsTag("NoKill") && newHP <= 0)
		{
			newHP = 1;
		}

		if(IsPlayer)
		{
			if(FApp.PlayerStats != null)
			{
				FApp.PlayerStats.Health		= newHP;
				mHP							= FApp.PlayerStats.Health;
			}

			FApp.HUD.PageLegendWorld.SetLowHP(mHP <= cLowHP_1, mHP <= cLowHP_2);
		}
		else
		{
			mHP				= newHP;
		}

		if(mHP <= 0)
		{
			Die();
		}
	}

	/// <summary>
	/// Ignored while already dying. A ResetOnDeath prototype that the current room manages to reset
	/// gets a poof effect instead of dying. Otherwise the emote is cleared, HP is set to zero and a
	/// death action is queued on the AI.
	/// </summary>
	public void Die()
	{
		if(Dying) { return; }
		if(ProtoUnit.ResetOnDeath && World.CurrentRoom != null)
		{
			if(World.CurrentRoom.ResetUnit(this))
			{
				World.SpawnEffect("PoofEffect", Position, 200);
				return;
			}
		}

		this.ClearEmote();

		mHP		= 0;
		Dying	= true;

		if(mAI != null)
		{
			FUnitActionDeath death	= new FUnitActionDeath(Room.World.GetNextActionID(), this);
			mAI.AddAction(death);
		}
	}

	/// <summary>
	/// Loot for units other than the player. A unit carrying a collectible awards it and checks for
	/// a dungeon item; a Collectible-tagged unit rolls its loot table straight into player stats;
	/// any other unit drops loot into the room.
	/// </summary>
	public void DoLoot()
	{
		if(!IsPlayer)
		{
			if(!string.IsNullOrEmpty(ProtoCollectibleName))
			{
				FApp.PlayerStats.AddCollectible(ProtoCollectibleName);
				TryAwardDungeonItem();
			}
			else if(IsTag("Collectible"))
			{
				TryEvaluateLootTable();
			}
			else
			{
				DropLoot();
			}
		}
	}

	/// <summary>
	/// For dungeon items, counts how many items of the set the player owns. The set is this item
	/// plus prefix_000, prefix_001 and so on, up to the first missing name; for example Key_003
	/// gives the prefix Key and is counted only once. It shows found/total, and when all are owned
	/// it drops loot that is auto-awarded to the player.
	/// </summary>
	public void TryAwardDungeonItem()
	{
		FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectible(ProtoCollectibleName);
		if(pc != null && pc.Type == FProtoCollectible.Types.DungeonItem)
		{
			List<string>	checkedItems	= new List<string>();
			string			prefix			= pc.Name.Split('_')[0];
			int				i				= 0;
			int				found			= 0;
			while(pc != null)
			{
				if(!checkedItems.Contains(pc.Name))
				{
					checkedItems.Add(pc.Name);
					if(FApp.PlayerStats.HasCollectible(pc.DBID))
					{
						found++;
					}
				}
				pc = FApp.ProtoCollectibleManager.GetProtoCollectible(string.Format(prefix + "_{0:D3}", i));
				i++;
			}

			World.SpawnFlyOffText(FLoc.Format("DungeonItem.Format", found, checkedItems.Count), Position, new Vector2(0, -32));
			if(found == checkedItems.Count)
			{
				DropLoot(false, default(FPoint2), true);
			}
		}
	}

	/// <summary>
	/// Rolls the prototype's own loot table straight into player stats and reports whether a table
	/// existed.
	/// </summary>
	public bool TryEvaluateLootTable()
	{
		if(!string.IsNullOrEmpty(ProtoUnit.LootTable) && FApp.PlayerStats != null)
		{
			FLootTable lootTable = FApp.LootTableManager.GetLootTable(ProtoUnit.LootTable);
			FApp.PlayerStats.RollAndApplyLootTable(lootTable);
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Adds one dropped-loot unit to the room for each rolled entry; Openable units force the full
	/// passability check. A positionOverride that is not the default puts every drop on that tile,
	/// and autoAwardToPlayer marks the drops to go straight to the player.
	/// </summary>
	public bool DropLoot(bool fullPassableCheck = false, FPoint2 positionOverride = default(FPoint2), bool autoAwardToPlayer = false)
	{
		if(IsTag("Openable"))
		{
			fullPassableCheck = true;
		}

		List<FProtoDroppedLootStartData> droppedLoot = GetLootStartDatas(fullPassableCheck);
		for(int i = 0; i < droppedLoot.Count; i++)
		{
			FProtoDroppedLootStartData pdlsd	= droppedLoot[i];
			if(positionOverride != default(FPoint2))
			{
				pdlsd.Position		= positionOverride;
			}

			if(autoAwardToPlayer)
			{
				pdlsd.AutoAwardToPlayer = true;
			}
			Room.AddUnit(pdlsd);
		}
		
		return false;
	}

	/// <summary>
	/// Rolls the override table, or else the prototype's table, once. Entries that name no known
	/// prototype are applied directly to player stats. The rest become dropped-loot start data on
	/// the closest fully open tile, remembering the tile they came from. Tiles already chosen are
	/// passed to the search so the drops spread out.
	/// </summary>
	public List<FProtoDroppedLootStartData> GetLootStartDatas(bool fullPassableCheck = false)
	{
		List<FProtoDroppedLootStartData> loot = new List<FProtoDroppedLootStartData>();
		string lootTableName					= ProtoUnit.LootTable;
		if(StartData.LootTableOverride.Valid())
		{
			lootTableName						= StartData.LootTableOverride;
		}
		if(lootTableName.Valid() && FApp.PlayerStats != null)
		{
			FLootTable lootTable		= FApp.LootTableManager.GetLootTable(lootTableName);
			FLootDesc[] levelPickups	= FApp.PlayerStats.RollLootTable(lootTable);

			List<FPoint2> quickDropped = new List<FPoint2>();
			for(int i = 0; i < levelPickups.Length; i++)
			{
				FLootDesc lootDesc		= levelPickups[i];
				string protoUnitName	= lootDesc.Name;
				if(!protoUnitName.Valid())
				{
					continue;
				}
				FProtoUnit newProto		= FApp.ProtoUnitManager.GetProtoUnit(protoUnitName);
				if(newProto == null)
				{
					FApp.PlayerStats.EvaluateLoot(lootDesc);
				}
				else
				{
					FProtoDroppedLootStartData pdlsd	= new FProtoDroppedLootStartData();
					pdlsd.Name							= "Loot_" + Name + "_" + protoUnitName;
					pdlsd.ProtoUnit						= protoUnitName;
					pdlsd.Position						= TilePosition;
					if(lootDesc.DBID >= 0)
					{
						pdlsd.ProtoCollectible			= FApp.ProtoCollectibleManager.GetProtoCollectibleByDBID(lootDesc.DBID).Name;
					}

					// Passability is judged for the player when the unit is Openable, for this
					// unit when it is no longer alive and well, and for no unit otherwise.
					FUnit checkPassableUnit = null;
					if(IsTag("Openable"))
					{
						checkPassableUnit = FWorld.Player;
					}
					else if(!AliveAndWell)
					{
						checkPassableUnit = this;
					}

					FTile loc = Room.GetClosestFullyOpenTile(TilePosition, checkPassableUnit, quickDropped);
					if(loc != null)
					{
						pdlsd.Position					= loc.Position;
						pdlsd.PositionSpawnedFrom		= TilePosition;
						quickDropped.Add(loc.Position);
					}

					pdlsd.IsDroppedLoot					= true;
					loot.Add(pdlsd);
				}
			}
		}	
		return loot;
	}

	/// <summary>
	/// Only Door-tagged units toggle. An open door (not obstructing) closes, and a closed one tries
	/// to open.
	/// </summary>
	public bool ToggleDoor()
	{
		if(!IsTag("Door"))
		{
			return false;
		}
		
		if(!mObstructs)
		{
			return this.CloseDoor();
		}
		
		return this.OpenDoor();
	}

	/// <summary>
	/// Not while the Open animation is playing. A locked door also needs a prototype that keycards
	/// can unlock and at least one key card.
	/// </summary>
	public bool CanBeOpened()
	{
		if(IsPlayingAnim("Open")) { return false; }
		if(mLocked)
		{
			if(!ProtoUnit.KeycardUnlockable) { return false; }
			if(FApp.PlayerStats.KeyCards == 0) { return false; }
		}
		return true;
	}

	/// <summary>
	/// An unforced open checks the interact requirements first. If they fail and another character
	/// is required, the player switches to that character when it is owned or is the one always
	/// allowed, and switches back if the requirements still fail. Failing that, dialogue is shown
	/// and the door stays shut. A locked door then needs the room to unlock it. The opening is sent
	/// as an OpenDoor message to this unit, so the AI can intercept it.
	/// </summary>
	public bool OpenDoor(bool force = false)
	{
		if(!force)
		{
			if(!ProtoUnit.CheckInteractRequirements())
			{
				bool tryAnotherCharacter			= true;

				string startingCharacter			= FApp.PlayerStats.CurrentCharacter;
				string requiredCharacterForReqs		= ProtoUnit.GetInteractRequirementsRequiredCharacter();
				if(!string.IsNullOrEmpty(requiredCharacterForReqs) && requiredCharacterForReqs != FApp.PlayerStats.CurrentCharacter)
				{
					if(FApp.PlayerStats.HasCollectible(requiredCharacterForReqs) || requiredCharacterForReqs == "Hopper")
					{
						World.SetPlayerCharacter(requiredCharacterForReqs);
						if(ProtoUnit.CheckInteractRequirements())
						{
							tryAnotherCharacter = false;
						}
						else
						{
							World.SetPlayerCharacter(startingCharacter);
						}
					}
				}
				
				if(tryAnotherCharacter)
				{
					World.TryShowDialogue(this);
					return false;
				}
			}

			if(mLocked && !Room.UnlockDoor(this))
			{
				return false;
			}
		}

		SendMessage(this, "OpenDoor");
		return true;
	}
	
	/// <summary>
	/// Does something only when the Open animation exists. It sets the open idle, stops obstructing
	/// and lets the world try a room transition. Unless the unit is tagged KeepAliveAfterOpen, it
	/// is removed once the open animation has had time to play.
	/// </summary>
	protected void OpenDoorImmediate()
	{
		if(PlayAnim("Open", false))
		{
			// With force and setAnimImmediate both false, the Open animation keeps playing, and
			// Idle_Open starts on a later SetIdle.
			SetIdle("Idle_Open", false, false);

			SetObstructs(false);
			World.TryDoorTransition(this);

			if(!IsTag("KeepAliveAfterOpen"))
			{
				World.RemoveUnit(this, GetCurrentAnimLength());
			}
		}
	}
	
	public bool CloseDoor()
	{
		SendMessage(this, "CloseDoor");
		return true;
	}

	protected void CloseDoorImmediate()
	{
		SetObstructs(true);
		PlayAnim("Close", true);
	}
	
	/// <summary>
	/// The lock state picks the idle animation, which plays at once unless other animations are
	/// queued.
	/// </summary>
	public void SetDoorLocked(bool locked)
	{
		mLocked		= locked;
		mIdleAnim	= locked ? "Idle_Locked" : "Idle";
		SetIdle();
	}

	/// <summary>
	/// Stationary units never move. Otherwise current actions stop, knockback-immune prototypes
	/// push zero tiles unless forced, and a knockback to the end tile from CanPush is queued, even
	/// when that tile is the current one. Enemy characters and the player then also wait 0.5 s.
	/// </summary>
	public void Push(Vector2 dir, int numTiles, bool interrupt = true, bool forceKnockback = false, bool playHitAnim = true)
	{
		if(IsTag("Stationary")) { return; }

		AI.StopActions();

		if(ProtoUnit.ImmuneToKnockback && !forceKnockback)
		{
			numTiles = 0;
		}

		FUnitActionBase action = null;
		FPoint2 endPoint;
		CanPush(this, dir, numTiles, out endPoint);

		action = new FUnitActionKnockback(World.GetNextActionID(), this, endPoint, playHitAnim);
		mAI.AddAction(action);

		if(IsTag("EnemyCharacter") || IsPlayer)
		{
			action = new FUnitActionWait(World.GetNextActionID(), this, 0.5f);
			mAI.AddAction(action);
		}
	}

	/// <summary>
	/// While this is set, a nested call returns false at once. So the CanPush made for another unit
	/// inside the loop always marks that unit as an obstacle.
	/// </summary>
	protected bool mCheckingCanPush			= false;
	/// <summary>
	/// Walks up to numTiles tiles from the target in the direction snapped to the grid. It stops at
	/// the room edge, a missing tile or impassable terrain, and endPoint becomes the last tile
	/// reached. It returns true when a step was free of other obstructing units and the end point
	/// differs from the start.
	/// </summary>
	public bool CanPush(FUnit targetUnit, Vector2 dir, int numTiles, out FPoint2 endPoint)
	{
		// Each axis becomes -1, 0 or 1 when its component is beyond 0.5. For example, (0.8, -0.6)
		// gives (1, -1), a diagonal push.
		FPoint2 forward	= new FPoint2(Mathf.Abs(dir.x) > 0.5f ? (int)Mathf.Sign(dir.x) : 0, Mathf.Abs(dir.y) > 0.5f ? (int)Mathf.Sign(dir.y) : 0);
		bool rv			= false;
		endPoint		= targetUnit.TilePosition;
		if(mCheckingCanPush) { return false; }
		if(targetUnit.IsTag("Stationary")) { return false; }

		if(!targetUnit.IsTag("Pushable") && !targetUnit.IsTag("Attackable"))
		{
			return false;
		}

		mCheckingCanPush = true;
		{
			for(int i = 1; i <= numTiles; i++)
			{
				FPoint2 pos = targetUnit.TilePosition + forward * i;
				if(!Room.ContainsFPoint(pos)) { break; }

				FTile tile = World.CurrentRoom.GetTile(pos);
				if(tile == null) { break; }

				if(!tile.TerrainPassable) { break; }
		
				int numHit = FApp.World.GetUnitsByCircleCast(new Vector2(pos.x, pos.y), 0.2f, mUnitsHit);
				FUnit hitObstacle = null;
				for(int h = 0; h < numHit; h++)
				{
					FUnit other = mUnitsHit[h];
					if(other == this || other == targetUnit) { continue; }
					if(!other.Obstructs) { continue; }
					if(other.TilePosition == this.TilePosition) { continue; } // ignore the pusher

					if(!this.CanPush(other, dir, numTiles, out pos))
					{
						hitObstacle = other;
					}
				}

				if(hitObstacle == null)
				{
					rv = true;
				}
				endPoint = pos;
			}
		}
		mCheckingCanPush = false;
		return rv && endPoint != targetUnit.TilePosition;
	}

	public bool CanPush(FUnit targetUnit, Vector2 dir, int numTiles)
	{
		FPoint2 endPoint;
		return CanPush(targetUnit, dir, numTiles, out endPoint);
	}

	public bool CanOpen(FUnit targetUnit)
	{
		return targetUnit.ProtoUnit.CheckInteractRequirements();
	}

	/// <summary>
	/// Reusable hit buffer; casts that hit more than 20 colliders keep only 20.
	/// </summary>
	private RaycastHit2D[] mRaycastHits = new RaycastHit2D[20];
	/// <summary>
	/// Casts a circle of radius 0.5 from this unit to the other and walks the hits in the order
	/// returned. Reaching the target means it is visible. With checkUnits, an obstructing unit that
	/// blocks projectiles means it is not. Impassable tiles other than the target's own block
	/// sight, except holes for ranged weapons. If no blocker is found, the target counts as
	/// visible.
	/// </summary>
	public bool CanSee(FUnit other, bool checkUnits = false)
	{
		Vector2 dir		= new Vector2(other.Position.x - Position.x, other.Position.y - Position.y);
		Vector2 myPos	= Position;
		int numHit		= Physics2D.CircleCastNonAlloc(myPos, 0.5f, dir, mRaycastHits, dir.magnitude);
		bool ranged		= Weapon != null && Weapon.Type == "Ranged";

		for(int i = 0; i < numHit; i++)
		{
			RaycastHit2D rch = mRaycastHits[i];
			if(rch.collider == null || rch.collider.gameObject == null || rch.collider.isTrigger)
			{
				continue;
			}

			FUnit otherUnit = FApp.World.GetUnitFromGO(rch.collider.gameObject);
			if(otherUnit != null)
			{
				if(otherUnit == other)
				{
					return true;
				}

				if(checkUnits)
				{
					if(!otherUnit.Obstructs) { continue; }
					if(!otherUnit.ProtoUnit.BlocksProjectiles) { continue; }
					if(otherUnit == this) { continue; }

					return false;
				}
			}

			FTile tile = FApp.World.GetTileFromGO(rch.collider.gameObject);
			if(tile != null && !tile.TerrainPassable && tile.Position != other.TilePosition)
			{
				if(!ranged || !tile.Hole)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Turns a collected unit into a display item that cannot be interacted with, has no AI, sorts
	/// high and is marked Dying. It floats above this unit for one second of game time.
	/// </summary>
	protected void AddFloatyLoot(FUnit unit)
	{
		unit.SetNonInteractable();
		unit.SetAI("None");
		unit.SetSortingOrder(300);
		unit.RemoveAnimationLayers();
		unit.Dying = true;

		FFloatyLoots fl = new FFloatyLoots();
		fl.Unit			= unit;
		fl.ShowUntil	= World.Gametime + 1f;
		mFloatyLoots.Add(fl);
	}

	public void SetInteractable()
	{
		Interactable = true;
	}

	public void SetNonInteractable()
	{
		Interactable = false;
	}

	/// <summary>
	/// Counts triggering units. A sender already counted is taken out; then a trigger that is off
	/// or a plate not pressed ends the call; otherwise a new sender is added. When the count
	/// reaches TriggersNeeded (at least 1), a secret sound plays and the door is forced open. For
	/// example, with 2 needed, two pressed plates open it, and releasing one drops the count to 1.
	/// </summary>
	public virtual void Trigger(int unitID = -1)
	{
		FUnit triggerer = World.GetUnitByID(unitID);
		if(triggerer != null)
		{
			bool removed = false;
			if(mTriggeringUnits.Contains(unitID))
			{
				mTriggeringUnits.Remove(unitID);
				removed = true;
			}

			FUnitAITrigger ait = triggerer.AI as FUnitAITrigger;
			if(ait != null && !ait.On) { return; }

			FUnitAIPressurePlate aipp = triggerer.AI as FUnitAIPressurePlate;
			if(aipp != null && !aipp.Pressed) { return; }

			if(!removed && !mTriggeringUnits.Contains(unitID))
			{
				mTriggeringUnits.Add(unitID);
			}
		}

		int triggersNeeded = StartData.GetObjectProperty<int>("TriggersNeeded");
		if(triggersNeeded < 1) { triggersNeeded = 1; }
		if(mTriggeringUnits.Count >= triggersNeeded)
		{
			World.PlaySecretGet();
			OpenDoor(true);
			if(IsTag("ShowHelperArrow"))
			{
				if(World.SpawnUnitAtPosition("HelperArrow", TilePosition, out unitID) == FRoom.SpawnUnitResult.Success)
				{
					FUnit arrowUnit = World.GetUnitByID(unitID);
					if(arrowUnit != null)
					{
						// The arrow faces the tile behind this unit and is marked Dying.
						arrowUnit.FacePosition(TilePosition + BackFP2());
						arrowUnit.Dying = true;
					}
				}
			}
		}
	}

	public void EnableInput(bool enable = true)
	{
		if(AI == null) { return; }
		AI.InputEnabled = enable;
	}

	/// <summary>
	/// Delivers the message synchronously through the recipient's ProcessMessage and returns
	/// whether it was handled.
	/// </summary>
	public bool SendMessage(FUnit recipient, string msg, string data = "")
	{
		FUnitMessage m	= new FUnitMessage();
		m.SenderID		= ID;
		m.RecipientID	= recipient.ID;
		m.Message		= msg;
		m.Data			= data;
		return recipient.ProcessMessage(m);
	}

	/// <summary>
	/// The AI is asked first. If it handles the message, nothing else runs, not even forwarding.
	/// Otherwise the built-in door, trigger, collection and UI commands run, and unknown messages
	/// return false. Any message not yet marked as forwarded is then passed to the forward list.
	/// </summary>
	public virtual bool ProcessMessage(FUnitMessage m)
	{
		if(mAI != null && mAI.ProcessMessage(m)) { return true; }
		
		bool rv = true;
		switch(m.Message)
		{
		case "Trigger":
			// A trigger in another room whose sprite is not visible becomes a reveal sequence,
			// unless its data contains NoReveal.
			bool revealTrigger = Room != World.CurrentRoom && !mAnimController.Animator.SpriteRenderer.isVisible && !m.Data.Contains("NoReveal");
			if(revealTrigger)
			{
				World.TryTriggerReveal(this, "Trigger");
			}
			else
			{
				Trigger(m.SenderID);
			}
			break;
		case "Unlock":
			SetDoorLocked(false);
			break;
		case "Lock":
			SetDoorLocked(true);
			break;
		case "FakeOpen":
			PlayAnim("Idle_CrackedOpen");
			break;
		case "OpenDoor":
			OpenDoorImmediate();
			break;
		case "CloseDoor":
			CloseDoorImmediate();
			break;
		case "Close":
			int currentAnimTypeID	= AnimController.Animator.CurrentAnimTypeID;
			int idleCrackedOpen		= FAnimDefManager.GetAnimTypeID("Idle_CrackedOpen");
			if(currentAnimTypeID == idleCrackedOpen)
			{
				PlayAnim("Close_CrackedOpen", false);
			}
			else
			{
				PlayAnim("Close", false);
			}
			break;
		case "Interact":
			World.TryShowDialogue(this);
			break;
		case "Collected":
			FUnit unit = World.GetUnitByID(m.SenderID);
			if(unit == null) { break; }

			AddFloatyLoot(unit);
			break;
		case "FlashUIButton":
			string buttonName = m.Data;
			if(!buttonName.Valid())
			{
				break;
			}
			FApp.HUD.PageLegendWorld.FlashButton(buttonName);
			break;
		default:
			rv = false;
			break;
		}

		// Forwarded messages carry the marker, so forwarding goes only one step.
		if(!m.Data.Contains("Forwarded"))
		{
			TryForwardMessage(m);
		}

		return rv;
	}

	/// <summary>
	/// Resolves the forward list on first use. It adds the marker to the data of the same message
	/// object, then hands that object to each unit that still exists.
	/// </summary>
	protected void TryForwardMessage(FUnitMessage m)
	{
		if(mUnitsToForwardMessages == null || mUnitsToForwardMessages.Length == 0)
		{
			if(!TryGetForwardUnits())
			{
				return;
			}
		}

		m.Data += "|Forwarded";
		for(int i = 0; i < mUnitsToForwardMessages.Length; i++)
		{
			FUnit forwardUnit = World.GetUnitByID(mUnitsToForwardMessages[i]);
			if(forwardUnit == null)
				continue;

			forwardUnit.ProcessMessage(m);
		}
	}

	/// <summary>
	/// Splits ForwardMessagesTo on commas and trims each name; every unit with that name is
	/// included. For example, "A, B" looks up A and B. When no unit is found the cache stays null,
	/// so the next message tries again.
	/// </summary>
	protected bool TryGetForwardUnits()
	{
		string forwards = StartData.GetObjectProperty<string>("ForwardMessagesTo");
		if(!forwards.Valid()) { return false; }

		List<int> unitsToForwardMessagesTo = new List<int>();
		string[] forwardUnitNames = forwards.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < forwardUnitNames.Length; i++)
		{
			FUnit[] foundUnits = World.GetUnitsByName(forwardUnitNames[i].Trim());
			if(foundUnits == null || foundUnits.Length == 0)
			{
				continue;
			}
			unitsToForwardMessagesTo.AddRange(foundUnits.Select(u => u.ID));
		}
		
		if(unitsToForwardMessagesTo.Count > 0)
		{
			mUnitsToForwardMessages = unitsToForwardMessagesTo.ToArray();
		}
		else
		{
			mUnitsToForwardMessages = null;
		}

		return mUnitsToForwardMessages != null;
	}

	public void FireEndTag(int actionID)
	{

	}	
	
	public void FireLoopTag(int actionID)
	{
	}
	
	/// <summary>
	/// Handles animation tags fired by this unit's controller: sounds, with the voice-over set
	/// taking priority, attacks, self-removal, loot, life state, calls to a named method, patrol
	/// moves, quests, messages, animations, triggering other units, effects and healing the player.
	/// </summary>
	public void FireTag(FAnimTag tag, int actionID)
	{
		switch(tag.TagType)
		{
		case AnimTagTypes.PlaySound:
			FAnimTagSound ats = tag as FAnimTagSound;
			if(ats != null)
			{
				string soundName = ats.SoundSetName;
				if(!string.IsNullOrEmpty(ats.SoundSetNameVO))
				{
					soundName = ats.SoundSetNameVO;
				}

				if(!string.IsNullOrEmpty(soundName))
				{
					PlaySoundSet(soundName);
				}
			}
			break;
		case AnimTagTypes.Attack:
			this.Attack();
			break;
		case AnimTagTypes.ReleaseMe:
			FApp.World.RemoveUnit(this);
			break;
		case AnimTagTypes.SpawnLoot:
			DropLoot(true);
			break;
		case AnimTagTypes.SetAlive:
			FAnimTagSetAlive tagSetAlive = tag as FAnimTagSetAlive;
			if(tagSetAlive == null) { break; }

			SetAlive(tagSetAlive.Alive);
			break;
		case AnimTagTypes.CallMethod:
			FAnimTagCallMethod tagCallMethod = tag as FAnimTagCallMethod;
			if(tagCallMethod == null) { break; }

			// The method is looked up by name on this unit as an Action; if none is found, nothing
			// happens.
			Action tagCallMethodDelegate = FCoreUtil.GetDelegate<Action>(this, tagCallMethod.MethodName, false);
			if(tagCallMethodDelegate != null)
			{
				tagCallMethodDelegate();
			}
			break;
		case AnimTagTypes.MoveToPatrolPoint:
			if(mAI == null) { break; }
			FAnimTagMoveToPatrolPoint tagMoveToPatrolPoint = tag as FAnimTagMoveToPatrolPoint;
			if(tagMoveToPatrolPoint == null) { break; }

			// Patrol indices out of range are ignored. Otherwise the unit stops obstructing and
			// walks to that point.
			if(tagMoveToPatrolPoint.Index < 0 || tagMoveToPatrolPoint.Index >= mAI.PatrolPoints.Count) { break; }
			
			this.Obstructs = false;
			mAI.StopActions();
			mAI.DoMoveToPoint(mAI.PatrolPoints[tagMoveToPatrolPoint.Index], 0);
			break;
		case AnimTagTypes.GrantQuest:
			FAnimTagGrantQuest tagGrantQuest = tag as FAnimTagGrantQuest;
			if(tagGrantQuest == null) { break; }

			FApp.PlayerStats.StartQuest(tagGrantQuest.DBID);
			break;
		case AnimTagTypes.CompleteQuest:
			FAnimTagCompleteQuest tagCompleteQuest = tag as FAnimTagCompleteQuest;
			if(tagCompleteQuest == null) { break; }
			string lootTableName = string.Empty;
			FApp.PlayerStats.CompleteQuest(tagCompleteQuest.DBID, out lootTableName);
			// Swaps in the quest's reward table for a moment so DropLoot rolls it, then puts the
			// previous override back.
			var lootTableOverride		= StartData.LootTableOverride;
			StartData.LootTableOverride	= lootTableName;
			DropLoot(true);
			StartData.LootTableOverride = lootTableOverride;
			break;
		case AnimTagTypes.ProcessMessage:
			FAnimTagProcessMessage tagProcessMessage = tag as FAnimTagProcessMessage;
			if(tagProcessMessage == null) { break; }
			SendMessage(this, tagProcessMessage.Name, tagProcessMessage.Data);
			break;
		case AnimTagTypes.PlayAnimation:
			FAnimTagPlayAnimation tagPlayAnimation = tag as FAnimTagPlayAnimation;
			if(tagPlayAnimation == null) { break; }
			PlayAnim(tagPlayAnimation.Name);
			break;
		case AnimTagTypes.TriggerUnit:
			FAnimTagTriggerUnit tagTriggerUnit = tag as FAnimTagTriggerUnit;
			if(tagTriggerUnit == null) { break; }
			FUnit unitToTrigger = World.GetUnitByName(tagTriggerUnit.Name);
			if(unitToTrigger == null) { break; }
			unitToTrigger.Trigger(this.ID);
			break;
		case AnimTagTypes.SpawnEffect:
			FAnimTagSpawnEffect tagSpawnEffect = tag as FAnimTagSpawnEffect;
			if(tagSpawnEffect == null) { break; }
			World.SpawnEffect(tagSpawnEffect.Name, Position, 200);
			break;
		case AnimTagTypes.FillPlayerHealth:
			FAnimTagFillPlayerHealth tagFillPlayerHealth = tag as FAnimTagFillPlayerHealth;
			if(tagFillPlayerHealth == null) { break; }
			World.FillPlayerHealth();
			break;
		}
	}
	
	/// <summary>
	/// Plays at the player's position, not this unit's. It returns false without playing when the
	/// name, sound manager, world or player object is missing.
	/// </summary>
	public bool PlaySoundSet(string soundSetName)
	{
		if(!soundSetName.Valid() || FApp.SoundManager == null || FApp.World == null || FWorld.Player == null || FWorld.Player.GO == null)
		{
			return false;
		}
		
		FApp.SoundManager.PlaySoundSetAtPoint(soundSetName, FWorld.Player.GO.transform.position);
		return true;
	}

	/// <summary>
	/// Showing also registers the unit on its tile. Hiding takes it off every tile and stops its
	/// looping sounds.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if(GO != null)
		{
			GO.SetActive(visible);
		}
		
		if(visible)
		{
			AddToTile();
		}
		else
		{
			RemoveFromTile();
			mLoopingSoundHelper.StopAllLoopingSounds();
		}
	}
	
	public void Show()
	{
		SetVisible(true);
	}

	public void Hide()
	{
		SetVisible(false);
	}	

	/// <summary>
	/// True when the AI's last attack target still exists and was attacked within the window, or
	/// when that target's AI is targeting this unit.
	/// </summary>
	public bool IsInCombat(float lastAttackWindow)
	{
		if(mAI != null && mAI.LastAttackTargetID >= 0)
		{
			float timeSinceAttack = World.Gametime - mAI.LastAttackTime;
			FUnit attackTarget = World.GetUnitByID(mAI.LastAttackTargetID);
			if(attackTarget != null)
			{
				if(timeSinceAttack < lastAttackWindow)
				{
					return true;
				}

				if(attackTarget.mAI != null && attackTarget.mAI.CurrentTargetID == this.ID)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Gives the child renderers falling orders starting at order, skipping those tagged
	/// DontUpdate. For example, 300 gives 300, 299, 298 down the hierarchy.
	/// </summary>
	public void SetSortingOrder(int order)
	{
		if(GO == null) { return; }

		mBaseSortingOrder = order;
		foreach(SpriteRenderer sr in GO.GetComponentsInChildren<SpriteRenderer>())
		{
			if(sr.gameObject.tag == "DontUpdate") { continue; }

			sr.sortingOrder = order;
			order--;
		}
	}

	/// <summary>
	/// Makes the world's win handler run when the current dialogue completes.
	/// </summary>
	protected void HackWinPrototype()
	{
		FApp.HUD.PageLegendWorld.DialogueCompleteAction += World.HackWinPrototype;
	}

	/// <summary>
	/// Makes the world's ending handler run when the current dialogue completes.
	/// </summary>
	protected void HackStartEnding()
	{
		FApp.HUD.PageLegendWorld.DialogueCompleteAction += World.HackDoEnding;
	}

	/// <summary>
	/// Creates a child object with a foreground sprite and its own animation controller. Its key
	/// holds the anim def, the anim name and a running ID, so the same animation can be layered
	/// more than once. A topmost layer becomes the first sibling, and the sorting orders are
	/// applied again so it draws above the later children.
	/// </summary>
	public FAnimationController AddAnimationLayer(string animDefName, string animName, bool topmost = true, Vector2 offset = default(Vector2), float scale = 1f, bool loop = true)
	{
		if(GO == null)
		{
			FLog.UnityWarning("Trying to add animlayer to null GO.");
			return null;
		}

		FAnimDef refAnimDef = FAnimDefManager.GetAnimDef(animDefName);
		if(refAnimDef == null)
		{
			FLog.UnityWarning("No anim def for visual layer '" + animDefName + "' found.");
			return null;
		}

		int animTypeID	= FAnimDefManager.GetAnimTypeID(animName);
		if(animTypeID < 0)
		{
			return null;
		}
		
		if(mAnimLayers == null)
		{
			mAnimLayers = new Dictionary<string, FAnimationController>();
		}

		GameObject visGO		= new GameObject(this.Name + "_AnimationLayer_" + mAnimLayers.Count);
		visGO.GetOrCreateComponent<SpriteRenderer>().sortingLayerName = "Foreground";
		visGO.transform.parent	= GO.transform;
		visGO.transform.localPosition	= offset;
		visGO.transform.localEulerAngles = Vector3.zero;
		// scale multiplies the new object's default scale of one.
		visGO.transform.localScale		*= scale;
		string k				= GetAnimLayerName(animDefName, animName);
		int newID				= GetNextAnimID();
		k						= k + "|" + newID;
		mAnimLayers[k]			= new FAnimationController(animDefName, refAnimDef, visGO);
		mAnimLayers[k].PlayAnim(animTypeID, loop);
		mAnimLayers[k].SetFacing(this.Facing);

		if(topmost)
		{
			visGO.transform.SetAsFirstSibling();
		}

		SetSortingOrder(mBaseSortingOrder);
		return mAnimLayers[k];
	}

	/// <summary>
	/// Returns 0, 1, 2 and so on across successive calls.
	/// </summary>
	public int GetNextAnimID()
	{
		mNextAnimID++;
		return mNextAnimID - 1;
	}

	public void RemoveAnimationLayers()
	{
		if(mAnimLayers == null) { return; }
		foreach(KeyValuePair<string, FAnimationController> kvp in mAnimLayers)
		{
			GameObject.Destroy(kvp.Value.GO);
		}
		mAnimLayers.Clear();
	}

	/// <summary>
	/// Removes every layer whose key starts with this def and anim pair, including each instance
	/// added with a different ID.
	/// </summary>
	public void RemoveAnimationLayer(string animDefName, string animName)
	{
		if(mAnimLayers == null) { return; }
		string animLayerName	= GetAnimLayerName(animDefName, animName);
		var removables			= mAnimLayers.Where(kvp => kvp.Key.StartsWith(animLayerName)).ToList();
		for(int i = 0; i < removables.Count; i++)
		{
			KeyValuePair<string, FAnimationController> kvp = removables[i];
			RemoveAnimationLayer(kvp.Value);
		}
	}

	public bool HasAnimationLayer(string animDefName, string animName)
	{
		if(mAnimLayers == null) { return false; }
		string animLayerName	= GetAnimLayerName(animDefName, animName);
		return mAnimLayers.Keys.Any(k => k.StartsWith(animLayerName));
	}

	/// <summary>
	/// Unparents the layer's object before destroying it, since Destroy takes effect only at the
	/// end of the frame.
	/// </summary>
	public void RemoveAnimationLayer(FAnimationController animLayer)
	{
		if(mAnimLayers == null) { return; }

		var removables			= mAnimLayers.Where(kvp => kvp.Value == animLayer).ToList();
		for(int i = 0; i < removables.Count; i++)
		{
			KeyValuePair<string, FAnimationController> kvp = removables[i];
			kvp.Value.GO.transform.parent = null;
			GameObject.Destroy(kvp.Value.GO);
			mAnimLayers.Remove(kvp.Key);
		}
	}

	protected string GetAnimLayerName(string animDefName, string animName)
	{
		return animDefName + "_" + animName;
	}

	/// <summary>
	/// Replaces any current emote with a layer from the Emotes def. It plays Spawn, then the
	/// requested emote, then Die, and Update removes the layer once nothing is left to play.
	/// </summary>
	public void ShowEmote(string emote, bool loop = false, float offsetX = -0.5f, float offsetY = 0.5f)
	{
		if(mCurrentEmote != null)
		{
			ClearEmote();
		}

		int animTypeID	= FAnimDefManager.GetAnimTypeID(emote);
		if(animTypeID < 0) { return; }

		mCurrentEmoteOffset	= new Vector2(offsetX, offsetY);
		mCurrentEmote	= AddAnimationLayer("Emotes", "Spawn", true, mCurrentEmoteOffset, 1f, false);
		if(mCurrentEmote == null) { return; }
		mCurrentEmote.Animator.SpriteRenderer.sortingOrder = 200;
		mCurrentEmote.QueueAnim(animTypeID, loop);
		mCurrentEmote.QueueAnim(FAnimDefManager.GetAnimTypeID("Die"), false);
	}

	/// <summary>
	/// Empties the emote's queue and ends its loop so that Update removes the finished layer; the
	/// reference is dropped now.
	/// </summary>
	public void ClearEmote()
	{
		if(mCurrentEmote == null) { return; }
		mCurrentEmote.ClearQueue();
		mCurrentEmote.EndCurrentLoop();
		mCurrentEmote	= null;
	}

	/// <summary>
	/// Resets the emote offset every frame, then clamps the emote inside the camera view with a
	/// one-unit margin.
	/// </summary>
	protected void SyncEmote()
	{
		if(mCurrentEmote == null || mCurrentEmote.GO == null) { return; }
		Transform t = mCurrentEmote.GO.transform;
		t.localPosition	= mCurrentEmoteOffset;
		t.position		= FUtil.ClampToViewRect(World.Camera, t.position, new Vector2(1f, 1f));
	}

	public int GetPurchasePrice()
	{
		if(mPurchasePrice > 0)
		{
			return mPurchasePrice;
		}
		return ProtoUnit.PurchasePrice;
	}

	/// <summary>
	/// Removes any existing countdown layer. When show is true, it adds a timer layer that plays at
	/// 1/resetTime speed; for example, resetTime 2 plays at half speed. The DontUpdate tag keeps
	/// SetSortingOrder from overriding its raised sorting order.
	/// </summary>
	public void ShowCountdown(bool show, float resetTime = 1f)
	{
		if(mCountdownAnim != null)
		{
			RemoveAnimationLayer("CountdownTimer", "Play");
			mCountdownAnim = null;
		}

		if(!show) { return; }

		mCountdownAnim		= AddAnimationLayer("CountdownTimer", "Play", true, new Vector2(0f, 0.5f), 0.75f);
		mCountdownAnim.Animator.SetAnimSpeed(1f / resetTime);
		if(mCountdownAnim.GO != null)
		{
			mCountdownAnim.GO.tag	= "DontUpdate";
		}

		SpriteRenderer animRenderer = mCountdownAnim.Animator.SpriteRenderer;
		if(animRenderer != null)
		{
			animRenderer.sortingLayerName	= "Foreground";
			animRenderer.sortingOrder		+= 300;
		}
	}

	/// <summary>
	/// Empty when there are no player stats. The setters and HasSavedUnitInfo below read player
	/// stats without that check.
	/// </summary>
	public string GetSavedUnitInfo(string key)
	{
		if(FApp.PlayerStats == null) { return string.Empty; }
		return FApp.PlayerStats.GetSavedUnitInfo(this, key);
	}

	public void SetSavedUnitInfo(string key, string value)
	{
		FApp.PlayerStats.SetSavedUnitInfo(this, key, value);
	}

	public void SetSavedUnitInfo(string key, object value)
	{
		this.SetSavedUnitInfo(key, value.ToString());
	}

	public bool HasSavedUnitInfo(string key)
	{
		return FApp.PlayerStats.GetSavedUnitInfo(this, key).Valid();
	}

	/// <summary>
	/// Returns default(T) when there are no player stats or no stored value. Otherwise the stored
	/// string is converted with Convert.ChangeType; for example, "3" becomes 3 for int.
	/// </summary>
	public T GetSavedUnitInfo<T>(string key)
	{
		object rvO = default(T);
		if(FApp.PlayerStats == null) { return (T)rvO; }

		if(HasSavedUnitInfo(key))
		{
			rvO = FApp.PlayerStats.GetSavedUnitInfo(this, key);
		}

		if(rvO is T)
		{
			return (T)rvO;
		}

		return (T)Convert.ChangeType(rvO, typeof(T));
	}

	public bool IsSecret()
	{
		return StartData.IsSecret();
	}

	/// <summary>
	/// Works only for the player. It switches to the character that the target's requirements name,
	/// when that character is owned or is the one always allowed, and keeps it only if the
	/// requirements then pass. Otherwise the original character is restored and it returns false.
	/// </summary>
	public bool TrySwitchToRequiredCharacter(FProtoUnit targetUnit)
	{
		if(!IsPlayer) { return false; }

		string startingCharacter		= FApp.PlayerStats.CurrentCharacter;
		string requiredCharacters		= targetUnit.GetInteractRequirementsRequiredCharacter();
		if(!string.IsNullOrEmpty(requiredCharacters) && requiredCharacters != FApp.PlayerStats.CurrentCharacter)
		{
			if(FApp.PlayerStats.HasCollectible(requiredCharacters) || requiredCharacters == "Hopper")
			{
				World.SetPlayerCharacter(requiredCharacters);
				if(targetUnit.CheckInteractRequirements())
				{
					return true;
				}
				
				World.SetPlayerCharacter(startingCharacter);
			}
		}

		return false;
	}

}
