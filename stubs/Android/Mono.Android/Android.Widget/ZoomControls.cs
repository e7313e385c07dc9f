// Stand-in of Mono.Android: Android.Widget.ZoomControls (the app names it in a using alias only).
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class ZoomControls : LinearLayout
    {
        public ZoomControls(Context context) : this(context, null)
        {
        }

        public ZoomControls(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ZoomControls(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
