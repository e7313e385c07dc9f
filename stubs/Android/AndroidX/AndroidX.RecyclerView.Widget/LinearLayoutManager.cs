// Stand-in of AndroidX: AndroidX.RecyclerView.Widget.LinearLayoutManager and GridLayoutManager. They keep
// their span count and the scroll position; nothing is laid out.
using System;
using Android.Content;
using Android.Runtime;

namespace AndroidX.RecyclerView.Widget
{
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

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

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int SpanCount { get; set; }
    }
}
