// Stand-in for the Unity engine: vectors, colours, rects, curves and Mathf.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>
        /// Equality here goes through the tolerant == operator, so vectors closer than 1e-5 count
        /// as Equal, whereas Unity's Equals compares the three components exactly.
        /// </summary>
        public override bool Equals(object other) => other is Vector3 v && this == v;

        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);

        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            // The passed array is kept as it is, so later writes to it change the curve; Unity
            // stores its keys natively and hands out copies.
            this.keys = keys;
        }

        /// <summary>
        /// Neighbouring keys are joined by straight lines, and times past either end are clamped to
        /// the end values; Unity's curve interpolates with Hermite tangents, so values between keys
        /// differ from it.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time) continue;
                var a = keys[i - 1];
                var b = keys[i];
                return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Mathf
    {
        private static readonly int[] Permutation = MakePermutation();

        public static float Abs(float f) => Math.Abs(f);

        public static float Max(float a, float b) => Math.Max(a, b);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0, 1);

        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);

        public static int RoundToInt(float f) => (int)Round(f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>Gradient noise over the plane, 0..1, smooth between the whole-number lattice points.</summary>
        public static float PerlinNoise(float x, float y)
        {
            var xi = (int)Math.Floor(x) & 255;
            var yi = (int)Math.Floor(y) & 255;
            var xf = x - (float)Math.Floor(x);
            var yf = y - (float)Math.Floor(y);
            var u = Fade(xf);
            var v = Fade(yf);
            int aa = Permutation[Permutation[xi] + yi], ab = Permutation[Permutation[xi] + yi + 1];
            int ba = Permutation[Permutation[xi + 1] + yi], bb = Permutation[Permutation[xi + 1] + yi + 1];
            var bottom = Lerp(Gradient(aa, xf, yf), Gradient(ba, xf - 1, yf), u);
            var top = Lerp(Gradient(ab, xf, yf - 1), Gradient(bb, xf - 1, yf - 1), u);
            // The result is clamped to 0..1 here, whereas Unity's noise may fall slightly outside
            // that range.
            return Clamp01((LerpUnclamped(bottom, top, v) + 1) / 2);
        }

        private static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

        private static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

        private static float Gradient(int hash, float x, float y)
        {
            switch (hash & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }

        private static int[] MakePermutation()
        {
            var random = new Random(1);
            var p = new int[256];
            for (var i = 0; i < 256; i++) p[i] = i;
            for (var i = 255; i > 0; i--)
            {
                var j = random.Next(i + 1);
                (p[i], p[j]) = (p[j], p[i]);
            }
            var doubled = new int[512];
            for (var i = 0; i < 512; i++) doubled[i] = p[i & 255];
            return doubled;
        }
    }
}
