/*
 * Wraps a main-looper Handler, held only through a weak reference, together with a stored Action
 * so the action can be posted with a delay or cancelled. ExtractHandler returns the live handler,
 * or creates and stores a new one when the old one has been collected; PostDelayed also rebuilds
 * it after an ObjectDisposedException. Dispose removes pending callbacks, disposes the handler and
 * drops both references; with the runnable null afterwards, PostDelayed does nothing.
 */
using Android.OS;
using System;
using System.Runtime.Versioning;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class WeakHandler : IDisposable
    {
        bool disposedValue;

        private WeakReference<Handler> weakHandler;
        private Action runnable;

        public WeakHandler(Action runnable)
        {
            Handler handler = new(Looper.MainLooper);
            weakHandler = new WeakReference<Handler>(handler);
            UpdateRunnable(runnable);
        }

        /// <summary>
        /// A null action is ignored and the previous one is kept.
        /// </summary>
        public void UpdateRunnable(Action runnable)
        {
            if (runnable != null)
            {
                this.runnable = runnable;
            }
        }

        // in milliseconds; with no delay given the runnable is posted at once
        public void PostDelayed(int delayInMS = 0)
        {
            try
            {
                if (runnable != null)
                {
                    // Negative delays and int.MaxValue are skipped without posting.
                    if (delayInMS < int.MaxValue && delayInMS > -1)
                    {
                        ExtractHandler().PostDelayed(runnable, delayInMS);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // Replaces the disposed handler and posts again; any other exception is swallowed.
                weakHandler = new WeakReference<Handler>(new Handler(Looper.MainLooper));
                PostDelayed(delayInMS);
            }
            catch
            { }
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
        /// Acts only while the current handler is still reachable; once it has been collected there
        /// is nothing to cancel or dispose and the call returns.
        /// </summary>
        public void RemoveCallbacks(bool dispose = false)
        {
            Handler handler;
            if (weakHandler != null && weakHandler.TryGetTarget(out handler))
            {
                if (runnable != null)
                {
                    try
                    {
                        handler.RemoveCallbacks(runnable);
                    }
                    catch
                    { }
                }
                if (dispose)
                {
                    handler.Dispose();
                }
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    RemoveCallbacks(true);
                    weakHandler = null;
                    runnable = null;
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
