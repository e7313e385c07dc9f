// Stand-in of Mono.Android: Android.Net.Network, a network the device is on (see ConnectivityManager).
namespace Android.Net
{
    public sealed partial class Network : Java.Lang.Object
    {
        internal Network(TransportType transport)
        {
            Transport = transport;
        }

        internal TransportType Transport { get; }

        public override bool Equals(object obj) => obj is Network other && other.Transport == Transport;

        public override int GetHashCode() => (int)Transport;

        public override string ToString() => ((int)Transport + 100).ToString();
    }
}
