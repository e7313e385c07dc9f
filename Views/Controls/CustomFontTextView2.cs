/*
 * CustomFontTextView2 only forwards its four constructors to CustomFontTextView, so text parsing,
 * font lookup and color handling are the base class's.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class CustomFontTextView2 : CustomFontTextView
    {
        public CustomFontTextView2(Context context) : base(context)
        { }

        public CustomFontTextView2(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public CustomFontTextView2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        { }

        /// <summary>
        /// The runtime uses this to wrap an existing Java object; no attributes are read.
        /// </summary>
        protected CustomFontTextView2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }
    }
}
