// Stand-in of Mono.Android: Android.OS.Looper. The main looper is one dedicated thread with a queue, started on first use.
using System.Threading;

namespace Android.OS
{
    public sealed partial class Looper : Java.Lang.Object
    {
        static readonly object gate = new object();
        static Looper mainLooper;

        Looper(string name)
        {
            Queue = new Android.Stub.MessageQueue(name);
        }

        /// <summary>Stand-in: the queue that the looper's thread runs.</summary>
        public Android.Stub.MessageQueue Queue { get; }

        public Java.Lang.Thread Thread => new Java.Lang.Thread(Queue.Thread);

        public static Looper MainLooper
        {
            get
            {
                lock (gate)
                    return mainLooper ??= new Looper("main");
            }
        }

        /// <summary>The looper of the calling thread: the main looper on the main thread, else null.</summary>
        public static Looper MyLooper()
        {
            var main = MainLooper;
            return System.Threading.Thread.CurrentThread == main.Queue.Thread ? main : null;
        }
    }
}
