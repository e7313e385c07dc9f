/*
 * Declares CustomFontTextView1, which forwards all four constructors to CustomFontTextView and
 * adds nothing, so its text and font handling match the base class.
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
    public class CustomFontTextView1 : CustomFontTextView
    {
        public CustomFontTextView1(Context context) : base(context)
        { }

        public CustomFontTextView1(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public CustomFontTextView1(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        { }

        /// <summary>
        /// Wraps an existing Java instance and reads no XML attributes.
        /// </summary>
        protected CustomFontTextView1(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }
    }
}
