// Stand-in of AndroidX: AndroidX.AppCompat.App.AppCompatActivity, an activity with a support action bar.
using System;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar supportActionBar;

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The activity's action bar (shown until Hide is called).</summary>
        public virtual ActionBar SupportActionBar => supportActionBar ??= new ActionBar();
    }
}
