// Part of the Android stand-in, not of Android (added by the "android" helper): a system broadcast that a
// stand-in service asks the device to deliver (e.g. WifiManager.StartScan gives "android.net.wifi.SCAN_RESULTS").
// The host/Context part that keeps registered receivers listens to BroadcastRequested and delivers the intent.
using System;

namespace Android.Stub
{
    public static partial class Device
    {
        /// <summary>Raised with the action of a broadcast the device should deliver to registered receivers.</summary>
        public static event Action<string> BroadcastRequested;

        /// <summary>Asks for a system broadcast of this action (delivered by whoever listens to BroadcastRequested).</summary>
        public static void RequestBroadcast(string action)
        {
            BroadcastRequested?.Invoke(action);
        }
    }
}
