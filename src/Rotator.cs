/*
 * Spins the object about its y axis at rotateSpeed degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float rotateSpeed = 5.0f;

    void Update()
    {
        // rotate around y-axis
        transform.Rotate(new Vector3(0, rotateSpeed * Time.deltaTime, 0));
    }
}
