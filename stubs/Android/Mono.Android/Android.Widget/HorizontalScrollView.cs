// Stand-in of Mono.Android: Android.Widget.HorizontalScrollView, a frame whose content scrolls sideways.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : this(context, null, 0)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool FullScroll(FocusSearchDirection direction)
        {
            var child = GetChildAt(0);
            int range = child == null ? 0 : Math.Max(0, child.Width - Width);
            ScrollOffsetX = direction == FocusSearchDirection.Left ? 0 : direction == FocusSearchDirection.Right ? range : ScrollOffsetX;
            return true;
        }

        /// <summary>
        /// Sets the offset at once, with no clamp to the content width; Android animates and keeps
        /// it in range.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollOffsetX = x;
    }
}
