// Stand-in of AndroidX: AndroidX.AppCompat.App.ActionBar. It keeps whether it is shown.
using System;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public partial class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Hide here only clears a shown flag that starts true, unlike AndroidX, where it also
        /// hides the bar on screen.
        /// </summary>
        public ActionBar()
        {
        }

        protected ActionBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool IsShowing { get; private set; } = true;

        public virtual void Hide()
        {
            IsShowing = false;
        }
    }
}
