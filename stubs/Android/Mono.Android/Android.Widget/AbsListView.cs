// Stand-in of Mono.Android: Android.Widget.AbsListView, the base of scrolling lists.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        IOnScrollListener onScroll;

        public virtual void SetOnScrollListener(IOnScrollListener l) => onScroll = l;

        public virtual ScrollbarPosition VerticalScrollbarPosition { get; set; }

        /// <summary>
        /// The y offset is ignored in this stub, while Android puts the item y pixels below the
        /// list's top.
        /// </summary>
        public virtual void SetSelectionFromTop(int position, int y) => SetSelection(position);

        /// <summary>Stand-in: what a fling does: the listener hears the scroll state go to fling and back to idle.</summary>
        public void UserScroll()
        {
            onScroll?.OnScrollStateChanged(this, ScrollState.TouchScroll);
            onScroll?.OnScroll(this, FirstVisiblePosition, ChildCount, Count);
            onScroll?.OnScrollStateChanged(this, ScrollState.Idle);
        }

        public partial interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);

            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public enum ScrollbarPosition
    {
        Default = 0,
        Left = 1,
        Right = 2,
    }
}
