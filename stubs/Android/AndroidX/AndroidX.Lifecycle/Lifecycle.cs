// Stand-in of AndroidX: AndroidX.Lifecycle.Lifecycle, the lifecycle object of an activity. The
// stand-in only keeps who owns it.
using System;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public abstract partial class Lifecycle : Java.Lang.Object
    {
        protected Lifecycle()
        {
        }

        protected Lifecycle(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>The lifecycle of one activity.</summary>
    internal sealed class LifecycleRegistry : Lifecycle
    {
        public LifecycleRegistry(Java.Lang.Object provider)
        {
            Provider = provider;
        }

        internal Java.Lang.Object Provider { get; }
    }
}
