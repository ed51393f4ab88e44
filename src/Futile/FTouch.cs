using UnityEngine;

/// <summary>
/// One finger (or the mouse) on the screen, as the touch manager hands it to the touchables.
/// </summary>
public class FTouch
{
    public int FingerId { get; set; }

    /// <summary>
    /// In global points.
    /// </summary>
    public Vector2 Position { get; set; }

    /// <summary>
    /// In screen pixels, origin bottom left.
    /// </summary>
    public Vector2 RawPosition { get; set; }

    public TouchPhase Phase { get; set; }
}
