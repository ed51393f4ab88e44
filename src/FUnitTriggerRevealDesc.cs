using UnityEngine;

public class FUnitTriggerRevealDesc 
{
    /// <summary>
    /// the unit that this trigger requires to enter the TimeTrigger
    /// </summary>
	public FUnit Unit;
    /// <summary>
    /// Text shown alongside the reveal of Unit when this trigger fires.
    /// </summary>
    public string Message;

}
