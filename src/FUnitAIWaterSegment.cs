/*
 * Runs one tile of flowing water. The constructor reads the flow axis and starting flow sign,
 * applies any saved flow value and updates the tile's pathing cost. A unit entering the tile gets
 * a splash layer and, at end of frame, is either sunk (exit tiles) or pushed one tile along the
 * flow. The "-1", "0" and "1" messages scale the starting flow, then resync the animation, push a
 * waiting unit, update pathing cost and notify subscribers. Init picks a side neighbour as a turn
 * partner, whose flow then decides turn animations and push direction.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;


public class FUnitAIWaterSegment : FUnitAIBase
{
	/// <summary>
	/// Derived from a flow sign by SetFacingFromDir and applied in SyncAnimation.
	/// </summary>
	protected FAnimEntry.AnimFacing mFlowFacing = FAnimEntry.AnimFacing.DOWN;
	/// <summary>
	/// Current flow is mStartFlowDirection times the last flow value, so 0 means stopped. Example:
	/// start -1 with value "-1" gives 1.
	/// </summary>
	protected int mFlowDirection = 0;
	protected bool mIsVert = false;
	protected int mStartFlowDirection = 0;
	/// <summary>
	/// Turn partner chosen by CheckIfTurn; while flowing, SyncAnimation sets mLeadsToSegment true
	/// when water passes from this tile into the partner.
	/// </summary>
	protected FUnitAIWaterSegment mConnectedSegment = null;
	protected bool mLeadsToSegment = false;
	/// <summary>
	/// When valid, replaces whatever flow animation name SyncAnimation picks.
	/// </summary>
	protected string mHackFlowAnimOverride = null;

	/// <summary>
	/// Only CheckIfSpecialEdgeTile moves this away from NORMAL.
	/// </summary>
	protected SewerWaterState mState = SewerWaterState.NORMAL;

	protected enum SewerWaterState {
		NORMAL,
		ENTRANCE,
		EXIT,
		CORNER
	}

	#region Public Methods

	public FUnitAIWaterSegment(FUnit owner) : base(owner)
	{
		// Any value other than "VERT" in any letter case makes the segment horizontal.
		mIsVert = mOwner.StartData.GetObjectProperty<string>("FlowDirection").ToUpper() == "VERT";
		mStartFlowDirection = mOwner.StartData.GetObjectProperty<int>("StartFlow");
		mHackFlowAnimOverride = mOwner.StartData.GetObjectProperty<string>("FlowAnimOverride");
		mFlowDirection = mStartFlowDirection;

		// The saved value is the raw flow message; int.Parse means it must be an integer string.
		// It goes through SetFlowDir, so a saved "0" restarts the segment stopped.
		var lastKnownDir = mOwner.GetSavedUnitInfo("WaterDirection");

		if (lastKnownDir.Valid()) {
			var intDir = int.Parse(lastKnownDir);
			SetFlowDir(intDir);
		}

		SyncPathingCost();
	}

	public int FlowDirection { get { return mFlowDirection; } }
	public bool IsVert { get { return mIsVert; } }
	public int StartFlowDirection { get { return mStartFlowDirection; } }

	protected event System.Action mFlowDirUpdated;
	public event System.Action FlowDirUpdatedAction
	{
		// Removing before adding keeps a handler from being registered twice, so it runs once per
		// update.
		add { mFlowDirUpdated -= value; mFlowDirUpdated += value; }
		remove { mFlowDirUpdated -= value; }
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	#endregion Public Methods

	#region Protected Methods

	protected override void Init()
	{
		base.Init();

		// Must run first so the branch below knows whether a partner exists.
		CheckIfTurn();

		if (mConnectedSegment == null) {
			// Edge checks are deferred a frame, and the animation is only resynced if the tile
			// became an entrance or exit.
			FGameUtil.ExecuteNextFrame(() => {
				CheckIfSpecialEdgeTile();
				if (mState != SewerWaterState.NORMAL) {
					SyncAnimation();
				}
			});
		}
		else {
			// Lets this tile's turn animation follow later flow changes on the partner.
			mConnectedSegment.FlowDirUpdatedAction += SyncAnimation;
		}

		SyncAnimation();
	}

	/// <summary>
	/// Tentatively marks EXIT and looks one tile downstream. If that tile is outside the room and
	/// either missing or free of water segments, it returns with EXIT kept. It then does the same
	/// upstream for ENTRANCE, and otherwise restores the earlier state. Example: horizontal, start
	/// flow 1 at (5,3), with (6,3) outside the room and holding no water segment, gives EXIT.
	/// </summary>
	protected void CheckIfSpecialEdgeTile()
	{
		var lastState = mState;

		mState = SewerWaterState.EXIT;
		var tp = mOwner.TilePosition + GetStartFlowDir();

		if (!mOwner.Room.ContainsFPoint(tp))
		{
			var exitTile = mOwner.World.GetTile(tp);
			if (exitTile == null) {
				// Not connected to a previous room yet, so don't do anything
				return;
			}
			else if (exitTile.Units.All(u => !(u.AI is FUnitAIWaterSegment))) {
				// This tile will never be connected
				return;
			}
		}

		mState = SewerWaterState.ENTRANCE;
		tp = mOwner.TilePosition - GetStartFlowDir();

		if (!mOwner.Room.ContainsFPoint(tp))
		{
			var exitTile = mOwner.World.GetTile(tp);
			if (exitTile == null) {
				// Not connected to a previous room yet, so don't do anything
				return;
			}
			else if (exitTile.Units.All(u => !(u.AI is FUnitAIWaterSegment))) {
				// This tile will never be connected
				return;
			}
		}

		// Reached only when neither neighbour along the axis is an open edge.
		mState = lastState;
	}

	protected void CheckIfTurn()
	{
		// The checks below leave only the tiles directly left and right of a vertical segment, and
		// directly above and below a horizontal one.
		for (int k = -1; k < 2; k++)
		{
			for (int j = -1; j < 2; j++)
			{
				if (j == k)
					continue;

				if (mIsVert && j != 0)
					continue;

				if (!mIsVert && k != 0)
					continue;

				var tile = mOwner.World.GetTile(new FPoint2(mOwner.TilePosition.x + k, mOwner.TilePosition.y + j));

				if (tile == null)
					continue;

				// Only a unit with the same ProtoUnit counts, so other units on the tile are
				// ignored.
				var otherPipe = tile.Units.FirstOrDefault(u => u.ProtoUnit == mOwner.ProtoUnit);

				if (otherPipe == null)
					continue;

				var otherAI = otherPipe.AI as FUnitAIWaterSegment;

				if (otherAI == null)
					continue;

				// A parallel neighbour with the same flow is skipped; one with a different flow
				// still qualifies. Later matches overwrite earlier ones, so the last qualifying
				// neighbour wins.
				if (otherAI.IsVert == mIsVert)
				{
					if (otherAI.FlowDirection == mFlowDirection)
						continue;
				}

				mConnectedSegment = otherAI;
			}
		}
	}

	protected void DoHitUnit(FUnit unit)
	{
		// Exit tiles sink the unit even while the flow is stopped.
		if (mState == SewerWaterState.EXIT)
		{
			KillUnit(unit);
			return;
		}

		// A stopped flow returns here, before the player's move-complete call below.
		if( mFlowDirection == 0 )
		{
			return;
		}

		var flowDir = GetFlowDir();
		if (unit.AliveAndWell)
		{
			if (unit.InputEnabled) {
				FApp.SoundManager.PlaySoundSet("Water_Enter");
			}
			var knockbackAction = unit.AI.GetCurrentAction() as FUnitActionKnockback;
			// The unit keeps a knockback whose direction dotted with the tile's back is at least
			// 0.75; otherwise its actions are cleared before the push.
			if (knockbackAction == null || Vector2.Dot(knockbackAction.Direction, mOwner.Back()) < 0.75f)
			{
				unit.AI.StopActions();
			}

			// Targets one tile along GetFlowDir, e.g. tile (4,2) with flow (0,-1) goes to (4,1).
			// MoveComplete runs on success and on failure, re-enabling the input disabled below.
			unit.AI.DoMoveToPoint(mOwner.TilePosition + flowDir, 0, true, false, false, "FAKE ANIMATION", 3.5f, null, MoveComplete, MoveComplete);

			if (unit.AnimController.HasAnimation("Hit")) {
				unit.PlayAnim("Hit", true);
			}
			unit.EnableInput(false);
		}

		if (unit.IsPlayer)
		{
			unit.World.PlayerMoveComplete(false);
		}
	}


	protected void KillUnit(FUnit unit)
	{
		unit.SetObstructs(false);
		unit.RemoveAnimationLayer("SewerWaterSplash", "Play");

		// Shrinks the unit to a quarter scale over 1s while it slides one unit along the flow
		// axis, then removes it after 1.2s.
		Go.to( unit.GO.transform, 1.0f, new GoTweenConfig().scale(0.25f, false).setUpdateType( GoUpdateType.FixedUpdate) );

		// With the flow stopped, the start direction still carries the unit over the edge.
		var flowDir = mFlowDirection == 0 ? GetStartFlowDir() : GetFlowDir();
		var flowPos = Vector2.zero;
		if (IsVert) {
			flowPos.y = flowDir.y;
		}
		else {
			flowPos.x = flowDir.x;
		}

		Go.to(unit.GO.transform, 0.75f, new GoTweenConfig().localPosition(flowPos, true).setUpdateType(GoUpdateType.FixedUpdate));
		unit.AI.StopActions();
		unit.AI.AddAction(new FUnitActionWait(mOwner.World.GetNextActionID(), unit, 2f));

		unit.PlayAnim("Hit", true);
		unit.SetColor(Color.black);

		unit.World.RemoveUnit( unit, 1.2f );
		FApp.SoundManager.PlaySoundSet("Waterfall_Death");
	}

	protected FPoint2 GetStartFlowDir()
	{
		// Unit step on the flow axis, signed by the start flow; vertical with start -1 gives
		// (0,-1).
		var flowDir = FPoint2.zero;
		if (mIsVert)
		{
			flowDir.y = mStartFlowDirection;
		}
		else
		{
			flowDir.x = mStartFlowDirection;
		}

		return flowDir;
	}

	protected FPoint2 GetFlowDir()
	{
		var flowDir = FPoint2.zero;

		// With a partner the water leads into, the partner's axis and flow are used instead.
		// Example: a horizontal tile whose vertical partner below flows -1 pushes to (0,-1), onto
		// the partner.
		if (mConnectedSegment == null || !mLeadsToSegment)
		{
			if (mIsVert)
			{
				flowDir.y = mFlowDirection;
			}
			else
			{
				flowDir.x = mFlowDirection;
			}
		}
		else
		{
			if (mConnectedSegment.IsVert)
			{
				flowDir.y = mConnectedSegment.FlowDirection;
			}
			else
			{
				flowDir.x = mConnectedSegment.FlowDirection;
			}
		}

		return flowDir;
	}

	/// <summary>
	/// Units whose tile is outside their room after the push are removed from the world.
	/// </summary>
	protected void MoveComplete(FUnit unit)
	{
		unit.SetIdle();
		unit.EnableInput(true);
		// Units carried out of the room are removed
		if (!unit.Room.ContainsFPoint(unit.TilePosition)) {
			unit.World.RemoveUnit(unit);
		}
	}

	#endregion Protected Methods


	#region Public Overrides

	public override bool ProcessMessage(FUnitMessage m)
	{
		// See if the base class handles the message at first.
		if (base.ProcessMessage(m)) {
			return true;
		}

		FUnit hitUnit = null;

		switch(m.Message)
		{
			// When the sender is this water unit itself, the hit unit is the obstructing unit
			// already standing on the tile.
			case "UnitAddedToTile":
				if( !mOwner.Visible )
				{
					return false;
				}

				// Invalid Id
				if (m.SenderID < 0)
				{
					return false;
				}
				else if( m.SenderID == mOwner.ID)
				{
					hitUnit = GetUnitOnTileThatIsntMe();
				}
				else
				{
					hitUnit = Owner.World.GetUnitByID(m.SenderID);
				}

				if( !CanHitUnit(hitUnit) )
				{
					return false;
				}

				// The layer is added only once. While flowing, the entry sound comes from
				// DoHitUnit instead.
				if (!hitUnit.HasAnimationLayer("SewerWaterSplash", "Play")) {
					hitUnit.AddAnimationLayer("SewerWaterSplash", "Play", true);
					if (mFlowDirection == 0) {
						FApp.SoundManager.PlaySoundSet("Water_Enter");
					}
				}

				// The push waits until end of frame.
				FGameUtil.ExecuteAtEndOfFrame(() => {
					DoHitUnit(hitUnit);
				});
				
				return true;
			case "UnitRemovedFromTile":
				if( !mOwner.Visible )
				{
					return false;
				}

				// Invalid Id
				if (m.SenderID < 0)
				{
					return false;
				}
				else if( m.SenderID == mOwner.ID)
				{
					hitUnit = GetUnitOnTileThatIsntMe();
				}
				else
				{
					hitUnit = Owner.World.GetUnitByID(m.SenderID);
				}
				
				if( !CanHitUnit(hitUnit) )
				{
					return false;
				}

				hitUnit.RemoveAnimationLayer("SewerWaterSplash", "Play");
				// Falls through to return false, even though the layer was removed.
				break;
			case "-1":
			case "0":
			case "1":
				// While the player is in another room and the data lacks "NoReveal", the value
				// goes to TryTriggerReveal and the flow is left unchanged. In both branches the
				// value is saved and applied on the next construction.
				if (mOwner.World.CurrentRoom != mOwner.Room && !m.Data.Contains("NoReveal"))
				{
					mOwner.World.TryTriggerReveal(mOwner, m.Message);
				}
				else
				{
					int flowDir = int.Parse(m.Message);
					SetFlowDir(flowDir);
				}

				mOwner.SetSavedUnitInfo("WaterDirection", m.Message);

				return true;
		}

		return false;
	}
	#endregion Public Overrides

	/// <summary>
	/// Rejects null and units tagged "Emitted".
	/// </summary>
	protected bool CanHitUnit(FUnit unit)
	{
		if (unit == null)
			return false;

		if (unit.IsTag("Emitted"))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the last obstructing unit on the tile other than the owner, or null.
	/// </summary>
	protected FUnit GetUnitOnTileThatIsntMe()
	{
		var tile = mOwner.World.GetTile(mOwner.TilePosition);

		if (tile == null)
			return null;

		FUnit theUnit = null;

		for (int i = 0; i < tile.Units.Count; ++i)
		{
			var u = tile.Units[i];

			if (u.ID == mOwner.ID) {
				continue;
			}

			if (u == mOwner || !u.Obstructs) {
				continue;
			}

			theUnit = u;
		}

		return theUnit;
	}

	protected void SetFlowDir(int dir)
	{
		int beforeFlowDir = mFlowDirection;
		// Example: start -1 with dir 1 gives -1; with dir 0 gives 0.
		mFlowDirection = mStartFlowDirection * dir;

		SyncAnimation();

		//After setting flow direction, if this pipe was disabled before and has a unit on it, push it along
		if (beforeFlowDir == 0 && mFlowDirection != 0)
		{
			var unitOne = GetUnitOnTileThatIsntMe();
			if (CanHitUnit(unitOne))
			{
				DoHitUnit(unitOne);
			}
		}

		SyncPathingCost();

		// Subscribers, such as partner segments, resync their animation after every flow set.
		if (mFlowDirUpdated != null) {
			mFlowDirUpdated();
		}
	}

	protected void SyncPathingCost()
	{
		var tile = mOwner.World.GetTile(mOwner.TilePosition);

		if (tile != null)
		{
			// The tile's pathing-cost flag is on only while water flows.
			tile.SetUnitAffectsPathingCost(mOwner, mFlowDirection != 0);
		}
	}

	protected void SyncAnimation()
	{
		string animName = string.Empty;

		// Stopped tiles idle with these names or "Idle". Flowing partners replace them with turn
		// names.
		switch (mState) {
			case SewerWaterState.EXIT: animName = "Exit"; break;
			case SewerWaterState.ENTRANCE: animName = FlowDirection == 0 ? "Idle_Entrance" : "Entrance"; break;
		}

		if (FlowDirection == 0)
		{
			SetFacingFromDir(mStartFlowDirection);
			mOwner.SetFacing(mFlowFacing);

			string idleAnimName = animName.Valid() ? animName : "Idle";
			mOwner.SetIdle(idleAnimName, true, true);
		}
		else
		{
			SetFacingFromDir(mFlowDirection);

			if (mConnectedSegment != null)
			{
				if (mConnectedSegment.IsVert)
				{
					if (mConnectedSegment.FlowDirection > 0)
					{
						// Example: a partner flowing up (1) at y=6 with this tile at y=5 gives
						// true.
						mLeadsToSegment = mConnectedSegment.mOwner.TilePosition.y > mOwner.TilePosition.y;
					}
					else
					{
						mLeadsToSegment = mConnectedSegment.mOwner.TilePosition.y < mOwner.TilePosition.y;
					}
				}
				else
				{
					if( mConnectedSegment.FlowDirection > 0 )
					{
						mLeadsToSegment = mConnectedSegment.mOwner.TilePosition.x > mOwner.TilePosition.x;
					}
					else
					{
						mLeadsToSegment = mConnectedSegment.mOwner.TilePosition.x < mOwner.TilePosition.x;
					}
				}

				mOwner.SetFacing(mFlowFacing);

				if (mLeadsToSegment)
				{
					// Chooses left or right by comparing this tile's left with the partner's
					// forward vector.
					if (mOwner.Left() == mConnectedSegment.mOwner.Forward())
					{
						animName = "Turn_Left";
					}
					else
					{
						animName = "Turn_Right";
					}
				}
				else
				{
					if (mConnectedSegment.mOwner.Left() == mOwner.Forward())
					{
						animName = "Turn_Left";
					}
					else
					{
						animName = "Turn_Right";
					}

					// When the partner leads into this tile, this tile takes on the partner's
					// facing.
					mOwner.SetFacing(mConnectedSegment.Owner.Facing);
				}
			}
			else {
				mOwner.SetFacing(mFlowFacing);
			}

			string flowAnimName = animName.Valid() ? animName : "Flow";
			if (mHackFlowAnimOverride.Valid()) {
				flowAnimName = mHackFlowAnimOverride;
			}

			mOwner.PlayAnim(flowAnimName, true, 0, true);
		}
	}

	private void SetFacingFromDir(int dir)
	{
		if (mIsVert) {
			// A sign of 1 gives UP or RIGHT; any other value, including 0 and -1, gives DOWN or
			// LEFT.
			mFlowFacing = dir == 1 ? FAnimEntry.AnimFacing.UP : FAnimEntry.AnimFacing.DOWN;
		}
		else {
			mFlowFacing = dir == 1 ? FAnimEntry.AnimFacing.RIGHT : FAnimEntry.AnimFacing.LEFT;
		}
	}
}
