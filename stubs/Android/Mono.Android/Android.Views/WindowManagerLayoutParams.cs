// Stand-in of Mono.Android: Android.Views.WindowManagerLayoutParams, the layout params of a window.
using System;

namespace Android.Views
{
    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerLayoutParams(int w, int h) : base(w, h)
        {
        }

        protected WindowManagerLayoutParams(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
