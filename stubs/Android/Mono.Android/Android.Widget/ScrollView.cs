// Stand-in of Mono.Android: Android.Widget.ScrollView, a frame whose content scrolls vertically.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : this(context, null, 0)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool FullScroll(FocusSearchDirection direction)
        {
            var child = GetChildAt(0);
            int range = child == null ? 0 : Math.Max(0, child.Height - Height);
            ScrollOffsetY = direction == FocusSearchDirection.Up ? 0 : direction == FocusSearchDirection.Down ? range : ScrollOffsetY;
            return true;
        }

        /// <summary>
        /// x is ignored and y is set at once, with no animation or clamping, unlike Android's
        /// animated scroll that stays within the content.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollOffsetY = y;
    }
}
