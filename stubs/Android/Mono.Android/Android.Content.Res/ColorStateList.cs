// Stand-in of Mono.Android: Android.Content.Res.ColorStateList, here always a single color.
using Android.Graphics;

namespace Android.Content.Res
{
    public partial class ColorStateList : Java.Lang.Object
    {
        ColorStateList(Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);

        public int DefaultColor { get; private set; }

        /// <summary>
        /// Android's text lists the states and their colors instead.
        /// </summary>
        public override string ToString() => "ColorStateList(#" + DefaultColor.ToString("x8") + ")";
    }
}
