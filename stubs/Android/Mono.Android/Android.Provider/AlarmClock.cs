// Stand-in of Mono.Android: Android.Provider.AlarmClock, the alarm clock intent actions.
namespace Android.Provider
{
    public sealed partial class AlarmClock : Java.Lang.Object
    {
        public const string ActionShowAlarms = "android.intent.action.SHOW_ALARMS";
    }
}
