/*
 * Plays AnimName on this game object, deferred to the end of the frame.
 */
using UnityEngine;

public class FPlayAnim : MonoBehaviour
{
    public string AnimName;

    public void Start()
    {
        FGameUtil.ExecuteAtEndOfFrame(() => gameObject.PlayAnim(AnimName, 1.0f, true, -1.0f));
    }
}
