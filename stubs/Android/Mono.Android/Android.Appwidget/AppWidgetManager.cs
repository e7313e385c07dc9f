// Stand-in of Mono.Android: Android.Appwidget.AppWidgetManager. The installed providers come from device.json
// "widgets": [{"package":"com.example","class":"com.example.ClockWidget","label":"Clock","minWidth":110,
// "minHeight":40,"configure":"com.example.ConfigActivity","category":"home_screen","previewImage":"sdcard/p.png",
// "icon":"sdcard/i.png","bindAllowed":true}] (none by default). A widget id is bound to a provider without
// asking only when its entry says "bindAllowed": true; otherwise the launcher must ask through ACTION_APPWIDGET_BIND.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Android.Appwidget
{
    public partial class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetPick = "android.appwidget.action.APPWIDGET_PICK";
        public const string ActionAppwidgetBind = "android.appwidget.action.APPWIDGET_BIND";
        public const string ActionAppwidgetConfigure = "android.appwidget.action.APPWIDGET_CONFIGURE";
        public const string ExtraAppwidgetId = "appWidgetId";
        public const string ExtraAppwidgetProvider = "appWidgetProvider";
        public const string ExtraCustomInfo = "customInfo";
        public const string ExtraCustomExtras = "customExtras";

        static readonly AppWidgetManager instance = new AppWidgetManager();

        /// <summary>Widget id to the provider bound to it (shared with AppWidgetHost).</summary>
        internal static readonly Dictionary<int, AppWidgetProviderInfo> Bound = new Dictionary<int, AppWidgetProviderInfo>();

        AppWidgetManager()
        {
        }

        public static AppWidgetManager GetInstance(Android.Content.Context context) => instance;

        public IList<AppWidgetProviderInfo> InstalledProviders =>
            Stub.Device.Setting("widgets") is JsonArray list
                ? list.Where(n => n != null).Select(AppWidgetProviderInfo.FromJson).ToList()
                : new List<AppWidgetProviderInfo>();

        public AppWidgetProviderInfo GetAppWidgetInfo(int appWidgetId)
        {
            lock (Bound)
                return Bound.TryGetValue(appWidgetId, out var info) ? info : null;
        }

        public bool BindAppWidgetIdIfAllowed(int appWidgetId, Android.OS.UserHandle user, Android.Content.ComponentName provider, Android.OS.Bundle options)
        {
            var info = InstalledProviders.FirstOrDefault(p => p.Matches(provider));
            if (info == null || !(info.BindAllowed || Consented.Contains(info.PackageName)))
                return false;
            lock (Bound)
            {
                if (!AppWidgetHost.Allocated.Contains(appWidgetId))
                    return false;
                Bound[appWidgetId] = info;
            }
            return true;
        }

        /// <summary>Providers the user allowed the launcher to bind (ACTION_APPWIDGET_BIND answered OK): later binds pass.</summary>
        static readonly HashSet<string> Consented = new HashSet<string>();

        /// <summary>Binds an allocated id as the system does after the user allowed it (ACTION_APPWIDGET_BIND answered OK),
        /// and lets the launcher bind that provider from then on; for the host and tests.</summary>
        public bool BindAfterUserConsent(int appWidgetId, string providerPackage)
        {
            var info = InstalledProviders.FirstOrDefault(p => p.PackageName == providerPackage);
            if (info == null)
                return false;
            Consented.Add(providerPackage);
            lock (Bound)
            {
                if (!AppWidgetHost.Allocated.Contains(appWidgetId))
                    return false;
                Bound[appWidgetId] = info;
            }
            return true;
        }
    }
}
