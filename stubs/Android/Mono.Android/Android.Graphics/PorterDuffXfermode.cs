// Stand-in of Mono.Android: Android.Graphics.PorterDuffXfermode, a transfer mode given by a PorterDuff.Mode.
namespace Android.Graphics
{
    public partial class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
            Mode = mode;
        }

        public PorterDuff.Mode Mode { get; }
    }
}
