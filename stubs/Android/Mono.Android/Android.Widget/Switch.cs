// Stand-in of Mono.Android: Android.Widget.Switch, a CompoundButton.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : this(context, null, 0)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected Switch(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
