// Stand-in for Unity's math value types (Color, Color32, Random, Rect, Bounds, Ray, LayerMask); not Unity.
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
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public float this[int i]
        {
            get { switch (i) { case 0: return r; case 1: return g; case 2: return b; case 3: return a; default: throw new IndexOutOfRangeException("Invalid Color index(" + i + ")!"); } }
            set { switch (i) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException("Invalid Color index(" + i + ")!"); } }
        }
        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
        public float maxColorComponent => Mathf.Max(Mathf.Max(r, g), b);
        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        public static void RGBToHSV(Color c, out float H, out float S, out float V)
        {
            float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b)), min = Mathf.Min(c.r, Mathf.Min(c.g, c.b)), d = max - min;
            V = max; S = max > 0f ? d / max : 0f;
            if (d <= 0f) { H = 0f; return; }
            float h = max == c.r ? (c.g - c.b) / d : max == c.g ? 2f + (c.b - c.r) / d : 4f + (c.r - c.g) / d;
            h /= 6f; if (h < 0f) h += 1f;
            H = h;
        }
        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);
        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            if (S == 0f) return new Color(V, V, V, 1f);
            float h = (H - Mathf.Floor(H)) * 6f; int i = (int)Mathf.Floor(h); float f = h - i;
            float p = V * (1f - S), q = V * (1f - S * f), t = V * (1f - S * (1f - f));
            Color c;
            switch (i % 6) { case 0: c = new Color(V, t, p); break; case 1: c = new Color(q, V, p); break; case 2: c = new Color(p, V, t); break; case 3: c = new Color(p, q, V); break; case 4: c = new Color(t, p, V); break; default: c = new Color(V, p, q); break; }
            if (!hdr) { c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b); }
            return c;
        }
        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
        public static Color operator *(float d, Color a) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
        public static Color operator /(Color a, float d) => new Color(a.r / d, a.g / d, a.b / d, a.a / d);
        public static bool operator ==(Color a, Color b) => (Vector4)a == (Vector4)b;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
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
        public byte this[int i]
        {
            get { switch (i) { case 0: return r; case 1: return g; case 2: return b; case 3: return a; default: throw new IndexOutOfRangeException("Invalid Color32 index(" + i + ")!"); } }
            set { switch (i) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException("Invalid Color32 index(" + i + ")!"); } }
        }
        static byte B(float v) => (byte)Mathf.Round(Mathf.Clamp01(v) * 255f);
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static Color32 Lerp(Color32 a, Color32 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color32 LerpUnclamped(Color32 a, Color32 b, float t) => new Color32(
            (byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color32 c && Equals(c);
        public override int GetHashCode() => r | (g << 8) | (b << 16) | (a << 24);
        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        static readonly object gate = new object();
        public static void InitState(int seed) { lock (gate) rng = new System.Random(seed); }
        static double Next() { lock (gate) return rng.NextDouble(); }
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
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3((float)(Next() * 2 - 1), (float)(Next() * 2 - 1), (float)(Next() * 2 - 1));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2((float)(Next() * 2 - 1), (float)(Next() * 2 - 1));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = insideUnitSphere; float m = v.sqrMagnitude;
                    if (m > 1e-6f) return v / Mathf.Sqrt(m);
                }
            }
        }
        public static Quaternion rotation => rotationUniform;
        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = Next(), u2 = Next() * 2 * Math.PI, u3 = Next() * 2 * Math.PI;
                double s1 = Math.Sqrt(1 - u1), s2 = Math.Sqrt(u1);
                return new Quaternion((float)(s1 * Math.Sin(u2)), (float)(s1 * Math.Cos(u2)), (float)(s2 * Math.Sin(u3)), (float)(s2 * Math.Cos(u3)));
            }
        }
    }

    public struct Rect : IEquatable<Rect>
    {
        float m_x, m_y, m_w, m_h;
        public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect r) : this(r.m_x, r.m_y, r.m_w, r.m_h) { }
        public static Rect zero => new Rect(0f, 0f, 0f, 0f);
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        public void Set(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
        public float x { get => m_x; set => m_x = value; }
        public float y { get => m_y; set => m_y = value; }
        public float width { get => m_w; set => m_w = value; }
        public float height { get => m_h; set => m_h = value; }
        public Vector2 position { get => new Vector2(m_x, m_y); set { m_x = value.x; m_y = value.y; } }
        public Vector2 size { get => new Vector2(m_w, m_h); set { m_w = value.x; m_h = value.y; } }
        public Vector2 center { get => new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
        public float xMin { get => Mathf.Min(m_x, m_x + m_w); set { float mx = xMax; m_x = value; m_w = mx - m_x; } }
        public float yMin { get => Mathf.Min(m_y, m_y + m_h); set { float my = yMax; m_y = value; m_h = my - m_y; } }
        public float xMax { get => Mathf.Max(m_x, m_x + m_w); set => m_w = value - m_x; }
        public float yMax { get => Mathf.Max(m_y, m_y + m_h); set => m_h = value - m_y; }
        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Contains(Vector3 p) => Contains((Vector2)p);
        public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
        public static bool operator ==(Rect a, Rect b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_w == b.m_w && a.m_h == b.m_h;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public bool Equals(Rect o) => m_x.Equals(o.m_x) && m_y.Equals(o.m_y) && m_w.Equals(o.m_w) && m_h.Equals(o.m_h);
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
    }

    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 m_Center, m_Extents;
        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
        public void Expand(float amount) { amount *= 0.5f; m_Extents += new Vector3(amount, amount, amount); }
        public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }
        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }
        public bool Intersects(Bounds b)
        {
            Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }
        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }
        public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
        public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);
        public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
        public override string ToString() => "Center: " + m_Center.ToString() + ", Extents: " + m_Extents.ToString();
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => "Origin: " + m_Origin.ToString() + ", Dir: " + m_Direction.ToString();
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            for (int i = 0; i < names.Length; i++) if (names[i] == name) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) m |= 1 << l; }
            return m;
        }
    }
}
