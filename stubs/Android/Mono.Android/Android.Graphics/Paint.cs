// Stand-in of Mono.Android: Android.Graphics.Paint (and PaintFlags), the style/colour settings of drawing calls. It keeps values.
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32,
        LinearText = 64,
        SubpixelText = 128,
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

        public Paint(Paint paint)
        {
            Set(paint);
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

        public bool Dither
        {
            get => (Flags & PaintFlags.Dither) != 0;
            set => Flags = value ? Flags | PaintFlags.Dither : Flags & ~PaintFlags.Dither;
        }

        public Color Color { get; set; } = Color.Black;

        public int Alpha
        {
            get => Color.A;
            set { var c = Color; c.A = (byte)Math.Clamp(value, 0, 255); Color = c; }
        }

        public void SetARGB(int a, int r, int g, int b) => Color = Color.Argb(a, r, g, b);

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Join StrokeJoin { get; set; } = Join.Miter;

        public Cap StrokeCap { get; set; } = Cap.Butt;

        public Align TextAlign { get; set; } = Align.Left;

        public Typeface Typeface { get; set; }

        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }

        Style style = Style.Fill;

        public void SetStyle(Style value) => style = value ?? Style.Fill;

        public Style GetStyle() => style;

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

        /// <summary>Text width, estimated as 0.55 em per character (nothing is rendered here).</summary>
        public float MeasureText(string text) => string.IsNullOrEmpty(text) ? 0 : text.Length * TextSize * 0.55f;

        public void Set(Paint src)
        {
            if (src == null) return;
            Flags = src.Flags; Color = src.Color; StrokeWidth = src.StrokeWidth; TextSize = src.TextSize;
            StrokeJoin = src.StrokeJoin; StrokeCap = src.StrokeCap; TextAlign = src.TextAlign; Typeface = src.Typeface;
            style = src.style; Xfermode = src.Xfermode; ColorFilter = src.ColorFilter;
        }

        public void Reset() => Set(new Paint());

        /// <summary>Java enums of Paint, bound as classes with static values.</summary>
        public sealed partial class Join : Java.Lang.Object
        {
            Join(string name) { Name = name; }
            public string Name { get; }
            public static Join Miter { get; } = new Join("MITER");
            public static Join Round { get; } = new Join("ROUND");
            public static Join Bevel { get; } = new Join("BEVEL");
            public override string ToString() => Name;
        }

        public sealed partial class Cap : Java.Lang.Object
        {
            Cap(string name) { Name = name; }
            public string Name { get; }
            public static Cap Butt { get; } = new Cap("BUTT");
            public static Cap Round { get; } = new Cap("ROUND");
            public static Cap Square { get; } = new Cap("SQUARE");
            public override string ToString() => Name;
        }

        public sealed partial class Align : Java.Lang.Object
        {
            Align(string name) { Name = name; }
            public string Name { get; }
            public static Align Left { get; } = new Align("LEFT");
            public static Align Center { get; } = new Align("CENTER");
            public static Align Right { get; } = new Align("RIGHT");
            public override string ToString() => Name;
        }

        public sealed partial class Style : Java.Lang.Object
        {
            Style(string name) { Name = name; }
            public string Name { get; }
            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE");
            public override string ToString() => Name;
        }
    }
}
