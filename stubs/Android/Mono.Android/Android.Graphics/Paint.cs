// Stand-in of Mono.Android: Android.Graphics.Paint (and PaintFlags), the style/colour settings of drawing calls. It keeps values.
using System;

namespace Android.Graphics
{
    /// <summary>
    /// Only Android's first two paint flags are defined, with Android's values 1 and 2; Dither,
    /// UnderlineText and the other Android flags are absent.
    /// </summary>
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
    }

    public partial class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public PaintFlags Flags { get; set; }

        public bool AntiAlias
        {
            get => (Flags & PaintFlags.AntiAlias) != 0;
            set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias;
        }

        public bool FilterBitmap
        {
            get => (Flags & PaintFlags.FilterBitmap) != 0;
            set => Flags = value ? Flags | PaintFlags.FilterBitmap : Flags & ~PaintFlags.FilterBitmap;
        }

        public Color Color { get; set; } = Color.Black;

        public int Alpha
        {
            get => Color.A;
            set { var c = Color; c.A = (byte)Math.Clamp(value, 0, 255); Color = c; }
        }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Join StrokeJoin { get; set; } = Join.Miter;

        public Align TextAlign { get; set; } = Align.Left;

        public Xfermode Xfermode { get; private set; }

        public Xfermode SetXfermode(Xfermode xfermode)
        {
            Xfermode = xfermode;
            return xfermode;
        }

        public ColorFilter ColorFilter { get; private set; }

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            ColorFilter = filter;
            return filter;
        }

        /// <summary>Java enums of Paint, bound as classes with static values.</summary>
        public sealed partial class Join : Java.Lang.Object
        {
            /// <summary>
            /// Android also has Join.Round, Align.Center and Align.Right, none of which this stub
            /// defines.
            /// </summary>
            Join(string name) { Name = name; }
            public string Name { get; }
            public static Join Miter { get; } = new Join("MITER");
            public static Join Bevel { get; } = new Join("BEVEL");
            public override string ToString() => Name;
        }

        public sealed partial class Align : Java.Lang.Object
        {
            Align(string name) { Name = name; }
            public string Name { get; }
            public static Align Left { get; } = new Align("LEFT");
            public override string ToString() => Name;
        }
    }
}
