// Stand-in of AndroidX: AndroidX.RecyclerView.Widget.LinearLayoutManager and GridLayoutManager. They keep
// their settings and the scroll position; nothing is laid out.
using System;
using Android.Content;
using Android.Runtime;

namespace AndroidX.RecyclerView.Widget
{
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int Orientation { get; set; }

        public virtual bool ReverseLayout { get; set; }

        /// <summary>The scrolled-to item, or -1 (NO_POSITION) when the list is empty.</summary>
        public virtual int FindFirstVisibleItemPosition()
        {
            return ItemCountOfView == 0 ? -1 : Math.Min(FirstVisiblePosition, ItemCountOfView - 1);
        }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int SpanCount { get; set; }
    }
}
