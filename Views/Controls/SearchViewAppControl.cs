/*
 * Search-result app entry built on AppControlBase. In the configuration hook it makes the row full
 * width and its label a single line that ends in an ellipsis when too long.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using static Android.Views.View;
using static Android.Widget.TextView;
using JavaString = Java.Lang.String;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class SearchViewAppControl : AppControlBase
    {
        public SearchViewAppControl(Context context) : base(context)
        {
        }

        public SearchViewAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SearchViewAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected SearchViewAppControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        protected override void SetCustomConfiguration()
        {
            base.SetCustomConfiguration();

            // int.MaxValue removes any width cap, so the label is limited only by the full-width
            // row set next.
            labelTextView.SetMaxWidth(int.MaxValue);
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Horizontal scrolling keeps the label on one line, and Ellipsize.End cuts overflowing
            // text with an ellipsis at the end.
            labelTextView.SetHorizontallyScrolling(true);
            labelTextView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
        }
    }
}
