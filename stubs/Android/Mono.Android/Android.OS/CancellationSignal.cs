// Stand-in of Mono.Android: Android.OS.CancellationSignal, a flag that work in progress checks.
using System;

namespace Android.OS
{
    public sealed partial class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public event EventHandler CancelEvent;

        public void Cancel()
        {
            if (IsCanceled)
                return;
            IsCanceled = true;
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
