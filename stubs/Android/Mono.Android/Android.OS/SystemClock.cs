// Stand-in of Mono.Android: Android.OS.SystemClock.
namespace Android.OS
{
    public sealed partial class SystemClock : Java.Lang.Object
    {
        public static long UptimeMillis() => Android.Stub.MessageQueue.Now;
    }
}
