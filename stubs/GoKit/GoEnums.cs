// Replaces GoKit's enums (the tweening library, as the maker modified it): only the values the game
// names. TimeScaleIndependentFixedUpate (sic) is the maker's: those tweens run on the world's game
// clock, advanced by Go.HandleFWorldUpdate; the game also casts 4 to it.

/// <summary>
/// When a tween advances: in Go's Update, LateUpdate or FixedUpdate, or on the world's clock.
/// </summary>
public enum GoUpdateType
{
    Update = 0,
    LateUpdate = 1,
    FixedUpdate = 2,
    TimeScaleIndependentFixedUpate = 4
}

/// <summary>
/// The easing curves the game names (see GoTweenUtils.easeFunctionForType).
/// </summary>
public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    QuadIn,
    QuadOut,
    QuadInOut,
    ExpoIn,
    ExpoOut,
    ExpoInOut,
    CircIn,
    CircOut,
    BackIn,
    BackOut,
    BounceOut
}

/// <summary>
/// How a tween of several iterations repeats: from its start each time, or back and forth.
/// </summary>
public enum GoLoopType
{
    RestartFromBeginning,
    PingPong
}

/// <summary>
/// Where a path tween turns its target; only None is used.
/// </summary>
public enum GoLookAtType
{
    None
}
