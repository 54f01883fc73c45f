// Stand-in for the Unity engine's math types: not the engine, only what the scripts call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Gives the few value types the scripts use, with float math and fixed print formats.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public float magnitude => Magnitude(this);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float SqrMagnitude(Vector3 v) => Dot(v, v);
        public static float Magnitude(Vector3 v) => MathF.Sqrt(Dot(v, v));
        public static float Distance(Vector3 a, Vector3 b) => Magnitude(a - b);
        public static Vector3 Normalize(Vector3 v)
        {
            float m = Magnitude(v);
            return m > 1e-5f ? v * (1 / m) : default;
        }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public record struct Quaternion(System.Numerics.Quaternion q)
    {
        public static Quaternion Euler(Vector3 degrees)
        {
            var r = degrees * (MathF.PI / 180);
            return new(System.Numerics.Quaternion.CreateFromYawPitchRoll(r.y, r.x, r.z));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    }

    public record struct Ray(Vector3 origin, Vector3 direction);

    public struct LayerMask
    {
        int value;
        public static implicit operator LayerMask(int v) => new() { value = v };
        public static implicit operator int(LayerMask m) => m.value;
    }

    public record struct Keyframe(float time, float value, float inTangent, float outTangent);

    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        /// <summary>
        /// An empty curve throws here on keys[0], whereas Unity's Evaluate returns 0 for a curve
        /// with no keys.
        /// </summary>
        public float Evaluate(float t)
        {
            if (t <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t <= b.time)
                {
                    float d = b.time - a.time, s = (t - a.time) / d, s2 = s * s, s3 = s2 * s;
                    return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * d * a.outTangent + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * d * b.inTangent;
                }
            }
            return keys[^1].value;
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int RoundToInt(float v) => (int)MathF.Round(v);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color green => new(0, 1, 0, 1);
        public static Color black => new(0, 0, 0, 1);
        /// <summary>
        /// Prints the raw float values, such as RGBA(0, 1, 0, 1), whereas Unity prints three
        /// decimals for each; the gizmo test expects this form.
        /// </summary>
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }
}
