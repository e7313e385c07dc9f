// Stand-in of Mono.Android: Android.Graphics.ColorSpace. The code only imports its static members; no member is used.
namespace Android.Graphics
{
    public abstract partial class ColorSpace : Java.Lang.Object
    {
    }
}
