// Stand-in of Mono.Android: Android.Net.ConnectivityManager (and the TransportType and ConnectivityType enums).
// The active network is Wi-Fi when device.json "wifi" is enabled and connected, else mobile data when
// "telephony": {"dataConnected": true}; otherwise there is none.
using System.Text.Json.Nodes;

namespace Android.Net
{
    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3,
        Vpn = 4,
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Wimax = 6,
        Bluetooth = 7,
        Ethernet = 9,
        Vpn = 17,
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Created by Context.GetSystemService(Context.ConnectivityService).</summary>
        internal ConnectivityManager()
        {
        }

        static bool Flag(params string[] keys) => Stub.Device.Setting(keys) is JsonValue v && v.TryGetValue(out bool b) && b;

        static TransportType? ActiveTransport()
        {
            if (Android.Net.Wifi.WifiManager.Enabled && Android.Net.Wifi.WifiManager.ConnectedSsid != null)
                return TransportType.Wifi;
            if (Flag("telephony", "dataConnected"))
                return TransportType.Cellular;
            return null;
        }

        public Network ActiveNetwork
        {
            get
            {
                var transport = ActiveTransport();
                return transport == null ? null : new Network(transport.Value);
            }
        }

        /// <summary>
        /// HasTransport matches only the single transport this network was built with, whereas
        /// Android's capabilities can list several at once, such as a VPN together with the Wi-Fi
        /// under it.
        /// </summary>
        public NetworkCapabilities GetNetworkCapabilities(Network network)
            => network == null ? null : new NetworkCapabilities(network.Transport);

        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var transport = ActiveTransport();
                if (transport == null)
                    return null;
                return new NetworkInfo(transport == TransportType.Wifi ? ConnectivityType.Wifi : ConnectivityType.Mobile);
            }
        }
    }
}
