/*
 * Holds one queued animation request. A null StartFrame lets FAnimator choose the frame.
 */
using UnityEngine;

public class FAnimStartData
{
    public int AnimType { get; set; }
    public bool Loop { get; set; }
    public int? StartFrame { get; set; }
}
