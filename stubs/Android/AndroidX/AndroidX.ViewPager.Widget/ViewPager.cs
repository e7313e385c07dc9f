// Stand-in of AndroidX: AndroidX.ViewPager.Widget.ViewPager. It keeps its adapter and current item,
// has the adapter instantiate the current page (and its neighbours, as the real pager keeps one page
// on each side), turns a horizontal swipe into the next or previous page, and tells its listeners
// when the page changes or scrolls. Nothing is drawn or animated.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.StandIn;

namespace AndroidX.ViewPager.Widget
{
    public partial class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        /// <summary>The number of pages kept on each side of the current one.</summary>
        const int OffscreenPages = 1;

        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        readonly SwipeTracker swipe = new SwipeTracker();
        PagerAdapter adapter;
        int currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Detach(this);
                    adapter.StartUpdate(this);
                    foreach (var page in pages)
                        adapter.DestroyItem(this, page.Key, page.Value);
                    adapter.FinishUpdate(this);
                    pages.Clear();
                }
                adapter = value;
                currentItem = 0;
                if (adapter != null)
                {
                    adapter.Attach(this);
                    Populate();
                }
            }
        }

        public virtual int CurrentItem
        {
            get => currentItem;
            set => SetCurrentItem(value, true);
        }

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
                return;
            item = Math.Clamp(item, 0, adapter.Count - 1);
            if (item == currentItem && pages.ContainsKey(item))
                return;
            bool changed = item != currentItem;
            // ViewPager animates a smooth scroll over later frames and reports many fractional
            // scroll offsets. Here Settling, one zero-offset OnPageScrolled and Idle all arrive
            // within this call.
            if (smoothScroll)
                DispatchScrollStateChanged(ScrollStateSettling);
            currentItem = item;
            Populate();
            if (changed)
            {
                foreach (var listener in listeners.ToArray())
                    listener.OnPageSelected(item);
            }
            foreach (var listener in listeners.ToArray())
                listener.OnPageScrolled(item, 0f, 0);
            if (smoothScroll)
                DispatchScrollStateChanged(ScrollStateIdle);
        }

        public virtual void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            // A null or already added listener is ignored here, whereas ViewPager adds it again,
            // so there a duplicate is called twice.
            if (listener != null && !listeners.Contains(listener))
                listeners.Add(listener);
        }

        /// <summary>Takes over the touch from the pages once it turns into a horizontal drag.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev == null || adapter == null || adapter.Count == 0)
                return false;
            return swipe.Intercepts(swipe.Track(ev, false));
        }

        /// <summary>A horizontal drag scrolls; when the finger lifts, a long enough drag to the left
        /// shows the next page, to the right the previous one.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e == null || adapter == null || adapter.Count == 0)
                return false;
            switch (swipe.Track(e, false))
            {
                case SwipeTracker.Result.DragStarted:
                    DispatchScrollStateChanged(ScrollStateDragging);
                    break;
                case SwipeTracker.Result.Dragging:
                    // ViewPager passes the first visible page and a fraction of its width. Here
                    // the offset stays 0 and the pixels are the absolute drag distance, whatever
                    // its direction.
                    foreach (var listener in listeners.ToArray())
                        listener.OnPageScrolled(currentItem, 0f, (int)Math.Abs(swipe.DeltaX));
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
            target = Math.Clamp(target, 0, adapter.Count - 1);
            if (target != currentItem)
            {
                SetCurrentItem(target, true);
                return;
            }
            DispatchScrollStateChanged(ScrollStateSettling);
            foreach (var listener in listeners.ToArray())
                listener.OnPageScrolled(currentItem, 0f, 0);
            DispatchScrollStateChanged(ScrollStateIdle);
        }

        void DispatchScrollStateChanged(int state)
        {
            // ViewPager skips a state equal to the current one, but this stub keeps no state and
            // tells listeners every time.
            foreach (var listener in listeners.ToArray())
                listener.OnPageScrollStateChanged(state);
        }

        /// <summary>Called by the adapter's NotifyDataSetChanged: pages that no longer exist are
        /// destroyed, the current item is kept within range and the pages around it exist.</summary>
        internal void DataSetChanged()
        {
            if (adapter == null)
                return;
            int count = adapter.Count;
            adapter.StartUpdate(this);
            foreach (var position in new List<int>(pages.Keys))
            {
                var page = pages[position];
                int newPosition = adapter.GetItemPosition(page);
                // Unlike ViewPager, which moves a page to the new index that GetItemPosition
                // returns and follows it with the current item, here any other value leaves the
                // page under its old key.
                if (newPosition == PagerAdapter.PositionNone || position >= count)
                {
                    adapter.DestroyItem(this, position, page);
                    pages.Remove(position);
                }
            }
            adapter.FinishUpdate(this);
            if (count > 0 && currentItem >= count)
                currentItem = count - 1;
            Populate();
        }

        void Populate()
        {
            if (adapter == null)
                return;
            int count = adapter.Count;
            if (count <= 0)
                return;
            int limit = OffscreenPages;
            int first = Math.Max(0, currentItem - limit);
            int last = Math.Min(count - 1, currentItem + limit);
            adapter.StartUpdate(this);
            foreach (var position in new List<int>(pages.Keys))
            {
                if (position < first || position > last)
                {
                    adapter.DestroyItem(this, position, pages[position]);
                    pages.Remove(position);
                }
            }
            for (int position = first; position <= last; position++)
            {
                if (!pages.ContainsKey(position))
                    pages[position] = adapter.InstantiateItem(this, position);
            }
            if (pages.TryGetValue(currentItem, out var primary))
                adapter.SetPrimaryItem(this, currentItem, primary);
            adapter.FinishUpdate(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                adapter?.Detach(this);
                adapter = null;
                pages.Clear();
                listeners.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>Told when the current page changes or scrolls.</summary>
        public partial interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }
    }
}
