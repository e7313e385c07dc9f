// Stand-in of Mono.Android: Android.Widget.AdapterView, a view whose children come from an adapter. The stand-in
// builds one child per item (GetView) whenever the adapter is set or its data changes, so items can be seen and
// tapped; PerformItemClick raises ItemClick and the listener.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Stand-in: the adapter whose items are shown (set by the subclasses' Adapter properties).</summary>
        internal IAdapter RawAdapter { get; private set; }

        internal void AttachAdapter(IAdapter adapter)
        {
            if (RawAdapter is BaseAdapter oldBase)
                oldBase.Changed -= RebuildItems;
            RawAdapter = adapter;
            if (adapter is BaseAdapter newBase)
                newBase.Changed += RebuildItems;
            RebuildItems();
        }

        /// <summary>Replaces the children with a view per item of the adapter.</summary>
        internal virtual void RebuildItems()
        {
            RemoveAllViews();
            var adapter = RawAdapter;
            if (adapter == null)
                return;
            int count = adapter.Count;
            for (int i = 0; i < count; i++)
            {
                // In this stub every item gets a view and convertView is always null, unlike
                // Android lists, which create only visible rows and pass recycled views back in.
                View item = adapter.GetView(i, null, this);
                if (item == null)
                    continue;
                if (item.Parent is ViewGroup old)
                    old.RemoveView(item);
                item.SetTag(ItemPositionKey, new Java.Lang.Integer(i));
                AddView(item);
            }
        }

        /// <summary>Stand-in: the key of the tag that holds an item view's position.</summary>
        internal const int ItemPositionKey = 0x7e000001;

        /// <summary>Stand-in: the position of an item view of this list, or InvalidPosition.</summary>
        public int GetPositionForView(View view)
        {
            for (View v = view; v != null; v = v.Parent as View)
            {
                if (v.Parent == this)
                    return v.GetTag(ItemPositionKey) is Java.Lang.Integer position ? position.IntValue() : InvalidPosition;
            }
            return InvalidPosition;
        }

        public virtual int Count => RawAdapter?.Count ?? 0;

        public virtual long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? long.MinValue;

        /// <summary>
        /// Fixed at 0 in this stub, while Android reports the first item shown after scrolling.
        /// </summary>
        public virtual int FirstVisiblePosition => 0;

        int selectedPosition = InvalidPosition;

        public virtual int SelectedItemPosition => selectedPosition;

        public virtual void SetSelection(int position)
        {
            if (selectedPosition == position)
                return;
            selectedPosition = position;
            var view = position >= 0 && position < ChildCount ? GetChildAt(position) : null;
            if (position >= 0)
                onItemSelected?.OnItemSelected(this, view, position, GetItemIdAtPosition(position));
            else
                onItemSelected?.OnNothingSelected(this);
        }

        // ---------------------------------------------------------------- item click

        IOnItemClickListener onItemClick;

        public IOnItemClickListener OnItemClickListener
        {
            get => onItemClick;
            set => onItemClick = value;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick
        {
            add
            {
                if (!(onItemClick is ItemClickAdapter adapter))
                    onItemClick = adapter = new ItemClickAdapter();
                adapter.Handler += value;
            }
            remove
            {
                if (onItemClick is ItemClickAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (onItemClick == null)
                return false;
            view?.PlaySoundEffect(SoundEffects.Click);
            onItemClick.OnItemClick(this, view, position, id);
            return true;
        }

        IOnItemSelectedListener onItemSelected;

        public IOnItemSelectedListener OnItemSelectedListener
        {
            get => onItemSelected;
            set => onItemSelected = value;
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected
        {
            add
            {
                if (!(onItemSelected is ItemSelectedAdapter adapter))
                    onItemSelected = adapter = new ItemSelectedAdapter();
                adapter.Selected += value;
            }
            remove
            {
                if (onItemSelected is ItemSelectedAdapter adapter)
                    adapter.Selected -= value;
            }
        }

        public partial interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public partial interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);

            void OnNothingSelected(AdapterView parent);
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }

            public View View { get; private set; }

            public int Position { get; private set; }

            public long Id { get; private set; }
        }

        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }

            public View View { get; private set; }

            public int Position { get; private set; }

            public long Id { get; private set; }
        }

        sealed class ItemClickAdapter : Java.Lang.Object, IOnItemClickListener
        {
            public EventHandler<ItemClickEventArgs> Handler;

            public void OnItemClick(AdapterView parent, View view, int position, long id) => Handler?.Invoke(parent, new ItemClickEventArgs(parent, view, position, id));
        }

        sealed class ItemSelectedAdapter : Java.Lang.Object, IOnItemSelectedListener
        {
            public EventHandler<ItemSelectedEventArgs> Selected;

            public void OnItemSelected(AdapterView parent, View view, int position, long id) => Selected?.Invoke(parent, new ItemSelectedEventArgs(parent, view, position, id));

            /// <summary>
            /// Empty in this stub, so a nothing-selected call reaches no handler, while
            /// Mono.Android raises it as the NothingSelected event.
            /// </summary>
            public void OnNothingSelected(AdapterView parent)
            {
            }
        }
    }
}
