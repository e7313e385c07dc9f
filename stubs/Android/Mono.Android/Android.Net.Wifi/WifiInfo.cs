// Stand-in of Mono.Android: Android.Net.Wifi.WifiInfo, the Wi-Fi connection (see WifiManager).
namespace Android.Net.Wifi
{
    public partial class WifiInfo : Java.Lang.Object
    {
        const string UnknownSsid = "<unknown ssid>";

        readonly string ssid;

        internal WifiInfo(string ssid, int rssi)
        {
            this.ssid = ssid;
            Rssi = rssi;
        }

        /// <summary>The SSID in double quotes (as Android returns a UTF-8 SSID), or "&lt;unknown ssid&gt;".</summary>
        public string SSID => ssid == null ? UnknownSsid : "\"" + ssid + "\"";

        public int Rssi { get; }
    }
}
