// Stand-in of Mono.Android: Android.Graphics.ColorFilter, the base of colour filters (the stand-in applies them per pixel).
namespace Android.Graphics
{
    public partial class ColorFilter : Java.Lang.Object
    {
        /// <summary>The filtered colour of one pixel; the base filter leaves it.</summary>
        internal virtual int Apply(int color) => color;
    }
}
