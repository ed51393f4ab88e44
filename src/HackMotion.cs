/*
 * Moves the object back and forth along its forward axis around its start position, each instance
 * with a random phase.
 */
using UnityEngine;

public class HackMotion : MonoBehaviour
{
    public float Distance = 1.0f;

    protected Vector3 StartPos;
    protected float Offset;

    // Use this for initialization
    void Start()
    {
        StartPos = gameObject.transform.position;
        Offset = FRandom.Generic.RangeFloat(0.0f, 2.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // The amplitude is half of Distance, so the full travel is Distance. Real time keeps it
        // moving even when the time scale is zero.
        gameObject.transform.position = StartPos +
            0.5f * Distance * gameObject.transform.forward *
            Mathf.Sin(Offset + Time.realtimeSinceStartup);
    }
}
