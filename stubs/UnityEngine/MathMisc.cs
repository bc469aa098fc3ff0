// Stand-in for Unity's math value types (Color, Color32, Random, Rect, Bounds); not Unity.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();
        public override string ToString() => ToString("F3");
        public string ToString(string f) => "RGBA(" + r.ToString(f, CultureInfo.InvariantCulture) + ", " + g.ToString(f, CultureInfo.InvariantCulture) + ", " + b.ToString(f, CultureInfo.InvariantCulture) + ", " + a.ToString(f, CultureInfo.InvariantCulture) + ")";
    }

    public struct Color32 : IEquatable<Color32>
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        static byte B(float v) => (byte)Mathf.Round(Mathf.Clamp01(v) * 255f);
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color32 c && Equals(c);
        public override int GetHashCode() => r | (g << 8) | (b << 16) | (a << 24);
        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        static readonly object gate = new object();
        // [0,1] inclusive like Unity: 2^24 + 1 equally spaced floats.
        public static float value { get { int n; lock (gate) n = rng.Next(16777217); return n / 16777216f; } }
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (gate)
            {
                if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
                return (int)(maxExclusive + 1 + (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
        }
    }

    public struct Rect : IEquatable<Rect>
    {
        float m_x, m_y, m_w, m_h;
        public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
        public float width => m_w;
        /// <summary>
        /// With a negative width these four return the smaller and larger edge, so xMin is x +
        /// width there. Unity's xMin is always x and its xMax is always x + width, so for a
        /// negative width or height the two pairs come out swapped compared with Unity.
        /// </summary>
        public float xMin => Mathf.Min(m_x, m_x + m_w);
        public float yMin => Mathf.Min(m_y, m_y + m_h);
        public float xMax => Mathf.Max(m_x, m_x + m_w);
        public float yMax => Mathf.Max(m_y, m_y + m_h);
        public bool Equals(Rect o) => m_x.Equals(o.m_x) && m_y.Equals(o.m_y) && m_w.Equals(o.m_w) && m_h.Equals(o.m_h);
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
    }

    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 m_Center, m_Extents;
        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
        public Vector3 center => m_Center;
        public Vector3 size => m_Extents * 2f;
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;
        public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }
        public bool Intersects(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
        }
        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }
        public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
        public override string ToString() => "Center: " + m_Center.ToString() + ", Extents: " + m_Extents.ToString();
    }
}
