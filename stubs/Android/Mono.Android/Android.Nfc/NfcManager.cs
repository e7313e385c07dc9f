// Stand-in of Mono.Android: Android.Nfc.NfcManager and NfcAdapter. device.json key read: "nfc": {"enabled": bool};
// without it the device has no NFC (DefaultAdapter is null).
using System.Text.Json.Nodes;

namespace Android.Nfc
{
    public sealed partial class NfcManager : Java.Lang.Object
    {
        /// <summary>Created by Context.GetSystemService(Context.NfcService).</summary>
        internal NfcManager()
        {
        }

        public NfcAdapter DefaultAdapter => Stub.Device.Setting("nfc") == null ? null : new NfcAdapter();
    }

    public sealed partial class NfcAdapter : Java.Lang.Object
    {
        internal NfcAdapter()
        {
        }

        public bool IsEnabled => Stub.Device.Setting("nfc", "enabled") is JsonValue v && v.TryGetValue(out bool b) && b;
    }
}
