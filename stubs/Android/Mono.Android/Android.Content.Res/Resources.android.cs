// Stand-in of Mono.Android: Android.Content.Res.Resources (owned by the "views" helper). This empty part only
// lets the Android.Graphics stand-in name the type (BitmapFactory.DecodeResource, BitmapDrawable).
namespace Android.Content.Res
{
    public partial class Resources
    {
    }
}
