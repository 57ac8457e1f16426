// Stand-in for UnityEngine.Color, Color32, ColorUtility, Gradient, GradientColorKey, GradientAlphaKey.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
        public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
        public static Color operator *(float f, Color x) { return x * f; }
        public static Color operator /(Color x, float f) { return new Color(x.r / f, x.g / f, x.b / f, x.a / f); }
        public static bool operator ==(Color x, Color y) { Color d = x - y; return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

        public static Color Lerp(Color x, Color y, float t) { return LerpUnclamped(x, y, Mathf.Clamp01(t)); }
        public static Color LerpUnclamped(Color x, Color y, float t) { return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }

        public bool Equals(Color o) { return r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a); }
        public override bool Equals(object o) { return o is Color && Equals((Color)o); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return ToString("F3"); }
        public string ToString(string format)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            return "RGBA(" + r.ToString(format, ci) + ", " + g.ToString(format, ci) + ", " + b.ToString(format, ci) + ", " + a.ToString(format, ci) + ")";
        }
    }

    [Serializable]
    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        internal static byte ToByte(float f) { return (byte)Mathf.Round(Mathf.Clamp01(f) * 255f); }

        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public static class ColorUtility
    {
        static readonly string[] sNames = { "red", "FF0000", "cyan", "00FFFF", "blue", "0000FF", "darkblue", "0000A0", "lightblue", "ADD8E6",
            "purple", "800080", "yellow", "FFFF00", "lime", "00FF00", "fuchsia", "FF00FF", "white", "FFFFFF", "silver", "C0C0C0",
            "grey", "808080", "gray", "808080", "black", "000000", "orange", "FFA500", "brown", "A52A2A", "maroon", "800000",
            "green", "008000", "olive", "808000", "navy", "000080", "teal", "008080", "aqua", "00FFFF", "magenta", "FF00FF" };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a named colour.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string hex = null;
            if (htmlString[0] == '#') hex = htmlString.Substring(1);
            else
            {
                for (int i = 0; i < sNames.Length; i += 2)
                    if (string.Equals(sNames[i], htmlString, StringComparison.OrdinalIgnoreCase)) hex = sNames[i + 1];
                if (hex == null) return false;
            }
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char ch in hex) wide += new string(ch, 2);
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            uint v;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return ToHtmlStringRGB(color) + c.a.ToString("X2");
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are plain public arrays, so editing an element changes the gradient, and an array
        /// assigned directly is neither copied nor sorted, whereas Unity's colorKeys and alphaKeys
        /// properties hand out copies; Evaluate walks keys in ascending time, which only SetKeys
        /// arranges here.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(this.colorKeys, (x, y) => x.time.CompareTo(y.time));
            Array.Sort(this.alphaKeys, (x, y) => x.time.CompareTo(y.time));
        }

        // Linear blend between the keys around time, per channel set.
        public Color Evaluate(float time)
        {
            // Keys are always blended linearly, as in Unity's default Blend mode; this stub has no
            // mode property, so a Unity gradient in Fixed mode, which steps to the next key's
            // value, cannot be imitated.
            Color c = Color.white;
            int n = colorKeys.Length;
            if (n > 0)
            {
                c = colorKeys[n - 1].color;
                if (time <= colorKeys[0].time) c = colorKeys[0].color;
                else for (int i = 1; i < n; i++)
                    if (time <= colorKeys[i].time)
                    {
                        float span = colorKeys[i].time - colorKeys[i - 1].time;
                        c = Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, span > 0f ? (time - colorKeys[i - 1].time) / span : 1f);
                        break;
                    }
            }
            float alpha = 1f;
            n = alphaKeys.Length;
            if (n > 0)
            {
                alpha = alphaKeys[n - 1].alpha;
                if (time <= alphaKeys[0].time) alpha = alphaKeys[0].alpha;
                else for (int i = 1; i < n; i++)
                    if (time <= alphaKeys[i].time)
                    {
                        float span = alphaKeys[i].time - alphaKeys[i - 1].time;
                        alpha = Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, span > 0f ? (time - alphaKeys[i - 1].time) / span : 1f);
                        break;
                    }
            }
            c.a = alpha;
            return c;
        }
    }
}
