// Stand-in of Mono.Android: Android.App.Notification (owned by the "core" helper). This empty part only lets
// StatusBarNotification and Android.Stub.Notifications name the type.
namespace Android.App
{
    public partial class Notification
    {
    }
}
