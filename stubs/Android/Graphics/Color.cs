// Stand-in for Android.Graphics.Color: an ARGB colour value.
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public int ToArgb() => argb;
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Transparent => new(0);
        public static Color White => new(unchecked((int)0xFFFFFFFF));

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string text)
        {
            // Colour names such as "red", which Android accepts, end in a FormatException from
            // uint.Parse here.
            var hex = text.TrimStart('#');
            var v = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6) v |= 0xFF000000;
            else if (hex.Length != 8) throw new ArgumentException("Unknown color: " + text);
            return new Color(unchecked((int)v));
        }

        public override string ToString() => A == 0xFF ? $"#{R:X2}{G:X2}{B:X2}" : $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}
