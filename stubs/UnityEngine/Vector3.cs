// Stand-in for the Unity engine's Vector3 and Quaternion.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3 (float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator + (Vector3 a, Vector3 b)
        {
            return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator - (Vector3 a, Vector3 b)
        {
            return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString ()
        {
            // Trailing zeros are dropped here, as in (100, 0, 100); Unity prints a fixed count of
            // decimals.
            return $"({x:0.##}, {y:0.##}, {z:0.##})";
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion (float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion (0, 0, 0, 1); }
        }

        // Turns about z, then x, then y, by degrees.
        public static Quaternion Euler (float x, float y, float z)
        {
            return Turn (0, 1, 0, y) * Turn (1, 0, 0, x) * Turn (0, 0, 1, z);
        }

        public static Quaternion Euler (Vector3 euler)
        {
            return Euler (euler.x, euler.y, euler.z);
        }

        private static Quaternion Turn (float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float) Math.Sin (half);
            return new Quaternion (ax * s, ay * s, az * s, (float) Math.Cos (half));
        }

        // Degrees from 0 to 360, in the order that Euler takes.
        public Vector3 eulerAngles
        {
            get
            {
                double ex = Math.Asin (Math.Clamp (2 * (w * x - y * z), -1, 1));
                double ey = Math.Atan2 (2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
                double ez = Math.Atan2 (2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
                return new Vector3 (Degrees (ex), Degrees (ey), Degrees (ez));
            }
        }

        private static float Degrees (double radians)
        {
            return (float) ((radians * 180 / Math.PI + 360) % 360);
        }

        public static Quaternion Inverse (Quaternion q)
        {
            return new Quaternion (-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion operator * (Quaternion a, Quaternion b)
        {
            return new Quaternion (
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator * (Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y);
            float ty = 2 * (q.z * v.x - q.x * v.z);
            float tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3 (v.x + q.w * tx + q.y * tz - q.z * ty,
                                v.y + q.w * ty + q.z * tx - q.x * tz,
                                v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }
}
