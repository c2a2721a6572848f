// Stand-in for the Unity engine, not the engine: the value types, maths and small classes that the scripts use.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float theX, float theY)
        {
            x = theX;
            y = theY;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float theX, float theY, float theZ)
        {
            x = theX;
            y = theY;
            z = theZ;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 theLeft, Vector3 theRight) => new Vector3(theLeft.x + theRight.x, theLeft.y + theRight.y, theLeft.z + theRight.z);

        public static Vector3 operator -(Vector3 theLeft, Vector3 theRight) => new Vector3(theLeft.x - theRight.x, theLeft.y - theRight.y, theLeft.z - theRight.z);

        public static Vector3 operator *(Vector3 theVector, float theScale) => new Vector3(theVector.x * theScale, theVector.y * theScale, theVector.z * theScale);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float theR, float theG, float theB, float theA)
        {
            r = theR;
            g = theG;
            b = theB;
            a = theA;
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte theR, byte theG, byte theB, byte theA)
        {
            r = theR;
            g = theG;
            b = theB;
            a = theA;
        }
    }

    public struct Rect
    {
        public Rect(float theX, float theY, float theWidth, float theHeight)
        {
            x = theX;
            y = theY;
            width = theWidth;
            height = theHeight;
        }

        public float x { get; set; }

        public float y { get; set; }

        public float width { get; set; }

        public float height { get; set; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Sqrt(float theValue) => MathF.Sqrt(theValue);

        public static float Sin(float theValue) => MathF.Sin(theValue);

        public static float Cos(float theValue) => MathF.Cos(theValue);

        public static float Atan2(float theY, float theX) => MathF.Atan2(theY, theX);

        public static float Abs(float theValue) => MathF.Abs(theValue);

        public static float Min(float theA, float theB) => MathF.Min(theA, theB);

        /// <summary>
        /// Math.Clamp throws an ArgumentException when theMin is greater than theMax, whereas
        /// Unity's Mathf.Clamp returns a value and never throws; the Dropdown stub calls it only
        /// with at least one option, so its max is never below 0.
        /// </summary>
        public static int Clamp(int theValue, int theMin, int theMax) => Math.Clamp(theValue, theMin, theMax);

        public static float Round(float theValue) => MathF.Round(theValue);

        public static float Ceil(float theValue) => MathF.Ceiling(theValue);

        public static int RoundToInt(float theValue) => (int)MathF.Round(theValue);

        public static int CeilToInt(float theValue) => (int)MathF.Ceiling(theValue);
    }

    public static class Random
    {
        // The max is left out.
        public static int Range(int theMin, int theMax) => theMin < theMax ? System.Random.Shared.Next(theMin, theMax) : theMin;

        // Both ends included.
        public static float Range(float theMin, float theMax) => theMin + (theMax - theMin) * value;

        public static float value => (float)(System.Random.Shared.Next(0x1000001) / (double)0x1000000);
    }

    public class WaitForSeconds
    {
        internal readonly float itsSeconds;

        public WaitForSeconds(float theSeconds)
        {
            itsSeconds = theSeconds;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string theText)
        {
            text = theText;
        }

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
