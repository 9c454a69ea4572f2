// Stand-in for Unity: the math types that the scripts and the example call, written from those calls.
using System;

namespace UnityEngine
{
    public struct Vector2(float x, float y)
    {
        public float x = x, y = y;

        public static Vector2 operator *(float d, Vector2 a) => new Vector2(d * a.x, d * a.y);
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
        // Approximate: equal when the difference is shorter than 1e-5.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");

        // A critically damped spring, solved over the step, at a rate that takes about smoothTime;
        // the step is capped at maxSpeed, and one that would pass the target lands on it.
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            // Unity's own SmoothDamp uses a rate of 2 / smoothTime, half the 4 here, with an
            // approximate exponential, so for the same smoothTime this stub settles sooner.
            float rate = 4 / smoothTime, decay = MathF.Exp(-rate * deltaTime);
            Vector3 offset = current - target, drift = (velocity + rate * offset) * deltaTime;
            Vector3 step = (offset + drift) * decay - offset;
            velocity = (velocity - rate * drift) * decay;
            if (step.magnitude > maxSpeed * deltaTime)
            {
                step = step.normalized * maxSpeed * deltaTime;
                velocity = step / deltaTime;
            }
            if (Dot(offset + step, offset) <= 0)
            {
                velocity = zero;
                return target;
            }
            return current + step;
        }
    }

    public struct Vector4(float x, float y, float z)
    {
        public float x = x, y = y, z = z, w = 0;

        public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    }

    public struct Quaternion(float x, float y, float z, float w)
    {
        public float x = x, y = y, z = z, w = w;

        // Turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Turn(0, 1, 0, y) * Turn(1, 0, 0, x) * Turn(0, 0, 1, z);

        static Quaternion Turn(float ax, float ay, float az, float degrees)
        {
            float half = degrees * MathF.PI / 360, sin = MathF.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 axis = new Vector3(q.x, q.y, q.z), twice = 2 * Vector3.Cross(axis, v);
            return v + q.w * twice + Vector3.Cross(axis, twice);
        }

        // Euler's angles read off the rotation matrix, each in [0, 360).
        public Vector3 eulerAngles => new Vector3(
            Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        static float Degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;
    }

    // A Transform's matrix: its rotation, then its position (no scale).
    public struct Matrix4x4
    {
        internal Quaternion rotation;
        internal Vector3 position;

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            Vector3 r = m.rotation * (Vector3)v + m.position * v.w;
            return new Vector4(r.x, r.y, r.z) { w = v.w };
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp(float f, float min, float max) => Math.Clamp(f, min, max);
        /// <summary>
        /// A difference of exactly 180 gives -180 here, where Unity's DeltaAngle gives 180.
        /// </summary>
        public static float DeltaAngle(float current, float target) => ((target - current) % 360 + 540) % 360 - 180;
    }
}
