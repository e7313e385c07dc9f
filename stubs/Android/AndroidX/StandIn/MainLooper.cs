// Part of the AndroidX/Play stand-ins, not of a library: posts work to the app's main looper (the
// host's one UI thread), the way the real libraries deliver their callbacks.
using System;
using System.Reflection;
using System.Threading;

namespace AndroidX.StandIn
{
    internal static class MainLooper
    {
        /// <summary>Runs the action later on the main looper, through Android.OS.Handler/Looper of the
        /// Mono.Android stand-in; on the thread pool when no main looper is running.</summary>
        public static void Post(Action action)
        {
            if (action == null)
                return;
            if (TryPostToHandler(action))
                return;
            var context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => action(), null);
            else
                ThreadPool.QueueUserWorkItem(_ => action());
        }

        static bool TryPostToHandler(Action action)
        {
            try
            {
                Assembly assembly = typeof(Java.Lang.Object).Assembly;
                Type looperType = assembly.GetType("Android.OS.Looper");
                Type handlerType = assembly.GetType("Android.OS.Handler");
                object looper = looperType?.GetProperty("MainLooper", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                if (looper == null || handlerType == null)
                    return false;
                ConstructorInfo ctor = handlerType.GetConstructor(new[] { looperType });
                MethodInfo post = handlerType.GetMethod("Post", new[] { typeof(Action) });
                if (ctor == null || post == null)
                    return false;
                object handler = ctor.Invoke(new[] { looper });
                return post.Invoke(handler, new object[] { action }) is bool posted ? posted : true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
