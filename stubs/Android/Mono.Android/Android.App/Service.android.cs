// Stand-in of Mono.Android: Android.App.Service (owned by the "core" helper). This empty part only lets
// NotificationListenerService and WallpaperService name their base class.
namespace Android.App
{
    public partial class Service
    {
    }
}
