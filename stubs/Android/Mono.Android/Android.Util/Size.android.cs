// Stand-in of Mono.Android: Android.Util.Size (owned by the "core" helper). This empty part only lets
// ContentResolver.LoadThumbnail name the type; its Width/Height are read by name.
namespace Android.Util
{
    public partial class Size
    {
    }
}
