// Stand-in of Mono.Android: Android.Runtime.AndroidEnvironment, where unhandled exceptions of the main thread go.
using System;

namespace Android.Runtime
{
    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Stand-in: hands an exception of the main thread to the handlers; true when one handled it.</summary>
        public static bool RaiseUnhandled(Exception exception)
        {
            var handlers = UnhandledExceptionRaiser;
            if (handlers == null)
                return false;
            var args = new RaiseThrowableEventArgs(exception);
            handlers(null, args);
            return args.Handled;
        }
    }
}
