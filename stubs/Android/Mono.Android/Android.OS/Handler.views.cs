// Stand-in of Mono.Android: shell of Android.OS.Handler and Looper for the views helper's worktree (View.Post goes
// through them). The owner (helper "core") writes the real ones with the main looper's queue; at merge theirs win
// and this file goes.
using System;

namespace Android.OS
{
    public partial class Handler
    {
        public Handler(Looper looper)
        {
        }

        public bool Post(Action action)
        {
            action();
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            action();
            return true;
        }

        public void RemoveCallbacks(Action action)
        {
        }
    }

    public partial class Looper
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public partial interface IBinder
    {
    }

    public partial class LocaleList
    {
        readonly Java.Util.Locale[] list;

        public LocaleList(params Java.Util.Locale[] list)
        {
            this.list = list;
        }

        public Java.Util.Locale Get(int index) => list[index];
    }
}
