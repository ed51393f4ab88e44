// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Mathf, Color, Rect, Bounds,
// Plane, Ray, Random and AnimationCurve, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float maths as in Unity.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Floor(float f) { return (float)Math.Floor(f); }

        /// <summary>
        /// Rounds half to even, as Unity (Math.Round) does.
        /// </summary>
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

        public static float InverseLerp(float a, float b, float value)
        {
            return a != b ? Clamp01((value - a) / (b - a)) : 0f;
        }

        /// <summary>
        /// True when the two differ by less than 1e-5.
        /// </summary>
        public static bool Approximately(float a, float b)
        {
            // Unlike this stub, Unity scales the tolerance with the values, roughly a millionth of
            // the larger one. So 100 and 100.00005 are equal in Unity but not here, and 1e-8 and
            // 2e-8 are equal here but not in Unity.
            return Math.Abs(a - b) < 1e-5f;
        }

        /// <summary>
        /// Smooth gradient noise in [0, 1] (Perlin's improved noise on a fixed permutation).
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x) & 255;
            int yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x);
            float yf = y - (float)Math.Floor(y);
            float u = Fade(xf);
            float v = Fade(yf);
            int aa = Perm(Perm(xi) + yi), ab = Perm(Perm(xi) + yi + 1);
            int ba = Perm(Perm(xi + 1) + yi), bb = Perm(Perm(xi + 1) + yi + 1);
            float x1 = LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
            float x2 = LerpUnclamped(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
            return Clamp01((LerpUnclamped(x1, x2, v) + 1f) * 0.5f);
        }

        private static int[] sPerm;

        private static int Perm(int i)
        {
            if (sPerm == null)
            {
                int[] p = new int[256];
                System.Random r = new System.Random(0);
                for (int k = 0; k < 256; k++)
                {
                    p[k] = k;
                }
                for (int k = 255; k > 0; k--)
                {
                    int j = r.Next(k + 1);
                    int t = p[k];
                    p[k] = p[j];
                    p[j] = t;
                }
                sPerm = p;
            }
            return sPerm[i & 255];
        }

        private static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

        private static float Grad(int hash, float x, float y)
        {
            switch (hash & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }
    }

    /// <summary>
    /// An RGBA colour of floats in 0..1.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        /// <summary>
        /// Unity's Color.yellow is not pure yellow: its green is 235/255 and its blue is 4/255.
        /// This stub gives (1, 1, 0, 1), so a colour compared with or blended from it differs
        /// slightly from Unity.
        /// </summary>
        public static Color yellow { get { return new Color(1f, 1f, 0f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }

        /// <summary>
        /// Equal when each pair of channels is (Mathf.Approximately).
        /// </summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            return Mathf.Approximately(lhs.r, rhs.r) && Mathf.Approximately(lhs.g, rhs.g) && Mathf.Approximately(lhs.b, rhs.b) && Mathf.Approximately(lhs.a, rhs.a);
        }

        public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

        public bool Equals(Color other) { return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a); }
        public override bool Equals(object other) { return other is Color && Equals((Color)other); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        /// <summary>
        /// Unity prints a colour as "RGBA(1.000, 0.000, 0.000, 1.000)", with three decimals. This
        /// stub prints "[1 0 0 1]", so text built from a colour reads differently.
        /// </summary>
        public override string ToString() { return "[" + r + " " + g + " " + b + " " + a + "]"; }
    }

    /// <summary>
    /// An axis-aligned rectangle: position (x, y) is its minimum corner.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float mX;
        private float mY;
        private float mWidth;
        private float mHeight;

        public Rect(float x, float y, float width, float height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public Rect(Rect source) : this(source.mX, source.mY, source.mWidth, source.mHeight)
        {
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float x { get { return mX; } set { mX = value; } }
        public float y { get { return mY; } set { mY = value; } }
        public float width { get { return mWidth; } set { mWidth = value; } }
        public float height { get { return mHeight; } set { mHeight = value; } }

        public Vector2 size
        {
            get { return new Vector2(mWidth, mHeight); }
            set { mWidth = value.x; mHeight = value.y; }
        }

        public Vector2 center
        {
            get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); }
            set { mX = value.x - mWidth / 2f; mY = value.y - mHeight / 2f; }
        }

        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }

        /// <summary>
        /// Setting a minimum edge keeps the maximum edge where it is, as in Unity.
        /// </summary>
        public float xMin
        {
            get { return Math.Min(mX, mX + mWidth); }
            set { float oldMax = xMax; mX = value; mWidth = oldMax - mX; }
        }

        public float yMin
        {
            get { return Math.Min(mY, mY + mHeight); }
            set { float oldMax = yMax; mY = value; mHeight = oldMax - mY; }
        }

        public float xMax
        {
            get { return Math.Max(mX, mX + mWidth); }
            set { mWidth = value - mX; }
        }

        public float yMax
        {
            get { return Math.Max(mY, mY + mHeight); }
            set { mHeight = value - mY; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return Contains(new Vector2(point.x, point.y));
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.mX == rhs.mX && lhs.mY == rhs.mY && lhs.mWidth == rhs.mWidth && lhs.mHeight == rhs.mHeight;
        }

        public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

        public bool Equals(Rect other) { return this == other; }
        public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return HashCode.Combine(mX, mY, mWidth, mHeight); }
        /// <summary>
        /// Unity prints a rectangle as "(x:0.00, y:0.00, width:1.00, height:1.00)". This stub
        /// prints the four raw numbers in brackets, e.g. "[0 0 1 1]".
        /// </summary>
        public override string ToString() { return "[" + mX + " " + mY + " " + mWidth + " " + mHeight + "]"; }
    }

    /// <summary>
    /// An axis-aligned box given by centre and extents.
    /// </summary>
    public struct Bounds
    {
        private Vector3 mCenter;
        private Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size)
        {
            mCenter = center;
            mExtents = size * 0.5f;
        }

        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }

        public Vector3 min { get { return mCenter - mExtents; } }
        public Vector3 max { get { return mCenter + mExtents; } }

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        /// <summary>
        /// Distance along the ray to the box, or false when the ray misses it (slab test).
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo[i] || o > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = Math.Max(tMin, 0f);
            return tMax >= tMin && tMax >= 0f;
        }
    }

    /// <summary>
    /// A plane through a point with a normal.
    /// </summary>
    public struct Plane
    {
        private Vector3 mNormal;
        private float mDistance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            mNormal = inNormal.normalized;
            mDistance = -Vector3.Dot(mNormal, inPoint);
        }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(mNormal, point) + mDistance; }

        /// <summary>
        /// True when the two points' distances have the same sign: both in front, both behind, or both on the plane.
        /// </summary>
        public bool SameSide(Vector3 inPt0, Vector3 inPt1)
        {
            // Unity counts a distance of exactly 0 as behind the plane, so a point on the plane
            // and a point behind it are on the same side there. Here Math.Sign(0) is 0, so such a
            // pair gives false.
            return Math.Sign(GetDistanceToPoint(inPt0)) == Math.Sign(GetDistanceToPoint(inPt1));
        }
    }

    /// <summary>
    /// A half-line from an origin along a unit direction.
    /// </summary>
    public struct Ray
    {
        private Vector3 mOrigin;
        private Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            mOrigin = origin;
            mDirection = direction.normalized;
        }

        public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }

        public Vector3 GetPoint(float distance) { return mOrigin + mDirection * distance; }
    }

    /// <summary>
    /// The engine's random numbers: one seeded generator.
    /// </summary>
    public static class Random
    {
        private static System.Random sRandom = new System.Random();

        /// <summary>
        /// A seed gives System.Random's sequence, not the sequence Unity's own generator would give
        /// for that seed. Seeded runs repeat here but do not match Unity's numbers.
        /// </summary>
        public static void InitState(int seed) { sRandom = new System.Random(seed); }

        /// <summary>
        /// A float in [min, max].
        /// </summary>
        public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = sRandom.NextDouble() * Math.PI * 2;
                double radius = Math.Sqrt(sRandom.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }

    /// <summary>
    /// A curve that goes in a straight line from its first key to its second, holding each key's value beyond it.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private float mTimeStart;
        private float mValueStart;
        private float mTimeEnd;
        private float mValueEnd;

        private AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            mTimeStart = timeStart;
            mValueStart = valueStart;
            mTimeEnd = timeEnd;
            mValueEnd = valueEnd;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        public float Evaluate(float time)
        {
            return Mathf.Lerp(mValueStart, mValueEnd, Mathf.InverseLerp(mTimeStart, mTimeEnd, time));
        }
    }
}
