// Stand-in of Mono.Android: Android.Widget.RadioButton; a click checks it (never unchecks), its RadioGroup
// unchecks the others.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : this(context, null, 0)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected RadioButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }
}
