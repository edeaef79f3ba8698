// Stand-in for the game's engine (UnityEngine): plain value types and math, only as the mod calls them.
using System;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color red   => new Color(1f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color grey  => new Color(0.5f, 0.5f, 0.5f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        public float yMax => y + height;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F1}, y:{1:F1}, width:{2:F1}, height:{3:F1})", x, y, width, height);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x; this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => a < b ? a : b;
        public static int   Min(int a, int b)     => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int   Max(int a, int b)     => a > b ? a : b;
        public static float Clamp01(float v)      => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Sin(float f)          => (float)Math.Sin(f);
        public static int   FloorToInt(float f)   => (int)Math.Floor(f);
        public static int   CeilToInt(float f)    => (int)Math.Ceiling(f);
        public static int   RoundToInt(float f)   => (int)Math.Round(f);
    }

    public static class Time
    {
        /// <summary>
        /// The clock starts when this class is first initialized, so realtimeSinceStartup counts
        /// from then, not from game start as in Unity.
        /// </summary>
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    // No pixels are held: the stand-in renderer only prints what is drawn.
    public class Texture2D
    {
        public readonly string path;

        /// <summary>
        /// Unity builds a Texture2D from a width and height; this stub takes a path instead and
        /// only keeps it.
        /// </summary>
        public Texture2D(string path)
        {
            this.path = path;
        }
    }
}
