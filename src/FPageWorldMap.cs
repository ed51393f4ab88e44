using UnityEngine;

/// <summary>
/// The world map: while it is on stage the world is paused and shows its overview map
/// (FWorld.ShowMap). A drag scrolls the map, which keeps gliding after release while TouchDown is
/// false; the close button or Escape go back to the world. The map keeps the scale that fits it
/// to the screen: FWorld's zoom limits (BuildMap) are both 1, so the page offers no zoom.
/// </summary>
public class FPageWorldMap : FUIPage
{
    public static readonly Vector2 cCloseButtonSize = new Vector2(192f, 64f);
    public const float cMargin = 32f;

    protected FUICollider mMapCollider;
    protected FUIButton mCloseButton;
    protected Vector2 mLastTouchPos = Vector2.zero;

    /// <summary>
    /// True while a finger is on the map; FWorld only lets the map glide when it is false.
    /// </summary>
    public bool TouchDown { get; protected set; }

    /// <summary>
    /// The full-screen map collider is added first, so the buttons above it take their own
    /// presses.
    /// </summary>
    public FPageWorldMap(string name) : base(name)
    {
        mMapCollider = new FUICollider(Name + ".MapCollider");
        mMapCollider.SetParent(this);
        mMapCollider.AddSignalPress(HandleMapPress);
        mMapCollider.AddSignalMove(HandleMapMove);
        mMapCollider.AddSignalRelease(HandleMapRelease);
        mMapCollider.AddSignalCancel(HandleMapRelease);

        mCloseButton = new FUIButton(Name + ".CloseButton");
        mCloseButton.SetBackground("Button004.png");
        mCloseButton.SetText(FLoc.GetString("CloseButton"), "DefaultStyle", 24);
        mCloseButton.AddHandleRelease(HandleCloseButton);
        mCloseButton.SetParent(this);

        Modal = true;
        TransitionStyle = TransitionStyles.Fade;
    }

    public override void LayoutPage()
    {
        base.LayoutPage();

        mMapCollider.DockInside(this, InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
        mCloseButton.DockInside(this, InnerDock.BOTTOM_RIGHT, cCloseButtonSize, -cMargin, cMargin);

        MarkDirtyRecursive();
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        TouchDown = false;
        if (FApp.World != null)
        {
            FApp.World.Pause(true, true);
            FApp.World.ShowMap();
        }
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
        TouchDown = false;
        if (FApp.World != null)
        {
            FApp.World.HideMap();
            FApp.World.UnPause();
        }
    }

    public override bool HandleInput(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClosePage();
            return true;
        }
        return false;
    }

    protected void ClosePage()
    {
        FApp.SoundManager.PlaySoundSet("UI.Inventory.Close");
        FApp.HUD.PopPage(this);
    }

    protected void HandleCloseButton(FUIButton button, FTouch touch)
    {
        ClosePage();
    }

    /// <summary>
    /// A press stops any glide left from the last drag.
    /// </summary>
    protected void HandleMapPress(FUICollider collider, FTouch touch)
    {
        TouchDown = true;
        mLastTouchPos = touch.RawPosition;
        if (FApp.World != null)
        {
            FApp.World.ScrollWorldMap(Vector2.zero, true);
        }
    }

    /// <summary>
    /// The map moves with the finger: the screen move is turned into world units through the world
    /// camera, the map's parent.
    /// </summary>
    protected void HandleMapMove(FUICollider collider, FTouch touch)
    {
        if (FApp.World == null || FApp.World.Camera == null)
        {
            return;
        }

        Vector3 from = FApp.World.Camera.ScreenToWorldPoint(mLastTouchPos);
        Vector3 to = FApp.World.Camera.ScreenToWorldPoint(touch.RawPosition);
        mLastTouchPos = touch.RawPosition;
        FApp.World.ScrollWorldMap(new Vector2(to.x - from.x, to.y - from.y), true);
    }

    protected void HandleMapRelease(FUICollider collider, FTouch touch)
    {
        TouchDown = false;
        if (FApp.World != null)
        {
            FApp.World.MapScrollEnded();
        }
    }
}
