// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: colliders, layers and physics
// queries. Nothing moves by physics; the queries answer from the colliders of the scene (axis-aligned:
// rotation is not taken into account).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Layers by number; a name the game asks for gets the next free user layer (8 and up).
    /// </summary>
    public struct LayerMask
    {
        private static readonly List<string> sNames = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI", string.Empty, string.Empty
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = sNames.IndexOf(layerName);
            // An unlisted name is added here as a new layer in the next free slot (8 for the first
            // one), while Unity returns -1 for any layer name not set in the project; this stub
            // gives -1 only once all 32 slots are used.
            if (index < 0 && sNames.Count < 32)
            {
                sNames.Add(layerName);
                index = sNames.Count - 1;
            }
            return index;
        }
    }

    /// <summary>
    /// A 3D collider; its world box comes from its shape, position and scale.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                // Only scale is applied to the size and rotation is ignored, whereas Unity's
                // bounds is the world box that encloses the rotated collider.
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, abs));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null)
                {
                    return base.bounds;
                }
                Bounds local = sharedMesh.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, abs));
            }
        }
    }

    /// <summary>
    /// A contact between bodies; physics does not run here, so none is ever made by the engine.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    /// <summary>
    /// A 3D ray's hit.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    /// <summary>
    /// 3D queries against the colliders' world boxes.
    /// </summary>
    public static class Physics
    {
        public const int AllLayers = -1;

        /// <summary>
        /// Nothing sets layers to ignore each other here, so no two do.
        /// </summary>
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return false;
        }

        private static List<Collider> Colliders(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Object o in Engine.AllSceneObjects(false))
            {
                Collider c = o as Collider;
                if (c != null && c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                // The sphere is tested against the collider's axis-aligned world box, not against
                // its true shape as in Unity, so a mesh collider or a rotated box can count as
                // overlapping here when it would not in Unity.
                if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                float d;
                if (c.bounds.IntersectRay(ray, out d) && d <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.collider = c;
                    hit.distance = d;
                    hit.point = ray.GetPoint(d);
                    hits.Add(hit);
                }
            }
            // Hits come back sorted nearest first here, while Unity's RaycastAll gives them in no
            // guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    /// <summary>
    /// A 2D collider.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        /// <summary>
        /// Half the size of its world box.
        /// </summary>
        internal virtual Vector2 WorldExtents { get { return Vector2.zero; } }

        internal virtual bool IsCircle { get { return false; } }

        public Bounds bounds
        {
            get
            {
                Vector2 e = WorldExtents;
                return new Bounds(new Vector3(WorldCenter.x, WorldCenter.y, transform.position.z), new Vector3(e.x * 2f, e.y * 2f, 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 WorldExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override Vector2 WorldExtents { get { return new Vector2(WorldRadius, WorldRadius); } }

        internal override bool IsCircle { get { return true; } }
    }

    /// <summary>
    /// A 2D ray or shape cast's hit; it is "true" when it hit something.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>
    /// 2D queries against the scene's enabled 2D colliders (circles and axis-aligned boxes); triggers count.
    /// </summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        private static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Object o in Engine.AllSceneObjects(false))
            {
                Collider2D c = o as Collider2D;
                if (c != null && ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger))
                {
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>
        /// How far the point is outside the collider grown by the radius (0 or less: inside).
        /// </summary>
        internal static float DistanceTo(Collider2D c, Vector2 point, float radius)
        {
            Vector2 center = c.WorldCenter;
            CircleCollider2D circle = c as CircleCollider2D;
            if (circle != null)
            {
                return (point - center).magnitude - circle.WorldRadius - radius;
            }
            Vector2 e = c.WorldExtents;
            float dx = Math.Max(Math.Abs(point.x - center.x) - e.x, 0f);
            float dy = Math.Max(Math.Abs(point.y - center.y) - e.y, 0f);
            return (float)Math.Sqrt(dx * dx + dy * dy) - radius;
        }

        /// <summary>
        /// Where a circle of the radius moving from origin along dir first touches the collider.
        /// </summary>
        private static bool Cast(Collider2D c, Vector2 origin, float radius, Vector2 dir, float distance, out RaycastHit2D hit)
        {
            hit = new RaycastHit2D();
            Vector2 center = c.WorldCenter;
            float t;
            if (DistanceTo(c, origin, radius) <= 0f)
            {
                if (!queriesStartInColliders)
                {
                    return false;
                }
                t = 0f;
            }
            else if (c.IsCircle)
            {
                float r = ((CircleCollider2D)c).WorldRadius + radius;
                Vector2 m = origin - center;
                float b = Vector2.Dot(m, dir);
                float cc = Vector2.Dot(m, m) - r * r;
                float disc = b * b - cc;
                if (disc < 0f || b > 0f)
                {
                    return false;
                }
                t = -b - (float)Math.Sqrt(disc);
            }
            else
            {
                // The box is cast as axis-aligned and the transform's rotation is ignored, unlike
                // Unity. It is also grown by the radius with square corners, so a circle that
                // passes near a corner can hit sooner here than in Unity.
                Vector2 e = c.WorldExtents + new Vector2(radius, radius);
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                for (int i = 0; i < 2; i++)
                {
                    float o = i == 0 ? origin.x - center.x : origin.y - center.y;
                    float d = i == 0 ? dir.x : dir.y;
                    float ext = i == 0 ? e.x : e.y;
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (Math.Abs(o) > ext)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (-ext - o) / d, t2 = (ext - o) / d;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                if (tMax < tMin || tMax < 0f)
                {
                    return false;
                }
                t = Math.Max(tMin, 0f);
            }
            if (t > distance)
            {
                return false;
            }
            Vector2 at = origin + dir * t;
            Vector2 normal = (at - center).normalized;
            hit.collider = c;
            hit.distance = t;
            hit.point = t == 0f ? origin : at - normal * radius;
            return true;
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                RaycastHit2D hit;
                if (Cast(c, origin, radius, dir, distance, out hit))
                {
                    hits.Add(hit);
                }
            }
            // Colliders the circle already overlaps at the start all lie at distance 0: the deepest
            // overlap comes first (a melee hit's target before the wall behind it).
            hits.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance)
                : DistanceTo(a.collider, origin, radius).CompareTo(DistanceTo(b.collider, origin, radius)));
            return hits.ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleCastAll(origin, 0f, direction, distance, layerMask);
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = CircleCastAll(origin, radius, direction, distance, layerMask);
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (DistanceTo(c, point, radius) <= 0f)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }
    }
}
