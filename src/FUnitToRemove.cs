/*
 * Pairs a unit with Delay and Time floats; the constructor sets nothing.
 */
using UnityEngine;

public class FUnitToRemove  
{
    public FUnit Unit
    { 
        get; set; 
    }


    public float Delay
    {
        get;
        set;
    }

    public float Time
    {
        get;
        set;
    }


    public FUnitToRemove ()
    {

    }


}
