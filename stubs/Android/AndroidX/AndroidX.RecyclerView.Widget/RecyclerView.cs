// Stand-in of AndroidX: AndroidX.RecyclerView.Widget.RecyclerView. It keeps its adapter and layout
// manager, and when the adapter is set or notified it creates (or reuses) and binds one view holder
// per item, so every item exists as a child view that can be tapped. Nothing is drawn or scrolled.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.StandIn;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        Adapter adapter;
        LayoutManager layoutManager;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Adapter GetAdapter()
        {
            return adapter;
        }

        public virtual void SetAdapter(Adapter newAdapter)
        {
            if (adapter == newAdapter)
                return;
            adapter?.Detach(this);
            ClearHolders();
            adapter = newAdapter;
            adapter?.Attach(this);
            Populate();
        }

        public virtual LayoutManager GetLayoutManager()
        {
            return layoutManager;
        }

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            if (layoutManager != null)
                layoutManager.RecyclerView = null;
            layoutManager = layout;
            if (layoutManager != null)
                layoutManager.RecyclerView = this;
        }

        void ClearHolders()
        {
            foreach (var holder in holders)
            {
                this.RemoveView(holder.ItemView);
                adapter?.OnViewRecycled(holder);
            }
            holders.Clear();
        }

        /// <summary>Brings the child views in line with the adapter, in item order: a holder per item,
        /// reused while the view types stay the same, created through the adapter otherwise, and
        /// each bound to its position.</summary>
        internal void Populate()
        {
            if (adapter == null)
            {
                ClearHolders();
                return;
            }
            // Unlike RecyclerView, which binds only the items its layout manager lays out on
            // screen, this stub creates and binds a holder for every item, and does so at once
            // rather than on a later layout pass.
            int count = adapter.ItemCount;
            var viewTypes = new int[count];
            bool typesChanged = false;
            for (int position = 0; position < count; position++)
            {
                viewTypes[position] = adapter.GetItemViewType(position);
                if (position < holders.Count && holders[position].ItemViewType != viewTypes[position])
                    typesChanged = true;
            }
            if (typesChanged)
                ClearHolders();
            while (holders.Count > count)
            {
                var extra = holders[holders.Count - 1];
                holders.RemoveAt(holders.Count - 1);
                this.RemoveView(extra.ItemView);
                adapter.OnViewRecycled(extra);
            }
            for (int position = 0; position < count; position++)
            {
                if (position >= holders.Count)
                    holders.Add(CreateHolder(viewTypes[position]));
                adapter.OnBindViewHolder(holders[position], position);
            }
        }

        ViewHolder CreateHolder(int viewType)
        {
            var holder = adapter.OnCreateViewHolder(this, viewType)
                ?? throw new InvalidOperationException("Adapter.OnCreateViewHolder returned no view holder.");
            holder.ItemViewType = viewType;
            this.AddView(holder.ItemView);
            return holder;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                adapter?.Detach(this);
                adapter = null;
                holders.Clear();
                if (layoutManager != null)
                    layoutManager.RecyclerView = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>Creates and binds the item views of a RecyclerView.</summary>
        public abstract partial class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> attached = new List<RecyclerView>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public virtual void OnViewRecycled(ViewHolder holder)
            {
            }

            public void NotifyDataSetChanged()
            {
                // Every attached view is rebound within this call, whereas RecyclerView only
                // requests a layout and rebinds during it.
                foreach (var view in attached.ToArray())
                    view.Populate();
            }

            internal void Attach(RecyclerView view)
            {
                if (!attached.Contains(view))
                    attached.Add(view);
            }

            internal void Detach(RecyclerView view)
            {
                attached.Remove(view);
            }
        }

        /// <summary>Holds the view of one item.</summary>
        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public View ItemView { get; }

            public int ItemViewType { get; internal set; }
        }

        /// <summary>Arranges the items of a RecyclerView; here it only keeps the scroll position.</summary>
        public abstract partial class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager()
            {
            }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            internal RecyclerView RecyclerView { get; set; }

            /// <summary>The first item shown (the top of the scrolled list).</summary>
            internal int FirstVisiblePosition { get; set; }

            internal int ItemCountOfView => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            public virtual void ScrollToPosition(int position)
            {
                int count = ItemCountOfView;
                // RecyclerView's base LayoutManager ignores this call, and LinearLayoutManager
                // keeps the position pending until the next layout; this stub clamps and stores it
                // at once for every layout manager.
                FirstVisiblePosition = count == 0 ? 0 : Math.Clamp(position, 0, count - 1);
            }
        }
    }
}
