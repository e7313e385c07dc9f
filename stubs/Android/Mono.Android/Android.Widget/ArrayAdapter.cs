// Stand-in of Mono.Android: Android.Widget.ArrayAdapter and ArrayAdapter<T>, a list of items shown as text views made
// from a layout resource (the layout's TextView, or its textViewResourceId child) with the item's ToString().
// Its default Filter keeps the items whose text starts with the constraint (case-insensitive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public partial class ArrayAdapter : BaseAdapter, IFilterable
    {
        internal IList items;
        IList originalItems;
        readonly int resource;
        readonly int textViewResourceId;
        Filter filter;

        internal ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            Context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            items = objects;
        }

        protected ArrayAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            items = new List<object>();
        }

        public Context Context { get; private set; }

        public override int Count => items.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            object item = items[position];
            return item as Java.Lang.Object ?? (item == null ? null : new Java.Lang.String(item.ToString()));
        }

        public override long GetItemId(int position) => position;

        public virtual void Clear()
        {
            items.Clear();
            originalItems?.Clear();
            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent) => ViewOf(position, convertView, parent, resource);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => ViewOf(position, convertView, parent, resource);

        View ViewOf(int position, View convertView, ViewGroup parent, int layout)
        {
            View view = convertView ?? LayoutInflater.From(Context).Inflate(layout, parent, false);
            TextView text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            if (text == null)
                throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = items[position]?.ToString() ?? "";
            return view;
        }

        public virtual Filter Filter => filter ??= new ArrayFilter(this);

        /// <summary>Keeps the items whose text starts with the constraint; an empty constraint brings all back.</summary>
        sealed class ArrayFilter : Filter
        {
            readonly ArrayAdapter adapter;

            public ArrayFilter(ArrayAdapter adapter)
            {
                this.adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                var source = adapter.originalItems ?? adapter.items;
                string prefix = constraint?.ToString() ?? "";
                // Only a match at the start of the whole text counts in this stub; Android's
                // default filter also keeps an item when any space-separated word of its text
                // starts with the constraint.
                var kept = source.Cast<object>().Where(i => prefix.Length == 0 || (i?.ToString() ?? "").StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
                return new FilterResults { Count = kept.Count, Values = new ItemList(kept) };
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                adapter.originalItems ??= CopyOf(adapter.items);
                adapter.items.Clear();
                if (results?.Values is ItemList list)
                    foreach (var item in list.Items)
                        adapter.items.Add(item);
                adapter.NotifyDataSetChanged();
            }

            static IList CopyOf(IList items)
            {
                var copy = new List<object>();
                foreach (var item in items)
                    copy.Add(item);
                return copy;
            }

            sealed class ItemList : Java.Lang.Object
            {
                public ItemList(List<object> items)
                {
                    Items = items;
                }

                public List<object> Items { get; }
            }
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<T>())
        {
        }

        /// <summary>
        /// The array is copied into a growable list, so Add, Insert and Remove work here; Android
        /// wraps the array in a fixed-size list on which they throw.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, 0, new List<T>(objects))
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, textViewResourceId, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : this(context, resource, textViewResourceId, new List<T>(objects))
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
            : base(context, resource, textViewResourceId, objects as IList ?? new List<T>(objects))
        {
        }

        protected ArrayAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new T GetItem(int position) => (T)items[position];

        public virtual void Add(T @object)
        {
            // Once a filter has been published this changes only the shown items, and the next
            // filtering starts again from the earlier full list; Android adds to that full list
            // instead.
            items.Add(@object);
            NotifyDataSetChanged();
        }

        public virtual void Insert(T @object, int index)
        {
            items.Insert(index, @object);
            NotifyDataSetChanged();
        }

        public virtual void Remove(T @object)
        {
            items.Remove(@object);
            NotifyDataSetChanged();
        }
    }
}
