// Stand-in of Mono.Android: Android.Widget.EditText, an editable TextView (the host types into it).
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class EditText : TextView
    {
        public EditText(Context context) : this(context, null, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetSelection(int index) => Select(index, index);

        public void SetSelection(int start, int stop) => Select(start, stop);
    }
}
