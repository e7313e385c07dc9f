// Stand-in of AndroidX: AndroidX.ViewPager2.Widget.ViewPager2. It keeps its RecyclerView adapter and
// current item, creates and binds the view holder of the current page only (its view is the one
// child shown; the last two pages left stay cached unrecycled, as in RecyclerView's view cache), turns a swipe into the next or previous page while user input is enabled, and tells
// the registered callbacks when the page changes or scrolls. Nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.StandIn;

namespace AndroidX.ViewPager2.Widget
{
    public sealed partial class ViewPager2 : Android.Views.ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;
        public const int OrientationHorizontal = 0;
        public const int OrientationVertical = 1;

        readonly List<OnPageChangeCallback> callbacks = new List<OnPageChangeCallback>();
        readonly SwipeTracker swipe = new SwipeTracker();
        AndroidX.RecyclerView.Widget.RecyclerView.Adapter adapter;
        AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder page;
        int pagePosition = -1;
        // Pages left lately, not yet recycled (RecyclerView keeps two such views by default).
        readonly List<(int Position, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder Holder)> cache = new List<(int, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder)>();
        const int CacheSize = 2;
        int currentItem;
        bool populatePosted;
        // Whether the callbacks were told of the first page of the current adapter (Android tells it on the
        // first layout, also when it is page 0).
        bool firstSelectionTold;

        public ViewPager2(Context context) : base(context)
        {
        }

        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewPager2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        internal ViewPager2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Setting it drops the shown page; the new adapter's page appears on the next
        /// layout pass (posted to the main looper), as on Android.</summary>
        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter == value)
                    return;
                RemovePage();
                adapter = value;
                currentItem = 0;
                firstSelectionTold = false;
                if (adapter != null)
                    RequestPopulate();
            }
        }

        public int CurrentItem
        {
            get => currentItem;
            set => SetCurrentItem(value, true);
        }

        public bool UserInputEnabled { get; set; } = true;

        public int Orientation { get; set; } = OrientationHorizontal;

        public int ScrollState { get; private set; } = ScrollStateIdle;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.ItemCount <= 0)
                return;
            item = Math.Clamp(item, 0, adapter.ItemCount - 1);
            if (item == currentItem && pagePosition == item)
                return;
            bool changed = item != currentItem || !firstSelectionTold;
            currentItem = item;
            firstSelectionTold = true;
            if (smoothScroll)
                DispatchScrollStateChanged(ScrollStateSettling);
            if (changed)
            {
                foreach (var callback in callbacks.ToArray())
                    callback.OnPageSelected(item);
            }
            Populate();
            foreach (var callback in callbacks.ToArray())
                callback.OnPageScrolled(item, 0f, 0);
            if (smoothScroll)
                DispatchScrollStateChanged(ScrollStateIdle);
        }

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback)
        {
            if (callback != null && !callbacks.Contains(callback))
                callbacks.Add(callback);
        }

        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback)
        {
            callbacks.Remove(callback);
        }

        /// <summary>Takes over the touch from the page once it turns into a drag along the pager.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev == null || !UserInputEnabled || adapter == null || adapter.ItemCount == 0)
                return false;
            return swipe.Intercepts(swipe.Track(ev, Orientation == OrientationVertical));
        }

        /// <summary>When the finger lifts, a long enough drag towards the start shows the next page,
        /// towards the end the previous one.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e == null || !UserInputEnabled || adapter == null || adapter.ItemCount == 0)
                return false;
            switch (swipe.Track(e, Orientation == OrientationVertical))
            {
                case SwipeTracker.Result.DragStarted:
                    DispatchScrollStateChanged(ScrollStateDragging);
                    break;
                case SwipeTracker.Result.Dragging:
                    foreach (var callback in callbacks.ToArray())
                        callback.OnPageScrolled(currentItem, 0f, (int)Math.Abs(swipe.DeltaX));
                    break;
                case SwipeTracker.Result.NextPage:
                    EndDrag(currentItem + 1);
                    break;
                case SwipeTracker.Result.PreviousPage:
                    EndDrag(currentItem - 1);
                    break;
                case SwipeTracker.Result.SettledBack:
                    EndDrag(currentItem);
                    break;
            }
            return true;
        }

        void EndDrag(int target)
        {
            target = Math.Clamp(target, 0, adapter.ItemCount - 1);
            if (target != currentItem)
            {
                SetCurrentItem(target, true);
                return;
            }
            DispatchScrollStateChanged(ScrollStateSettling);
            foreach (var callback in callbacks.ToArray())
                callback.OnPageScrolled(currentItem, 0f, 0);
            DispatchScrollStateChanged(ScrollStateIdle);
        }

        void DispatchScrollStateChanged(int state)
        {
            ScrollState = state;
            foreach (var callback in callbacks.ToArray())
                callback.OnPageScrollStateChanged(state);
        }

        void RequestPopulate()
        {
            if (populatePosted)
                return;
            populatePosted = true;
            MainLooper.Post(() =>
            {
                populatePosted = false;
                Populate();
                if (!firstSelectionTold && page != null)
                {
                    firstSelectionTold = true;
                    foreach (var callback in callbacks.ToArray())
                        callback.OnPageSelected(currentItem);
                }
            });
        }

        /// <summary>Shows the current item: its holder is created and bound, the previous one removed.</summary>
        void Populate()
        {
            if (adapter == null || adapter.ItemCount <= 0)
            {
                RemovePage();
                return;
            }
            currentItem = Math.Clamp(currentItem, 0, adapter.ItemCount - 1);
            if (page != null && pagePosition == currentItem)
                return;
            if (page != null)
            {
                this.RemoveView(page.ItemView);
                cache.Add((pagePosition, page));
                page = null;
                pagePosition = -1;
            }
            int cached = cache.FindIndex(c => c.Position == currentItem);
            if (cached >= 0)
            {
                page = cache[cached].Holder;
                pagePosition = currentItem;
                cache.RemoveAt(cached);
                this.AddView(page.ItemView);
                return;
            }
            while (cache.Count > CacheSize)
            {
                var oldest = cache[0].Holder;
                cache.RemoveAt(0);
                adapter.OnViewRecycled(oldest);
            }
            int viewType = adapter.GetItemViewType(currentItem);
            var holder = adapter.OnCreateViewHolder(this, viewType);
            holder.ItemViewType = viewType;
            page = holder;
            pagePosition = currentItem;
            this.AddView(holder.ItemView);
            adapter.OnBindViewHolder(holder, currentItem);
        }

        void RemovePage()
        {
            var cachedHolders = cache.ToArray();
            cache.Clear();
            foreach (var (_, holder) in cachedHolders)
                adapter?.OnViewRecycled(holder);
            if (page == null)
                return;
            var old = page;
            page = null;
            pagePosition = -1;
            this.RemoveView(old.ItemView);
            adapter?.OnViewRecycled(old);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                callbacks.Clear();
                cache.Clear();
                page = null;
                adapter = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>Told when the current page changes or scrolls.</summary>
        public abstract partial class OnPageChangeCallback : Java.Lang.Object
        {
            public OnPageChangeCallback()
            {
            }

            protected OnPageChangeCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public virtual void OnPageScrollStateChanged(int state)
            {
            }

            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public virtual void OnPageSelected(int position)
            {
            }
        }
    }
}
