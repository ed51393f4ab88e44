// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: renderers, animation, audio, UI
// canvas, particles, cloth and rigid bodies. Nothing is drawn, played or simulated: each keeps what it is
// given and answers from that.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Draws something (nothing is drawn here): keeps its materials, sorting and switches.
    /// </summary>
    public class Renderer : Component
    {
        private Material mSharedMaterial;
        private bool mMaterialIsCopy;
        private Material[] mMaterials;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }

        public Material sharedMaterial
        {
            get { return mSharedMaterial; }
            set { mSharedMaterial = value; mMaterialIsCopy = false; }
        }

        /// <summary>
        /// This renderer's own copy of the shared material, made when first asked for, as in Unity.
        /// </summary>
        public Material material
        {
            get
            {
                if (!mMaterialIsCopy)
                {
                    mSharedMaterial = mSharedMaterial != null ? new Material(mSharedMaterial) : new Material((Shader)null);
                    mMaterialIsCopy = true;
                }
                return mSharedMaterial;
            }
            set
            {
                mSharedMaterial = value;
                mMaterialIsCopy = true;
            }
        }

        public Material[] materials
        {
            get { return mMaterials ?? (mMaterials = new Material[] { material }); }
            set { mMaterials = value; }
        }

        public Material[] sharedMaterials
        {
            get { return mMaterials ?? new Material[] { mSharedMaterial }; }
            set { mMaterials = value; }
        }

        /// <summary>
        /// The world box of what it draws: a sprite's size, else a unit box, scaled at its position.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one;
                SpriteRenderer sr = this as SpriteRenderer;
                if (sr != null && sr.sprite != null)
                {
                    size = sr.sprite.bounds.size;
                }
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }

        /// <summary>
        /// True while enabled, active and inside the view of an enabled camera.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Bounds b = bounds;
                foreach (Camera cam in Camera.allCameras)
                {
                    Vector3 lo = cam.WorldToViewportPoint(b.min);
                    Vector3 hi = cam.WorldToViewportPoint(b.max);
                    if (Math.Max(lo.x, hi.x) >= 0f && Math.Min(lo.x, hi.x) <= 1f && Math.Max(lo.y, hi.y) >= 0f && Math.Min(lo.y, hi.y) <= 1f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Draws a sprite (nothing is drawn here).
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Holds the mesh a MeshRenderer draws.
    /// </summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>
    /// State of an Animator layer.
    /// </summary>
    public struct AnimatorStateInfo
    {
        public float length { get; set; }

        public bool IsName(string name)
        {
            return false;
        }
    }

    /// <summary>
    /// Plays animation state machines (nothing is animated here): keeps the parameters it is given.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        private readonly HashSet<string> mTriggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { mTriggers.Add(name); }
        public void SetBool(string name, bool value) { mParameters[name] = value; }
        public void SetFloat(string name, float value) { mParameters[name] = value; }
        public void SetInteger(string name, int value) { mParameters[name] = value; }

        public void Play(string stateName)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }

    /// <summary>
    /// A script run by Animator states; the Animator here has no states, so it is never called.
    /// </summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// Legacy animation player: it has no clips here.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new object[0].GetEnumerator();
        }
    }

    /// <summary>
    /// Plays a clip (silently): it counts as playing for the clip's length, scaled by pitch, or until
    /// stopped; a looping one until stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool mPlaying;
        private float mStartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panStereo { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!mPlaying || clip == null)
                {
                    return false;
                }
                if (!loop && time >= clip.length)
                {
                    mPlaying = false;
                }
                return mPlaying;
            }
        }

        /// <summary>
        /// Seconds into the clip.
        /// </summary>
        public float time
        {
            get
            {
                float t = (Time.unscaledTime - mStartTime) * Math.Abs(pitch);
                return loop && clip != null && clip.length > 0f ? t % clip.length : t;
            }
            set
            {
                mStartTime = Time.unscaledTime - value / Math.Max(Math.Abs(pitch), 0.0001f);
            }
        }

        public void Play()
        {
            mPlaying = true;
            mStartTime = Time.unscaledTime;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }

    /// <summary>
    /// Hears the scene (nothing is heard here).
    /// </summary>
    public class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Root of Unity UI (nothing is drawn here).
    /// </summary>
    public class Canvas : Behaviour
    {
    }

    /// <summary>
    /// A particle effect: there are no particles here, so playing, stopping and clearing change nothing.
    /// </summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }

    /// <summary>
    /// Cloth simulation (none here): keeps its accelerations.
    /// </summary>
    public class Cloth : Component
    {
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
    }

    public enum ForceMode
    {
        Force,
        Impulse
    }

    /// <summary>
    /// A rigid body: forces change its velocities as Unity's would (nothing integrates them here).
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float maxAngularVelocity { get; set; } = 7f;

        public Vector3 worldCenterOfMass { get { return transform.position; } }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        private Vector3 Change(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    return force * (Time.fixedDeltaTime / mass);
                case ForceMode.Impulse:
                    return force / mass;
                default:
                    return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            velocity += Change(force, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            Vector3 w = angularVelocity + Change(torque, mode);
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        /// <summary>
        /// A push away from the explosion, weaker with distance, none beyond the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = worldCenterOfMass - from;
            float distance = d.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 0f ? d / distance : Vector3.up) * explosionForce * falloff, ForceMode.Force);
        }
    }

    /// <summary>
    /// A link between two bodies (nothing is simulated here).
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class FixedJoint : Joint
    {
    }
}
