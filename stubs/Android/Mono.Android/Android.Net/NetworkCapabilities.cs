// Stand-in of Mono.Android: Android.Net.NetworkCapabilities, the transports of a network (see ConnectivityManager).
namespace Android.Net
{
    public sealed partial class NetworkCapabilities : Java.Lang.Object
    {
        readonly TransportType transport;

        internal NetworkCapabilities(TransportType transport)
        {
            this.transport = transport;
        }

        public bool HasTransport(TransportType transportType) => transportType == transport;
    }
}
