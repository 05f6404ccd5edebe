// Stand-in for the engine's value types and enums (Vector2, Vector3, Quaternion, Color, Mathf,
// GUIStyle, TextAnchor, ForceMode, RuntimePlatform): real values and math, the members the scripts use.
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

        static public Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }
    }

    /// <summary>
    /// Unlike Unity's Vector3, this stub overrides neither ToString nor the == and != operators, so
    /// a vector prints as its type name and only Equals can compare two of them.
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

        static public Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        static public Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        static public Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>
        /// Degrees about z, then x, then y, as the engine applies them.
        /// </summary>
        static public Quaternion Euler(Vector3 euler)
        {
            float half = Mathf.Deg2Rad * 0.5f;
            Quaternion qx = new Quaternion((float)Math.Sin(euler.x * half), 0f, 0f, (float)Math.Cos(euler.x * half));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(euler.y * half), 0f, (float)Math.Cos(euler.y * half));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(euler.z * half), (float)Math.Cos(euler.z * half));
            return qy * qx * qz;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public struct Color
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

        static public Color yellow
        {
            get { return new Color(1f, 0.92f, 0.016f, 1f); }
        }
    }

    static public class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        static public float Abs(float f)
        {
            return Math.Abs(f);
        }

        static public int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        static public float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>
    /// Only UpperLeft is defined in this stub; Unity's TextAnchor has nine anchors, with UpperLeft
    /// also 0 there.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }
}
