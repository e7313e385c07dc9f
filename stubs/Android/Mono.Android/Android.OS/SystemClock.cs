// Stand-in of Mono.Android: Android.OS.SystemClock.
namespace Android.OS
{
    public sealed partial class SystemClock : Java.Lang.Object
    {
        public static long UptimeMillis() => Android.Stub.MessageQueue.Now;

        public static long ElapsedRealtime() => System.Environment.TickCount64;

        public static void Sleep(long ms) => System.Threading.Thread.Sleep((int)ms);
    }
}
