/*
 * Turns this object to face the world camera each frame, either fully or only around world Y; it
 * does nothing while FApp.World is null.
 */
using UnityEngine;

public class FBillboard : MonoBehaviour
{
    public enum RotationTypes
    {
        Full,
        RotateAroundWorldY
    }

    public RotationTypes RotationType = RotationTypes.RotateAroundWorldY;

    private void Update()
    {
        if (FApp.World == null)
        {
            return;
        }

        Camera camera = FApp.World.Camera;

        if (RotationType == RotationTypes.Full)
        {
            if (camera.orthographic)
            {
                // Orthographic cameras use the view direction, not the camera position, so every
                // billboard turns the same way.
                transform.LookAt(transform.position - camera.transform.forward, camera.transform.up);
            }
            else
            {
                transform.LookAt(camera.transform.position, camera.transform.up);
            }
        }
        else if (RotationType == RotationTypes.RotateAroundWorldY)
        {

            Vector3 cameraDirection;

            if (camera.orthographic)
            {
                cameraDirection = -camera.transform.forward;
            }
            else
            {
                cameraDirection = camera.transform.position - transform.position;
            }

            cameraDirection.y = 0.0f;

            Vector3 desiredForward = transform.forward;
            desiredForward.y = 0.0f;

            float angleBetween = Vector3.Angle(cameraDirection, desiredForward);
            // The Y of the cross product sets the turn direction. Forward (0,0,1) and camera
            // direction (1,0,0) give +1, so the 90 degree turn stays positive.
            float dot = Vector3.Cross(desiredForward, cameraDirection).y;

            if (dot < 0.0f)
            {
                angleBetween = -angleBetween;
            }

            transform.Rotate(Vector3.up, angleBetween, Space.World);
        }
    }
}
