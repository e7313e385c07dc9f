// Stand-in of Mono.Android: Android.Views.ISurfaceHolder (owned by the "views" helper). This empty part only
// lets WallpaperService.Engine name the type.
namespace Android.Views
{
    public partial interface ISurfaceHolder
    {
    }
}
