// Stand-in of Mono.Android: Android.Nfc.NfcManager. device.json key read: "nfc": {"enabled": bool}; without "nfc"
// the device has no NFC (DefaultAdapter is null).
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
}
