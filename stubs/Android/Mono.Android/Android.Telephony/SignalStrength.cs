// Stand-in of Mono.Android: Android.Telephony.SignalStrength; the level comes from device.json "telephony": {"signalLevel": 0..4}.
using System;
using System.Text.Json.Nodes;

namespace Android.Telephony
{
    public partial class SignalStrength : Java.Lang.Object
    {
        internal SignalStrength()
        {
            Level = TelephonyManager.State?["signalLevel"] is JsonValue v && v.TryGetValue(out int level) ? Math.Clamp(level, 0, 4) : 0;
        }

        /// <summary>0 (none) to 4 (great).</summary>
        public int Level { get; }
    }
}
