// Stand-in of Mono.Android: Android.Widget.ExpandableListView. Its children are the group views and, under each
// expanded group, that group's child views (rebuilt when the adapter's data changes or a group opens or closes).
// A click on a group view asks the group click listener, then toggles the group.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ExpandableListView : ListView
    {
        readonly HashSet<int> expanded = new HashSet<int>();
        IExpandableListAdapter expandableAdapter;

        public ExpandableListView(Context context) : this(context, null, 0)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ExpandableListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void SetAdapter(IExpandableListAdapter adapter)
        {
            if (expandableAdapter is BaseExpandableListAdapter old)
                old.Changed -= RebuildItems;
            expandableAdapter = adapter;
            expanded.Clear();
            if (adapter is BaseExpandableListAdapter added)
                added.Changed += RebuildItems;
            RebuildItems();
        }

        internal override void RebuildItems()
        {
            if (expandableAdapter == null)
            {
                base.RebuildItems();
                return;
            }
            RemoveAllViews();
            int groups = expandableAdapter.GroupCount;
            expanded.RemoveWhere(g => g >= groups);
            for (int g = 0; g < groups; g++)
            {
                bool isExpanded = expanded.Contains(g);
                View groupView = expandableAdapter.GetGroupView(g, isExpanded, null, this);
                if (groupView != null)
                    AddItem(groupView, g, -1);
                if (!isExpanded)
                    continue;
                int children = expandableAdapter.GetChildrenCount(g);
                for (int c = 0; c < children; c++)
                {
                    View childView = expandableAdapter.GetChildView(g, c, c == children - 1, null, this);
                    if (childView != null)
                        AddItem(childView, g, c);
                }
            }
        }

        void AddItem(View view, int group, int child)
        {
            if (view.Parent is ViewGroup old)
                old.RemoveView(view);
            view.SetTag(ItemPositionKey, new Java.Lang.Integer(ChildCount));
            view.SetTag(GroupKey, new Java.Lang.Integer(group));
            view.SetTag(ChildKey, new Java.Lang.Integer(child));
            AddView(view);
        }

        const int GroupKey = 0x7e000002;
        const int ChildKey = 0x7e000003;

        public virtual bool ExpandGroup(int groupPos)
        {
            if (!expanded.Add(groupPos))
                return false;
            RebuildItems();
            return true;
        }

        public virtual bool CollapseGroup(int groupPos)
        {
            if (!expanded.Remove(groupPos))
                return false;
            RebuildItems();
            return true;
        }

        public virtual bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);

        /// <summary>
        /// The group number is used directly as a row position, which lands on another row once an
        /// earlier group is expanded; Android first converts the group to its flattened row.
        /// </summary>
        public virtual void SetSelectedGroup(int groupPosition) => SetSelection(groupPosition);

        IOnGroupClickListener onGroupClick;

        public virtual void SetOnGroupClickListener(IOnGroupClickListener onGroupClickListener) => onGroupClick = onGroupClickListener;

        /// <summary>A click on a group row toggles the group unless the group listener handles it; a click on a child
        /// row reaches the item click listener.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (expandableAdapter == null || view == null)
                return base.PerformItemClick(view, position, id);
            int group = view.GetTag(GroupKey) is Java.Lang.Integer g ? g.IntValue() : -1;
            int child = view.GetTag(ChildKey) is Java.Lang.Integer c ? c.IntValue() : -1;
            if (group < 0)
                return base.PerformItemClick(view, position, id);
            if (child < 0)
            {
                long groupId = expandableAdapter.GetGroupId(group);
                if (onGroupClick != null && onGroupClick.OnGroupClick(this, view, group, groupId))
                    return true;
                if (IsGroupExpanded(group))
                    CollapseGroup(group);
                else
                    ExpandGroup(group);
                return true;
            }
            // A child row goes to the item click listener here; Android sends it to the child
            // click listener and does not call the item click listener for it.
            return base.PerformItemClick(view, position, id);
        }

        public partial interface IOnGroupClickListener
        {
            bool OnGroupClick(ExpandableListView parent, View v, int groupPosition, long id);
        }
    }
}
