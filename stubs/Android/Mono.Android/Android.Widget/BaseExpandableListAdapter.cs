// Stand-in of Mono.Android: Android.Widget.BaseExpandableListAdapter and IExpandableListAdapter. NotifyDataSetChanged
// makes the ExpandableListView that shows it rebuild its rows.
using System;
using Android.Views;

namespace Android.Widget
{
    public partial interface IExpandableListAdapter
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        Java.Lang.Object GetGroup(int groupPosition);

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetGroupId(int groupPosition);

        long GetChildId(int groupPosition, int childPosition);

        bool HasStableIds { get; }

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract partial class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        protected BaseExpandableListAdapter()
        {
        }

        protected BaseExpandableListAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal event Action Changed;

        public abstract int GroupCount { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract bool HasStableIds { get; }

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();

        /// <summary>
        /// Raises the same Changed event as NotifyDataSetChanged, so the view just rebuilds its
        /// rows; Android reports invalidated data to its observers as a separate case.
        /// </summary>
        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }
}
