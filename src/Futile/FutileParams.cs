using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How Futile sets up the screen: the orientations allowed, the resolution levels and the origin.
/// </summary>
public class FutileParams
{
    /// <summary>
    /// One resolution level: used while the screen's longer side is at most MaxLength pixels.
    /// </summary>
    public class ResolutionLevel
    {
        public float MaxLength;
        public float DisplayScale;
        public float ResourceScale;
        public string ResourceSuffix;
    }

    public List<ResolutionLevel> ResolutionLevels = new List<ResolutionLevel>();

    public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown, ScreenOrientation singleOrientation)
    {
        SupportsLandscapeLeft = supportsLandscapeLeft;
        SupportsLandscapeRight = supportsLandscapeRight;
        SupportsPortrait = supportsPortrait;
        SupportsPortraitUpsideDown = supportsPortraitUpsideDown;
        SingleOrientation = singleOrientation;
        Origin = new Vector2(0.5f, 0.5f);
    }

    public bool SupportsLandscapeLeft { get; set; }
    public bool SupportsLandscapeRight { get; set; }
    public bool SupportsPortrait { get; set; }
    public bool SupportsPortraitUpsideDown { get; set; }
    public ScreenOrientation SingleOrientation { get; set; }

    /// <summary>
    /// Where the stage origin sits on the screen, as a fraction of its size ((0.5, 0.5) is the centre).
    /// </summary>
    public Vector2 Origin { get; set; }

    public void AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
    {
        ResolutionLevels.Add(new ResolutionLevel { MaxLength = maxLength, DisplayScale = displayScale, ResourceScale = resourceScale, ResourceSuffix = resourceSuffix });
        ResolutionLevels.Sort((a, b) => a.MaxLength.CompareTo(b.MaxLength));
    }
}
