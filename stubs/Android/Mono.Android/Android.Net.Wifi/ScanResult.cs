// Stand-in of Mono.Android: Android.Net.Wifi.ScanResult, one network of a Wi-Fi scan (an entry of device.json
// "wifi": {"scan": [{"ssid", "level", "capabilities"}]}).
using System.Text.Json.Nodes;

namespace Android.Net.Wifi
{
    public partial class ScanResult : Java.Lang.Object
    {
        internal ScanResult(JsonNode entry)
        {
            Ssid = entry?["ssid"]?.ToString();
            Capabilities = entry?["capabilities"]?.ToString() ?? "";
            Level = entry?["level"] is JsonValue l && l.TryGetValue(out int level) ? level : -127;
        }

        public string Ssid { get; set; }

        public string Capabilities { get; set; }

        public int Level { get; set; }

        public override string ToString() => "SSID: " + Ssid + ", capabilities: " + Capabilities + ", level: " + Level;
    }
}
