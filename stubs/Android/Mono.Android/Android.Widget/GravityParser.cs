// Stand-in of Mono.Android: reads android:gravity / android:layout_gravity values ("center_vertical|end").
using Android.Views;

namespace Android.Widget
{
    internal static class GravityParser
    {
        public static GravityFlags Parse(string value)
        {
            GravityFlags result = GravityFlags.NoGravity;
            foreach (var part in value.Split('|'))
            {
                // Parts not listed here add no flag; Android also accepts clip_vertical and
                // clip_horizontal.
                switch (part.Trim())
                {
                    case "top": result |= GravityFlags.Top; break;
                    case "bottom": result |= GravityFlags.Bottom; break;
                    case "left": result |= GravityFlags.Left; break;
                    case "right": result |= GravityFlags.Right; break;
                    case "start": result |= GravityFlags.Start; break;
                    case "end": result |= GravityFlags.End; break;
                    case "center": result |= GravityFlags.Center; break;
                    case "center_vertical": result |= GravityFlags.CenterVertical; break;
                    case "center_horizontal": result |= GravityFlags.CenterHorizontal; break;
                    case "fill": result |= GravityFlags.Fill; break;
                    case "fill_vertical": result |= GravityFlags.FillVertical; break;
                    case "fill_horizontal": result |= GravityFlags.FillHorizontal; break;
                }
            }
            return result;
        }
    }
}
