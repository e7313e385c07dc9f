// Stand-in of Mono.Android: Android.Widget.BaseAdapter. NotifyDataSetChanged makes the views that show it rebuild
// their items.
using System;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Stand-in: raised by NotifyDataSetChanged / NotifyDataSetInvalidated for the views showing it.</summary>
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool HasStableIds => false;

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();

        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }
}
