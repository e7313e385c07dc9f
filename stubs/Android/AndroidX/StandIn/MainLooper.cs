// Part of the AndroidX/Play stand-ins, not of a library: posts work to the app's main looper (the
// host's one UI thread), the way the real libraries deliver their callbacks.
using System;

namespace AndroidX.StandIn
{
    internal static class MainLooper
    {
        /// <summary>Runs the action later on the main looper.</summary>
        public static void Post(Action action)
        {
            if (action != null)
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);
        }
    }
}
