// Stand-in of Mono.Android: Android.Telephony.ServiceState; from device.json "telephony": {"operator", "roaming"} (missing: out of service).
using System.Text.Json.Nodes;

namespace Android.Telephony
{
    public partial class ServiceState : Java.Lang.Object
    {
        internal ServiceState()
        {
            var state = TelephonyManager.State;
            Roaming = state?["roaming"] is JsonValue v && v.TryGetValue(out bool b) && b;
        }

        public bool Roaming { get; }
    }
}
