// A stand-in for the Unity engine's Vector3 and Matrix4x4: only what the scripts call, with the
// helpers the stand-in's Transform needs.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A point or direction; as a struct it is equal by value, which List.Remove relies on.
    /// </summary>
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

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        internal static Vector3 Times(Vector3 v, float s) => new Vector3(v.x * s, v.y * s, v.z * s);

        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        internal Vector3 Normalized() => Times(this, 1 / magnitude);

        /// <summary>
        /// Turns v about the unit axis; with Unity's left-handed axes a positive angle about up
        /// turns forward towards right.
        /// </summary>
        internal static Vector3 Turn(Vector3 v, Vector3 axis, float degrees)
        {
            float radians = degrees * MathF.PI / 180, cos = MathF.Cos(radians), sin = MathF.Sin(radians);
            return Times(v, cos) + Times(Cross(axis, v), sin) + Times(axis, Dot(axis, v) * (1 - cos));
        }
    }

    /// <summary>
    /// An object's local-to-world transform, held as its three axes and its position.
    /// </summary>
    public struct Matrix4x4
    {
        private readonly Vector3 right, up, forward, position;

        internal Matrix4x4(Vector3 right, Vector3 up, Vector3 forward, Vector3 position)
        {
            this.right = right;
            this.up = up;
            this.forward = forward;
            this.position = position;
        }

        public Vector3 MultiplyPoint3x4(Vector3 point) =>
            position + Vector3.Times(right, point.x) + Vector3.Times(up, point.y) + Vector3.Times(forward, point.z);
    }
}
