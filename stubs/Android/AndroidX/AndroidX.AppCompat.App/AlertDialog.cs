// Stand-in of AndroidX: AndroidX.AppCompat.App.AlertDialog. The app only names it (in using aliases),
// so the stand-in only declares it.
using System;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public partial class AlertDialog : Java.Lang.Object
    {
        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
