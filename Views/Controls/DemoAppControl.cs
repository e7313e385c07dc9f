/*
 * Fills its parent's width, lays the label out as in landscape with no width cap, and consumes
 * long presses so that they have no effect.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.TalmeRex.Launcher.WinX;
using Com.TalmeRex.Launcher.WinX.Utility;
using Exception = System.Exception;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class DemoAppControl : DesktopAppControlBase
    {
        public DemoAppControl(Context context) : base(context) { }

        public DemoAppControl(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public DemoAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected DemoAppControl(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void SetCustomConfiguration()
        {
            base.SetCustomConfiguration();
            // int.MaxValue lifts any width limit the base configuration placed on the label.
            labelTextView.SetMaxWidth(int.MaxValue);
            SetTextViewGravity(Android.Content.Res.Orientation.Landscape);
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        }

        public override bool OnLongClick(View v)
        {
            // Returning true marks the long click as handled, so no menu opens and no move starts.
            return true;
        }
    }
}
