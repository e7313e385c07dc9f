// Stand-in of Mono.Android: Android.Nfc.NfcAdapter; enabled when device.json "nfc": {"enabled": true}.
using System.Text.Json.Nodes;

namespace Android.Nfc
{
    public sealed partial class NfcAdapter : Java.Lang.Object
    {
        internal NfcAdapter()
        {
        }

        public bool IsEnabled => Stub.Device.Setting("nfc", "enabled") is JsonValue v && v.TryGetValue(out bool b) && b;
    }
}
