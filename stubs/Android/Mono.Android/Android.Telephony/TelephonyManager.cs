// Stand-in of Mono.Android: Android.Telephony.TelephonyManager (and the CallState, PhoneStateListenerFlags and
// NetworkType enums). device.json keys read: "telephony": {"operator":"Carrier","signalLevel":3,"networkType":"LTE",
// "roaming":false,"callState":"idle"|"ringing"|"offhook","phoneNumber":"...","countryIso":"us"}.
// Without "telephony" the device has no service (empty operator, level 0, out of service).
// Listen calls the listener at once with the current state of each requested kind, as Android does on register.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Android.Telephony
{
    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2,
    }

    [Flags]
    public enum PhoneStateListenerFlags
    {
        None = 0,
        ServiceState = 1,
        SignalStrength = 2,
        MessageWaitingIndicator = 4,
        CallForwardingIndicator = 8,
        CellLocation = 16,
        CallState = 32,
        DataConnectionState = 64,
        DataActivity = 128,
        SignalStrengths = 256,
    }

    public partial class TelephonyManager : Java.Lang.Object
    {
        static readonly Dictionary<PhoneStateListener, PhoneStateListenerFlags> Listeners = new Dictionary<PhoneStateListener, PhoneStateListenerFlags>();

        /// <summary>Created by Context.GetSystemService(Context.TelephonyService).</summary>
        internal TelephonyManager()
        {
        }

        internal static JsonNode State => Stub.Device.Setting("telephony");

        internal static string Text(string key) => State?[key]?.ToString();

        public string NetworkOperatorName => Text("operator") ?? "";

        public CallState CallState => Enum.TryParse(Text("callState"), true, out CallState c) ? c : CallState.Idle;

        public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            if (listener == null)
                return;
            lock (Listeners)
            {
                if (events == PhoneStateListenerFlags.None)
                    Listeners.Remove(listener);
                else
                    Listeners[listener] = events;
            }
            if ((events & PhoneStateListenerFlags.CallState) != 0)
                listener.OnCallStateChanged(CallState, Text("phoneNumber") ?? "");
            if ((events & PhoneStateListenerFlags.SignalStrengths) != 0)
                listener.OnSignalStrengthsChanged(new SignalStrength());
            if ((events & PhoneStateListenerFlags.ServiceState) != 0)
                listener.OnServiceStateChanged(new ServiceState());
        }
    }
}
