// Part of the Android stand-in, not of Android: the system's own screens that the device offers besides
// the apps of apps.json (the settings app, the package installer, a browser). An intent resolves to one
// of them by its action; device.json "missingActivities": ["action", ...] takes actions away, as on a
// device that lacks that screen.
using System.Linq;
using System.Text.Json.Nodes;

namespace Android.Stub
{
    public static partial class SystemActivities
    {
        /// <summary>True when device.json takes this action's screen away (starting it fails as on such a device).</summary>
        public static bool IsMissing(string action) =>
            action != null && Device.Setting("missingActivities") is JsonArray missing && missing.Any(a => a?.ToString() == action);

        /// <summary>The package of the system screen that handles this action, or null.</summary>
        public static string PackageFor(string action, string scheme)
        {
            if (string.IsNullOrEmpty(action))
                return null;
            if (IsMissing(action))
                return null;
            if (action.StartsWith("android.settings."))
                return "com.android.settings";
            if (action == "android.intent.action.UNINSTALL_PACKAGE" || action == "android.intent.action.DELETE")
                return "com.android.packageinstaller";
            if (action == "android.intent.action.VIEW" && (scheme == "http" || scheme == "https" || scheme == "market"))
                return "com.android.browser";
            return null;
        }
    }
}
