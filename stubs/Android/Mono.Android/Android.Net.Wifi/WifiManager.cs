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

        public WifiState WifiState => Enabled ? WifiState.Enabled : WifiState.Disabled;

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
                return new WifiInfo(ssid, entry == null ? (ssid == null ? -127 : -50) : new ScanResult(entry).Level, entry?["bssid"]?.ToString());
            }
        }

        /// <summary>The signal level 0..numLevels-1 of an RSSI (-100 dBm and below is 0, -55 and above the top).</summary>
        public static int CalculateSignalLevel(int rssi, int numLevels)
        {
            const int min = -100, max = -55;
            if (rssi <= min) return 0;
            if (rssi >= max) return numLevels - 1;
            return (int)((float)(rssi - min) * (numLevels - 1) / (max - min));
        }
    }

    public enum WifiState
    {
        Disabling = 0,
        Disabled = 1,
        Enabling = 2,
        Enabled = 3,
        Unknown = 4,
    }
}
