// Stand-in of Mono.Android: Android.Graphics.Color, an ARGB colour value with real colour math.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color : IEquatable<Color>
    {
        uint argb;

        public Color(int argb)
        {
            this.argb = unchecked((uint)argb);
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            argb = Pack(a, r, g, b);
        }

        static uint Pack(int a, int r, int g, int b)
        {
            return ((uint)(a & 0xFF) << 24) | ((uint)(r & 0xFF) << 16) | ((uint)(g & 0xFF) << 8) | (uint)(b & 0xFF);
        }

        public byte A
        {
            get => (byte)(argb >> 24);
            set => argb = (argb & 0x00FFFFFF) | ((uint)value << 24);
        }

        public byte R
        {
            get => (byte)(argb >> 16);
            set => argb = (argb & 0xFF00FFFF) | ((uint)value << 16);
        }

        public byte G
        {
            get => (byte)(argb >> 8);
            set => argb = (argb & 0xFFFF00FF) | ((uint)value << 8);
        }

        public byte B
        {
            get => (byte)argb;
            set => argb = (argb & 0xFFFFFF00) | value;
        }

        public int ToArgb() => unchecked((int)argb);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue, 255);

        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;

        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;

        public static int GetBlueComponent(int color) => color & 0xFF;

        /// <summary>Parses "#RRGGBB", "#AARRGGBB" or a colour name ("red", "darkgray", ...).</summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
                throw new ArgumentException("Unknown color");
            if (colorString[0] == '#')
            {
                string hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
                {
                    if (hex.Length == 6)
                        value |= 0xFF000000;
                    return new Color(unchecked((int)value));
                }
                throw new ArgumentException("Unknown color");
            }
            if (Names.TryGetValue(colorString.ToLowerInvariant(), out uint named))
                return new Color(unchecked((int)named));
            throw new ArgumentException("Unknown color");
        }

        public static implicit operator int(Color color) => color.ToArgb();

        public static bool operator ==(Color left, Color right) => left.argb == right.argb;

        public static bool operator !=(Color left, Color right) => left.argb != right.argb;

        public bool Equals(Color other) => argb == other.argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => (int)argb;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);

        static readonly Dictionary<string, uint> Names = new Dictionary<string, uint>
        {
            ["black"] = 0xFF000000, ["darkgray"] = 0xFF444444, ["gray"] = 0xFF888888, ["lightgray"] = 0xFFCCCCCC,
            ["white"] = 0xFFFFFFFF, ["red"] = 0xFFFF0000, ["green"] = 0xFF00FF00, ["blue"] = 0xFF0000FF,
            ["yellow"] = 0xFFFFFF00, ["cyan"] = 0xFF00FFFF, ["magenta"] = 0xFFFF00FF, ["aqua"] = 0xFF00FFFF,
            ["fuchsia"] = 0xFFFF00FF, ["darkgrey"] = 0xFF444444, ["grey"] = 0xFF888888, ["lightgrey"] = 0xFFCCCCCC,
            ["lime"] = 0xFF00FF00, ["maroon"] = 0xFF800000, ["navy"] = 0xFF000080, ["olive"] = 0xFF808000,
            ["purple"] = 0xFF800080, ["silver"] = 0xFFC0C0C0, ["teal"] = 0xFF008080, ["transparent"] = 0x00000000,
        };

        // Named colours (the .NET colour table, as the Xamarin binding offers them).
        public static Color Transparent => new Color(0x00000000);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color DarkGray => new Color(unchecked((int)0xFFA9A9A9));
        public static Color DarkGreen => new Color(unchecked((int)0xFF006400));
        public static Color Aqua => new Color(unchecked((int)0xFF00FFFF));
    }
}
