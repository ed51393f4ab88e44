/*
 * Moves the camera smoothly toward a point. TransitionTo stores a target, and Update applies
 * Vector3.SmoothDamp with Damping until the camera is within one unit, where it stops without
 * snapping. GetOrthoSize picks a size by screen orientation.
 */
using UnityEngine;

public class FCamera : MonoBehaviour
{
    public enum Modes
    {
        None,
        World,
    }

    public Modes Mode;
    public float Damping = 0.1f;
    public float OrthoDamping = 0.25f;
    public float OrthoSizeHorizontal = 4f;
    public float OrthoSizeVertical = 5f;

    protected Vector3 mSmoothDampVelocity = Vector3.zero;
    protected Vector3 mDesiredPosition;
    protected float mSmoothOrthoVelocity;
    protected bool mTransitionToDesiredPosition;

    private void Awake() { }
    private void Start() { }

    public float GetOrthoSize()
    {
        // Only a landscape screen (width greater than height) uses OrthoSizeHorizontal; square and
        // portrait screens use OrthoSizeVertical.
        if (Screen.width > Screen.height)
        {
            return OrthoSizeHorizontal;
        }
        else
        {
            return OrthoSizeVertical;
        }
    }

    public void Initialize()
    {
        Mode = Modes.World;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        if (mTransitionToDesiredPosition)
        {
            Vector3 newPosition = Vector3.SmoothDamp(transform.position, mDesiredPosition, ref mSmoothDampVelocity, Damping, float.PositiveInfinity, deltaTime);
            transform.position = newPosition;

            if ((transform.position - mDesiredPosition).magnitude < 1)
            {
                mTransitionToDesiredPosition = false;
            }
        }
    }

    public void TransitionTo(Vector3 point)
    {
        mDesiredPosition = point;
        mTransitionToDesiredPosition = true;

    }

    /// <summary>
    /// Jumps at once but leaves any active transition running, so Update keeps pulling toward
    /// mDesiredPosition.
    /// </summary>
    public void SetPosition(Vector3 point)
    {
        transform.position = point;
    }
}
