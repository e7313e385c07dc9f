// Stand-in of Mono.Android: Android.Telephony.ServiceState; from device.json "telephony": {"operator", "roaming"} (missing: out of service).
using System.Text.Json.Nodes;

namespace Android.Telephony
{
    public partial class ServiceState : Java.Lang.Object
    {
        public const int StateInService = 0;
        public const int StateOutOfService = 1;
        public const int StateEmergencyOnly = 2;
        public const int StatePowerOff = 3;

        internal ServiceState()
        {
            var state = TelephonyManager.State;
            Roaming = state?["roaming"] is JsonValue v && v.TryGetValue(out bool b) && b;
            OperatorAlphaLong = state?["operator"]?.ToString();
            State = state == null ? StateOutOfService : StateInService;
        }

        public bool Roaming { get; }

        public int State { get; }

        public string OperatorAlphaLong { get; }
    }
}
