// Stand-in of Mono.Android: Android.Graphics.Rect — minimal partial declaration added by the androidx helper so that
// the AndroidX stand-in compiles before the owner's version is merged; the owner's file replaces it.
namespace Android.Graphics
{
    public partial class Rect
    {
        public Rect(int left, int top, int right, int bottom)
        {
        }
    }
}
