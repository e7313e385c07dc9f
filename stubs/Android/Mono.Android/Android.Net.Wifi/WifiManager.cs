// Stand-in of Mono.Android: Android.Net.Wifi.WifiManager (and WifiState). device.json keys read:
// "wifi": {"enabled": true, "connected": "Home", "scan": [{"ssid":"Home","level":-50,"capabilities":"[WPA2-PSK-CCMP][ESS]",
//          "bssid":"aa:bb:cc:dd:ee:ff","frequency":2412}]}. Missing keys: Wi-Fi off, no networks.
// The enabled state is kept in memory; StartScan asks the device for the "android.net.wifi.SCAN_RESULTS" broadcast.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Android.Net.Wifi
{
    public partial class WifiManager : Java.Lang.Object
    {
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";
        public const string WifiStateChangedAction = "android.net.wifi.WIFI_STATE_CHANGED";

        static bool? enabled;
        static string seededFolder;

        /// <summary>Created by Context.GetSystemService(Context.WifiService); all instances share the device state.</summary>
        internal WifiManager()
        {
        }

        internal static bool Enabled
        {
            get
            {
                lock (typeof(WifiManager))
                {
                    if (seededFolder != Stub.Device.Folder)
                    {
                        seededFolder = Stub.Device.Folder;
                        enabled = null;
                    }
                    return enabled ??= Stub.Device.Setting("wifi", "enabled") is JsonValue v && v.TryGetValue(out bool b) && b;
                }
            }
        }

        /// <summary>The SSID the device is connected to (only while Wi-Fi is on), or null.</summary>
        internal static string ConnectedSsid => Enabled ? Stub.Device.Setting("wifi", "connected")?.ToString() : null;

        public bool IsWifiEnabled => Enabled;

        public bool SetWifiEnabled(bool value)
        {
            lock (typeof(WifiManager))
            {
                seededFolder = Stub.Device.Folder;
                enabled = value;
            }
            Stub.Device.RequestBroadcast(WifiStateChangedAction);
            return true;
        }

        public bool StartScan()
        {
            if (!Enabled)
                return false;
            Stub.Device.RequestBroadcast(ScanResultsAvailableAction);
            return true;
        }

        static IEnumerable<JsonNode> Scan() =>
            Stub.Device.Setting("wifi", "scan") is JsonArray list ? list.Where(n => n != null) : Enumerable.Empty<JsonNode>();

        public IList<ScanResult> ScanResults => Enabled ? Scan().Select(n => new ScanResult(n)).ToList() : new List<ScanResult>();

        public WifiInfo ConnectionInfo
        {
            get
            {
                string ssid = ConnectedSsid;
                var entry = ssid == null ? null : Scan().FirstOrDefault(n => n["ssid"]?.ToString() == ssid);
                return new WifiInfo(ssid, entry == null ? (ssid == null ? -127 : -50) : new ScanResult(entry).Level);
            }
        }
    }
}
