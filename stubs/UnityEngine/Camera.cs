// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Camera, with its screen, viewport
// and world conversions computed for real (orthographic and perspective). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox,
        SolidColor
    }

    /// <summary>
    /// A view of the world onto a rectangle of the screen. It looks along its transform's forward; the
    /// viewport runs from (0,0) at the bottom left to (1,1) at the top right of its rect.
    /// </summary>
    public class Camera : Behaviour
    {
        private float mAspect = -1f;

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// The enabled cameras of active objects, by depth.
        /// </summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> result = new List<Camera>();
                foreach (GameObject go in Engine.SceneGameObjects())
                {
                    if (go.mDestroyed || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Component c in go.mComponents)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled)
                        {
                            result.Add(cam);
                        }
                    }
                }
                result.Sort((a, b) => a.depth.CompareTo(b.depth));
                return result.ToArray();
            }
        }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
            }
            set
            {
                rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
            }
        }

        /// <summary>
        /// Width over height of the view, from its pixel rectangle unless set.
        /// </summary>
        public float aspect
        {
            get
            {
                if (mAspect > 0f)
                {
                    return mAspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set
            {
                mAspect = value;
            }
        }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>
        /// The world point at the screen pixel, position.z world units in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(origin, t.forward);
            }
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            Vector3 dir = (far - t.position).normalized;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return ViewportPointToRay(ScreenToViewportPoint(pos));
        }
    }
}
