// Stand-in of Mono.Android: Android.Provider.Settings, the settings screens' intent actions and the
// System/Global/Secure key-value tables. The tables are kept in memory for the process, seeded from
// device.json keys read: "settings": {"system": {NAME: value}, "global": {...}, "secure": {...}, "canWrite": bool}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Android.Provider
{
    public sealed partial class Settings : Java.Lang.Object
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
        public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";
        public const string ActionAirplaneModeSettings = "android.settings.AIRPLANE_MODE_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionDisplaySettings = "android.settings.DISPLAY_SETTINGS";
        public const string ActionDateSettings = "android.settings.DATE_SETTINGS";
        public const string ActionLocaleSettings = "android.settings.LOCALE_SETTINGS";
        public const string ActionMemoryCardSettings = "android.settings.MEMORY_CARD_SETTINGS";
        public const string ActionBatterySaverSettings = "android.settings.BATTERY_SAVER_SETTINGS";
        public const string ActionApplicationSettings = "android.settings.APPLICATION_SETTINGS";
        public const string ActionNotificationListenerSettings = "android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS";
        public const string ActionNotificationPolicyAccessSettings = "android.settings.NOTIFICATION_POLICY_ACCESS_SETTINGS";

        /// <summary>One settings table ("system", "global", "secure"): name to string value.</summary>
        internal sealed class Table
        {
            readonly string name;
            Dictionary<string, string> values;
            string seededFolder;

            public Table(string name)
            {
                this.name = name;
            }

            Dictionary<string, string> Values
            {
                get
                {
                    // Android's settings persist, but here a change of Stub.Device.Folder re-reads
                    // the table from device.json and drops any values written with Put.
                    if (values != null && seededFolder == Stub.Device.Folder)
                        return values;
                    seededFolder = Stub.Device.Folder;
                    var seeded = new Dictionary<string, string>();
                    if (Stub.Device.Setting("settings", name) is JsonObject table)
                        foreach (var pair in table)
                            seeded[pair.Key] = pair.Value is JsonValue v && v.TryGetValue(out bool b) ? (b ? "1" : "0") : pair.Value?.ToString();
                    return values = seeded;
                }
            }

            public string Get(string key)
            {
                lock (this)
                    return Values.TryGetValue(key, out string value) ? value : null;
            }

            public bool Put(string key, string value)
            {
                lock (this)
                    Values[key] = value;
                return true;
            }

            public int GetInt(string key)
            {
                string value = Get(key);
                if (value == null || !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                    throw new SettingNotFoundException(key);
                return result;
            }

            public int GetInt(string key, int def)
            {
                string value = Get(key);
                return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : def;
            }
        }

        public sealed partial class System : Java.Lang.Object
        {
            internal static readonly Table Values = new Table("system");

            public const string ScreenBrightness = "screen_brightness";
            public const string Time1224 = "time_12_24";

            /// <summary>Whether the app may write system settings (device.json "settings": {"canWrite": false} denies it).</summary>
            public static bool CanWrite(Android.Content.Context context)
            {
                var node = Stub.Device.Setting("settings", "canWrite");
                // The context is ignored, and no write-settings permission is consulted: only
                // device.json decides, and the answer is true unless canWrite is the JSON value
                // false.
                return node == null || !(node is JsonValue v && v.TryGetValue(out bool allowed) && !allowed);
            }

            public static string GetString(Android.Content.ContentResolver resolver, string name) => Values.Get(name);

            public static int GetInt(Android.Content.ContentResolver cr, string name) => Values.GetInt(name);

            public static int GetInt(Android.Content.ContentResolver cr, string name, int def) => Values.GetInt(name, def);

            /// <summary>
            /// Android throws a SecurityException when the app may not write system settings, but
            /// this stub stores the value without consulting CanWrite.
            /// </summary>
            public static bool PutInt(Android.Content.ContentResolver cr, string name, int value) => Values.Put(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public sealed partial class Global : Java.Lang.Object
        {
            internal static readonly Table Values = new Table("global");

            public static int GetInt(Android.Content.ContentResolver cr, string name, int def) => Values.GetInt(name, def);
        }

        public sealed partial class Secure : Java.Lang.Object
        {
            internal static readonly Table Values = new Table("secure");

            public static string GetString(Android.Content.ContentResolver resolver, string name) => Values.Get(name);
        }

        public sealed partial class Panel : Java.Lang.Object
        {
            public const string ActionWifi = "android.settings.panel.action.WIFI";
        }

        public partial class SettingNotFoundException : Exception
        {
            public SettingNotFoundException(string msg) : base(msg)
            {
            }
        }
    }
}
