// Stand-in of Mono.Android: Android.Net.Wifi.WifiInfo, the Wi-Fi connection (see WifiManager).
namespace Android.Net.Wifi
{
    public partial class WifiInfo : Java.Lang.Object
    {
        public const string UnknownSsid = "<unknown ssid>";

        readonly string ssid;

        internal WifiInfo(string ssid, int rssi, string bssid)
        {
            this.ssid = ssid;
            Rssi = rssi;
            BSSID = bssid;
        }

        /// <summary>The SSID in double quotes (as Android returns a UTF-8 SSID), or "&lt;unknown ssid&gt;".</summary>
        public string SSID => ssid == null ? UnknownSsid : "\"" + ssid + "\"";

        public string BSSID { get; }

        public int Rssi { get; }

        public int LinkSpeed => ssid == null ? -1 : 72;

        public int NetworkId => ssid == null ? -1 : 1;
    }
}
