using UnityEngine;

/// <summary>
/// A mark on a progress bar: from this fraction on, the bar takes this colour.
/// </summary>
public class FUIProgressBarPoint
{
    public FUIProgressBarPoint(float percentage, Color color)
    {
        Percentage = percentage;
        Color = color;
    }

    public float Percentage { get; protected set; }

    public Color Color { get; set; }
}
