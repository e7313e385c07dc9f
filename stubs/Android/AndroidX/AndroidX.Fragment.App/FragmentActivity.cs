// Stand-in of AndroidX: AndroidX.Fragment.App.FragmentActivity, an activity that hosts AndroidX
// fragments and has a lifecycle object.
using System;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity : Android.App.Activity
    {
        FragmentManager supportFragmentManager;
        AndroidX.Lifecycle.Lifecycle lifecycle;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);

        public virtual AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle ??= new AndroidX.Lifecycle.LifecycleRegistry(this);
    }
}
