// Stand-in of Mono.Android: Android.Graphics.PorterDuff and its Mode values. The modes do real compositing of
// ARGB values (used by the Canvas and colour filter stand-ins).
using System;

namespace Android.Graphics
{
    public partial class PorterDuff : Java.Lang.Object
    {
        public sealed partial class Mode : Java.Lang.Object
        {
            Mode(string name) { Name = name; }
            public string Name { get; }
            /// <summary>
            /// Android's Mode also has Xor, DstAtop, Add, Darken, Lighten and Overlay, which this
            /// stub lacks.
            /// </summary>
            public static Mode Clear { get; } = new Mode("CLEAR");
            public static Mode Src { get; } = new Mode("SRC");
            public static Mode Dst { get; } = new Mode("DST");
            public static Mode SrcOver { get; } = new Mode("SRC_OVER");
            public static Mode DstOver { get; } = new Mode("DST_OVER");
            public static Mode SrcIn { get; } = new Mode("SRC_IN");
            public static Mode DstIn { get; } = new Mode("DST_IN");
            public static Mode SrcOut { get; } = new Mode("SRC_OUT");
            public static Mode DstOut { get; } = new Mode("DST_OUT");
            public static Mode SrcAtop { get; } = new Mode("SRC_ATOP");
            public static Mode Multiply { get; } = new Mode("MULTIPLY");
            public static Mode Screen { get; } = new Mode("SCREEN");
            public override string ToString() => Name;
        }

        /// <summary>Composites src onto dst (non-premultiplied ARGB ints) with the mode.</summary>
        internal static int Composite(int src, int dst, Mode mode)
        {
            float sa = ((src >> 24) & 0xFF) / 255f, da = ((dst >> 24) & 0xFF) / 255f;
            float Fa, Fb;
            if (mode == Mode.Clear) return 0;
            if (mode == Mode.Src) return src;
            if (mode == Mode.Dst) return dst;
            if (mode == Mode.DstOut) { Fa = 0; Fb = 1 - sa; }
            else if (mode == Mode.DstIn) { Fa = 0; Fb = sa; }
            else if (mode == Mode.SrcIn) { Fa = da; Fb = 0; }
            else if (mode == Mode.SrcOut) { Fa = 1 - da; Fb = 0; }
            else if (mode == Mode.DstOver) { Fa = 1 - da; Fb = 1; }
            else if (mode == Mode.SrcAtop) { Fa = da; Fb = 1 - sa; }
            else { Fa = 1; Fb = 1 - sa; }
            // Multiply and Screen reach here with the source-over factors of the last branch,
            // whereas Android multiplies or screens the colour channels.
            float ra = sa * Fa + da * Fb;
            if (ra <= 0) return 0;
            int Channel(int shift)
            {
                float s = ((src >> shift) & 0xFF) / 255f, d = ((dst >> shift) & 0xFF) / 255f;
                return (int)Math.Round(Math.Clamp((s * sa * Fa + d * da * Fb) / ra, 0, 1) * 255);
            }
            return (int)Math.Round(ra * 255) << 24 | Channel(16) << 16 | Channel(8) << 8 | Channel(0);
        }
    }
}
