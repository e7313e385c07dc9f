/*
 * Uses the same weak, self-recreating main-looper handler as WeakHandler, but each Post takes a
 * Java runnable instead of a stored action, and there is no delayed posting or callback removal.
 */
using Android.OS;
using System;
using System.Runtime.Versioning;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class WeakHandler2 : IDisposable
    {
        bool disposedValue;

        private WeakReference<Handler> weakHandler;

        public WeakHandler2()
        {
            Handler handler = new(Looper.MainLooper);
            weakHandler = new WeakReference<Handler>(handler);

        }

        /// <summary>
        /// A disposed handler is replaced and the post retried; other failures, including a post
        /// after Dispose has cleared the reference, are swallowed.
        /// </summary>
        public void Post(Java.Lang.IRunnable runnable)
        {
            try
            {
                ExtractHandler()
                   .Post(runnable);
            }
            catch (ObjectDisposedException)
            {
                weakHandler = new WeakReference<Handler>(new Handler(Looper.MainLooper));
                Post(runnable);
            }
            catch
            {
            }
        }

        private Handler ExtractHandler()
        {
            Handler handler;
            weakHandler.TryGetTarget(out handler);
            if (handler == null)
            {
                handler = new Handler(Looper.MainLooper);
                weakHandler = new WeakReference<Handler>(handler);
            }
            return handler;
        }


        /// <summary>
        /// Disposes the handler only if it is still reachable; a collected one is skipped.
        /// </summary>
        private void DisposeHandler()
        {
            Handler handler;
            if (weakHandler != null && weakHandler.TryGetTarget(out handler))
            {
                handler.Dispose();
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DisposeHandler();
                    weakHandler = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
