/*
 * A RelativeLayout whose measure pass catches and discards any exception raised by the base
 * measurement, so the error does not propagate to the caller.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class MainLayout : RelativeLayout
    {
        public MainLayout(Context context) : base(context) { }
        public MainLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MainLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected MainLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// If the base call throws, nothing is logged and the exception stops here.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            try
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
            catch
            {
            }
        }
    }
}
