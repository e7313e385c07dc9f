// Stand-in of Mono.Android: Android.Graphics.Xfermode, the base of transfer modes.
namespace Android.Graphics
{
    public partial class Xfermode : Java.Lang.Object
    {
    }
}
