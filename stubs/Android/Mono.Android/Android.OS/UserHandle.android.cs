// Stand-in of Mono.Android: Android.OS.UserHandle (owned by the "core" helper). This empty part only lets
// StatusBarNotification.User and AppWidgetProviderInfo.Profile name the type.
namespace Android.OS
{
    public partial class UserHandle
    {
    }
}
