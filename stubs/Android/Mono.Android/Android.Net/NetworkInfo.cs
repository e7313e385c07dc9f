// Stand-in of Mono.Android: Android.Net.NetworkInfo, the type and state of the active network (see ConnectivityManager).
namespace Android.Net
{
    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type)
        {
            Type = type;
        }

        public ConnectivityType Type { get; }
    }
}
