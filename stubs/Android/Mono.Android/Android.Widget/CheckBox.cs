// Stand-in of Mono.Android: Android.Widget.CheckBox, a CompoundButton.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : this(context, null, 0)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CheckBox(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
