/*
 * App entry for the start view built on AppControlBase, made full width with a single-line label
 * that ends in an ellipsis when too long.
 */
using Com.TalmeRex.Launcher.WinX.Utility;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class StartViewAppControl : AppControlBase
    {
        public StartViewAppControl(Context context) : base(context)
        {
        }

        public StartViewAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StartViewAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected StartViewAppControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Unlike the search entry, this leaves the label's max width as the base set it.
        /// </summary>
        protected override void SetCustomConfiguration()
        {
            base.SetCustomConfiguration();

            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            labelTextView.SetHorizontallyScrolling(true);
            labelTextView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
        }
    }
}
