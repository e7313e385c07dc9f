// Stand-in of Mono.Android: Android.Text.Format.DateFormat. The 24-hour setting comes from device.json
// "settings": {"time_12_24": "24"} (as Android's system setting); missing means 24-hour.
namespace Android.Text.Format
{
    public partial class DateFormat : Java.Lang.Object
    {
        public static bool Is24HourFormat(Android.Content.Context context)
        {
            string value = Android.Provider.Settings.System.GetString(null, Android.Provider.Settings.System.Time1224);
            return value != "12";
        }
    }
}
