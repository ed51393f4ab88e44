/*
 * Row of three lights that signals nearby secrets. At most once a second, and not while the world
 * is logic-paused, it finds the closest secret start data in any room. The nearer it is, the more
 * of the red, yellow, green sequence lights up, and the rest turn grey. The stack runs vertically
 * on widescreen and horizontally otherwise. It ticks only between stage add and removal, while its
 * update handler is registered.
 */
using System.Linq;
using UnityEngine;

public class FXmasLightsNode : FNode
{
	protected static Color[] cLightColors = new Color[] {
		Color.red,
		Color.yellow,
		Color.green
	};

	protected const float cTimeBetweenUpdates = 1f;

	/// <summary>
	/// Secrets at this tile distance or farther are ignored.
	/// </summary>
	protected const float cMaxSecretDistance = 15f;

	protected FSprite[] mLights;

	protected FNodeStack mLightStack;

	protected FSprite mBG;

	protected float mLastUpdate;

	public FXmasLightsNode(string name) : base(name)
	{
		mBG = new FSprite(this.Name + ".BG", "BlackSquare.png");
		mBG.ExpandToFill(this, 0.0f, 0.0f);
		mBG.SetParent(this);
		mLightStack = new FNodeStack(this.Name + ".LightStack", (!Futile.Screen.IsWidescreen) ? FNodeStack.Modes.CENTERED_LEFT_TO_RIGHT : FNodeStack.Modes.CENTERED_TOP_TO_BOTTOM, 16.0f);
		mLightStack.SetParent(mBG);
	}

	protected void Layout()
	{
		// Each light's edge is the node's cross extent minus 16: height when not widescreen, width
		// on widescreen.
		float lightSize = ((!Futile.Screen.IsWidescreen) ? Extents.height : Extents.width) - 16.0f;
		// Lights are built once, sized from the first layout; later resizes only re-dock the
		// stack.
		if (mLights == null)
		{
			mLights = new FSprite[3];
			for (int i = 0; i < mLights.Length; i++)
			{
				mLights[i] = new FSprite(this.Name + ".Light_" + i, "WhiteSquare.png");
				mLightStack.StackChild(mLights[i], new Vector2(lightSize, lightSize), new Vector2(0f, 0f));
			}
		}
		if (Futile.Screen.IsWidescreen)
		{
			mLightStack.DockInside(mBG, FNode.InnerDock.CENTER, lightSize, Extents.height - 32f, 0.0f, 0.0f);
		}
		else
		{
			mLightStack.DockInside(mBG, FNode.InnerDock.CENTER, Extents.width - 32f, lightSize, 0.0f, 0.0f);
		}
	}

	public override void SelfResizeExtents()
	{
		base.SelfResizeExtents();
		Layout();
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		Layout();
		if (Futile.Instance != null)
		{
			Futile.Instance.AddSignalUpdate(HandleUpdate);
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		if (Futile.Instance != null)
		{
			Futile.Instance.RemoveSignalUpdate(HandleUpdate);
		}
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();
		if (FApp.World != null && FApp.World.State == FWorld.GameState.LOGIC_PAUSED)
		{
			return;
		}
		// mLastUpdate is reset only inside UpdateLights.
		if (Time.time - mLastUpdate >= cTimeBetweenUpdates)
		{
			UpdateLights();
		}
	}

	protected void UpdateLights()
	{
		if (FApp.World == null)
		{
			return;
		}
		// The test is strictly less-than, so a secret exactly 15 away does not count.
		float nearestDistance = cMaxSecretDistance;
		bool secretInRange = false;
		foreach (FRoom room in FApp.World.Rooms)
		{
			foreach (FProtoUnitStartData startData in from sd in room.ActiveStartDatas
			where sd.IsSecret()
			select sd)
			{
				float distance = startData.Position.DistanceTo(FWorld.Player.TilePosition);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					secretInRange = true;
				}
			}
		}
		// Closeness maps 15 to 0 and 2 to 1, clamped; 8.5 tiles gives 0.5.
		float closeness = Mathf.InverseLerp(cMaxSecretDistance, 2f, nearestDistance);
		// With three lights the thresholds are 0, 0.5 and 1: any secret in range lights red, 8.5
		// or closer adds yellow, and 2 or closer lights all three.
		float thresholdStep = 1f / (mLights.Length - 1);
		for (int i = 0; i < mLights.Length; i++)
		{
			FSprite light = mLights[i];
			float threshold = thresholdStep * i;
			if (secretInRange && threshold <= closeness)
			{
				light.Color = FXmasLightsNode.cLightColors[i];
			}
			else
			{
				light.Color = Color.gray;
			}
		}
		mLastUpdate = Time.time;
	}
}
