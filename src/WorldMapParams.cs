/*
 * Plain settable holder for Width, Height, MinScale, MaxScale, ScaleInterval and a Bounds
 * rectangle, with no validation and only zero defaults.
 */
using UnityEngine;


public class WorldMapParams
{
public float Width
    {
        get; set;
    }


    public float Height
    {
        get; set;
    }


    public float MinScale
    {
        get; set;
    }


    public float MaxScale
    {
        get; set;
    }


    public float ScaleInterval
    {
        get; set;
    }


    public Rect Bounds
    {
        get; set;
    }

}
