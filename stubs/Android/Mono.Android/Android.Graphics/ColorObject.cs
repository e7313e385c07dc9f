// Stand-in of Mono.Android: Android.Graphics.ColorObject, a colour as an object with float channels from 0 to 1.
namespace Android.Graphics
{
    public partial class ColorObject : Java.Lang.Object
    {
        readonly int argb;

        ColorObject(int argb)
        {
            this.argb = argb;
        }

        public static ColorObject ValueOf(int color) => new ColorObject(color);

        public float Red() => ((argb >> 16) & 0xff) / 255f;

        public float Green() => ((argb >> 8) & 0xff) / 255f;

        public float Blue() => (argb & 0xff) / 255f;
    }
}
