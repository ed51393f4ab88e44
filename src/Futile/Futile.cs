using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The framework's MonoBehaviour: holds the screen, the atlases, the touch manager and the stages,
/// and each frame takes the touches, calls the update signal, runs the node actions and lays out
/// the nodes marked dirty. Focused nodes get the keys.
/// </summary>
public class Futile : MonoBehaviour
{
    protected static Futile sInstance;
    protected static List<FStage> sStages = new List<FStage>();
    protected static bool sCameraClearing = true;

    protected List<Action> mSignalUpdate = new List<Action>();
    protected List<FNode> mFocusNodes = new List<FNode>();

    public static Futile Instance
    {
        get { return sInstance; }
    }

    public static FScreen Screen { get; protected set; }

    public static FAtlasManager AtlasManager { get; protected set; }

    public static FTouchManager TouchManager { get; protected set; }

    public static bool IsInAGame { get; set; }

    /// <summary>
    /// Opens a keyboard for text entry: (on finish (done, text), options, text, placeholder).
    /// </summary>
    public Action<Action<bool, string>, FKeyboardOptions, string, string> OpenAppKeyboard { get; set; }

    protected void Awake()
    {
        sInstance = this;
    }

    public void Init(FutileParams futileParams)
    {
        Screen = new FScreen(futileParams);
        AtlasManager = new FAtlasManager();
        TouchManager = new FTouchManager();
        sStages.Clear();
    }

    protected void Update()
    {
        if (Screen == null || sInstance != this)
        {
            return;
        }
        Screen.Refresh();
        TouchManager.Update();

        List<FNode> focusNodes = new List<FNode>(mFocusNodes);
        for (int i = 0; i < focusNodes.Count; i++)
        {
            focusNodes[i].HandleFocusUpdate();
        }

        List<Action> handlers = new List<Action>(mSignalUpdate);
        for (int i = 0; i < handlers.Count; i++)
        {
            handlers[i]();
        }

        FNode.UpdateActions(Time.deltaTime);

        for (int i = 0; i < sStages.Count; i++)
        {
            sStages[i].Redraw();
        }
    }

    public void AddSignalUpdate(Action handler)
    {
        mSignalUpdate.Add(handler);
    }

    public void RemoveSignalUpdate(Action handler)
    {
        mSignalUpdate.Remove(handler);
    }

    /// <summary>
    /// Gives node the keyboard focus (alongside any other focused nodes).
    /// </summary>
    public void AddFocusNode(FNode node)
    {
        if (node != null && !mFocusNodes.Contains(node))
        {
            mFocusNodes.Add(node);
            node.HandleGainFocus();
        }
    }

    public void RemoveFocusNode(FNode node)
    {
        if (mFocusNodes.Remove(node))
        {
            node.HandleLoseFocus();
        }
    }

    public static void AddStage(FStage stage)
    {
        AddStageAtIndex(stage, sStages.Count);
    }

    /// <summary>
    /// Adds stage at index in draw order (0 is drawn first, beneath the others).
    /// </summary>
    public static void AddStageAtIndex(FStage stage, int index)
    {
        if (sStages.Contains(stage))
        {
            sStages.Remove(stage);
        }
        sStages.Insert(Mathf.Clamp(index, 0, sStages.Count), stage);
        if (!stage.OnStage)
        {
            stage.HandleAddedToStage();
        }
    }

    public static void RemoveStage(FStage stage)
    {
        if (sStages.Remove(stage))
        {
            stage.HandleRemovedFromStage();
        }
    }

    /// <summary>
    /// The stages in draw order (the first is drawn beneath the others).
    /// </summary>
    public static IList<FStage> Stages
    {
        get { return sStages.AsReadOnly(); }
    }

    public static FStage GetStage(string name)
    {
        for (int i = 0; i < sStages.Count; i++)
        {
            if (sStages[i].Name == name)
            {
                return sStages[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The mouse in global points.
    /// </summary>
    public static Vector2 GetMousePosition()
    {
        return Screen.ScreenToGlobal(Input.mousePosition);
    }

    /// <summary>
    /// Whether the UI camera clears the screen before drawing (nothing is drawn here; the setting is kept).
    /// </summary>
    public static void EnableCameraClearing(bool enable)
    {
        sCameraClearing = enable;
    }

    /// <summary>
    /// A world position seen by camera, in global points (z is the camera's depth).
    /// </summary>
    public static Vector3 WorldPositionToScreen(Camera camera, Vector3 worldPosition)
    {
        Vector3 pixels = camera.WorldToScreenPoint(worldPosition);
        Vector2 global = Screen.ScreenToGlobal(pixels);
        return new Vector3(global.x, global.y, pixels.z);
    }
}
