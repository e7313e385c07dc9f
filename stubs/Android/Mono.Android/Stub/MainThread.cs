// Part of the Android stand-in, not of Android: helpers for the host program and tests to work on the
// main thread (the thread of Looper.MainLooper).
using System;
using System.Threading;

namespace Android.Stub
{
    public static partial class MainThread
    {
        static MessageQueue Queue => Android.OS.Looper.MainLooper.Queue;

        /// <summary>True on the main thread.</summary>
        public static bool IsCurrent => Thread.CurrentThread == Queue.Thread;

        /// <summary>Runs an action on the main thread and waits for it; its exception is rethrown here.</summary>
        public static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        /// <summary>Runs a function on the main thread and waits for its value; its exception is rethrown here.</summary>
        public static T Run<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Queue.Enqueue(() =>
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, MessageQueue.Now);
            done.Wait();
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>Queues an action on the main thread without waiting.</summary>
        public static void Post(Action action, long delayMillis = 0)
        {
            Queue.Enqueue(action, MessageQueue.Now + Math.Max(0, delayMillis));
        }

        /// <summary>Waits until the main thread's queue has nothing due within the next ms (work delayed further is left).</summary>
        public static void Idle(int ms = 0)
        {
            if (IsCurrent)
                throw new InvalidOperationException("MainThread.Idle is called from outside the main thread.");
            Queue.Idle(ms);
        }

        /// <summary>An exception nobody caught on the main thread: to the app's handlers, and printed to stderr.</summary>
        public static void ReportUnhandled(Exception e)
        {
            Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
            try
            {
                Android.Runtime.AndroidEnvironment.RaiseUnhandled(e);
            }
            catch (Exception inner)
            {
                Console.Error.WriteLine("The unhandled-exception handler failed: " + inner);
            }
        }
    }
}
