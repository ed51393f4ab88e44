using System;
using UnityEngine;

/// <summary>
/// The screen in Futile's points: the pixel size (UnityEngine.Screen) over the display scale of the
/// resolution level in use. Raises the resize signal when the pixel size changes.
/// </summary>
public class FScreen
{
    protected FutileParams mParams;
    protected int mPixelWidth = -1;
    protected int mPixelHeight = -1;
    protected float mDisplayScale = 1.0f;
    protected event Action mSignalResize;

    public FScreen(FutileParams futileParams)
    {
        mParams = futileParams;
        Refresh();
    }

    public float Width { get; protected set; }
    public float Height { get; protected set; }

    public float HalfWidth
    {
        get { return Width / 2; }
    }

    public float HalfHeight
    {
        get { return Height / 2; }
    }

    public int IntHeight
    {
        get { return Mathf.RoundToInt(Height); }
    }

    public Vector2 Size
    {
        get { return new Vector2(Width, Height); }
    }

    /// <summary>
    /// Wider than 3:2 (a 16:9 phone is, a 4:3 tablet is not).
    /// </summary>
    public bool IsWidescreen
    {
        get { return Width > Height * 1.5f; }
    }

    public bool IsPortrait
    {
        get { return Height > Width; }
    }

    public bool IsLandscape
    {
        get { return Width >= Height; }
    }

    public void AddSignalResize(Action handler)
    {
        mSignalResize += handler;
    }

    /// <summary>
    /// From screen pixels (origin bottom left) to global points (origin at FutileParams.Origin).
    /// </summary>
    public Vector2 ScreenToGlobal(Vector2 pixels)
    {
        return new Vector2(pixels.x / mDisplayScale - mParams.Origin.x * Width, pixels.y / mDisplayScale - mParams.Origin.y * Height);
    }

    public Vector2 GlobalToScreen(Vector2 global)
    {
        return new Vector2((global.x + mParams.Origin.x * Width) * mDisplayScale, (global.y + mParams.Origin.y * Height) * mDisplayScale);
    }

    /// <summary>
    /// Takes the pixel size again; true (and the resize signal) when it changed.
    /// </summary>
    public bool Refresh()
    {
        if (Screen.width == mPixelWidth && Screen.height == mPixelHeight)
        {
            return false;
        }
        bool first = mPixelWidth < 0;
        mPixelWidth = Screen.width;
        mPixelHeight = Screen.height;
        mDisplayScale = 1.0f;
        float length = Mathf.Max(mPixelWidth, mPixelHeight);
        for (int i = 0; i < mParams.ResolutionLevels.Count; i++)
        {
            mDisplayScale = mParams.ResolutionLevels[i].DisplayScale;
            if (length <= mParams.ResolutionLevels[i].MaxLength)
            {
                break;
            }
        }
        Width = mPixelWidth / mDisplayScale;
        Height = mPixelHeight / mDisplayScale;
        if (!first && mSignalResize != null)
        {
            mSignalResize();
        }
        return true;
    }
}
