using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Androidquery;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    /// <summary>
    /// Custom adapter for "All Apps" <see cref="ExpandableListView"/> to display grouped apps information.
    /// </summary>
    public class AppExpandableListAdapter : BaseExpandableListAdapter, ExpandableListView.IOnGroupClickListener, IFilterable
    {
        #region Constants

        private static readonly string TAG = "TalmeRexWinX_" + typeof(AppExpandableListAdapter).Name;

        /// <summary>
        /// Group id field (Also used for sorting) for Updated apps in allApps.
        /// </summary>
        public const int UpdatedAppsGroupId = 0;

        /// <summary>
        /// Group id field (Also used for sorting) for Recently Used apps in allApps.
        /// </summary>
        private const int RecentAppsGroupId = 1;

        /// <summary>
        /// Starting Group id for All Apps in allApps.
        /// </summary>
        private const int AllAppsGroupId = 2;

        /// <summary>
        /// Ordered group names for all apps.
        /// </summary>
        private const string AtoZ = "#ABCDEFGHIJKLMNOPQRSTUVWXYZ~";

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the clear button in the Updated Apps list has been pressed.
        /// </summary>
        public event EventHandler OnFreshAppsClearButtonPressed;

        /// <summary>
        /// Occurs when a alphabet/number button on a header has been pressed.
        /// </summary>
        public event EventHandler OnLabelButtonPressed;

        /// <summary>
        /// Occurs when the underlying dataset has changed.
        /// </summary>
        public event EventHandler DataSetChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Main Activity instance from the base static instance.
        /// </summary>
        MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        /// <summary>
        /// List of all apps in sections, backup list of all apps
        /// </summary>
        private List<List<App>> OriginalApps { get; set; }

        /// <summary>
        /// List of all group names in sections, backup list of all group names of the apps
        /// </summary>
        public List<string> OriginalGroupNames { get; private set; }

        /// <summary>
        /// List of Group Ids (or simply 0-based numbers which denote position of the apps in the Original lists)
        /// </summary>
        private List<int> OriginalGroupIds { get; set; }

        /// <summary>
        /// List of Filtered list of all apps in sections
        /// </summary>
        private List<List<App>> FilteredApps { get; set; }

        /// <summary>
        /// List of Filtered list of all group names in sections
        /// </summary>
        public List<string> FilteredGroupNames { get; private set; }

        /// <summary>
        /// List of Group Ids of the filtered list
        /// </summary>
        private List<int> FilteredGroupIds { get; set; }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public Android.Widget.Filter Filter => listFilter;

        #endregion

        private bool isDisposed;

        /// <summary>
        /// The parent <see cref="ExpandableListView"/> where this adapter will be attached
        /// </summary>
        private ExpandableListView parentListView;

        /// <summary>
        /// Filter implementation for this adapter to filter the string from search
        /// </summary>
        private AppListFilter listFilter;

        private readonly Regex alphabetsRegex;
        private readonly Regex numbersRegex;
        private readonly bool loadImageRightAway;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppExpandableListAdapter" /> class.
        /// </summary>
        /// <param name="parentListView">The parent <see cref="ExpandableListView"/> to where this adapter will be attached.</param>
        /// <param name="loadImageRightAway">if set to <c>true</c> loads the icon images right away without delays.</param>
        public AppExpandableListAdapter(ExpandableListView parentListView, bool loadImageRightAway = false)
        {
            OriginalGroupNames = new List<string>();
            this.loadImageRightAway = loadImageRightAway;
            // The filtered lists start out as the same instances as the original lists, so
            // clearing the originals also empties what the list shows until a filter replaces
            // them.
            FilteredGroupNames = OriginalGroupNames;
            OriginalGroupIds = new List<int>();
            FilteredGroupIds = OriginalGroupIds;

            this.parentListView = parentListView;
            listFilter = new AppListFilter(this);

            alphabetsRegex = new Regex("^[a-zA-Z]");
            numbersRegex = new Regex("^[0-9]");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppExpandableListAdapter" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected AppExpandableListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Updates the expandable list with new data.
        /// </summary>
        /// <param name="allApps">All apps.</param>
        /// <param name="recentlyUsedApps">The recently used apps.</param>
        /// <param name="updatedApps">The updated apps.</param>
        public void UpdateAllLists(List<App> allApps, List<App> recentlyUsedApps, List<App> updatedApps)
        {
            // The view is invalidated before the lists are rebuilt, so it does not read
            // half-updated data.
            NotifyDataSetInvalidated();

            // A new outer list is created, so any filtered result still pointing at the old one
            // keeps its own groups. The names and ids lists are cleared in place and therefore
            // stay shared.
            OriginalApps = new List<List<App>>();
            OriginalGroupNames.Clear();
            OriginalGroupIds.Clear();

            // Groups are appended in fixed order: updated, then recent, then letters. Empty or
            // null sections get no group at all.
            if (updatedApps != null && updatedApps.Count > 0)
            {
                OriginalGroupIds.Add(UpdatedAppsGroupId);
                OriginalApps.Add(updatedApps);
                OriginalGroupNames.Add(MainActivity.GetString(Resource.String.startView_updatedApps_Label));
            }

            if (recentlyUsedApps != null && recentlyUsedApps.Count > 0)
            {
                OriginalGroupIds.Add(RecentAppsGroupId);
                OriginalApps.Add(recentlyUsedApps);
                OriginalGroupNames.Add(MainActivity.GetString(Resource.String.startView_recentlyUsedApps_Label));
            }

            if (allApps != null && allApps.Count > 0)
                GroupAllApps(allApps);

            // A fresh update drops any active search result, and the full lists are shown until
            // the filter runs again.
            FilteredApps = OriginalApps;
            FilteredGroupNames = OriginalGroupNames;
            FilteredGroupIds = OriginalGroupIds;

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Updates the recently used app list.
        /// </summary>
        /// <param name="recentlyUsedApps">The recently used apps list.</param>
        public void UpdateRecentlyUsedApps(List<App> recentlyUsedApps)
        {
            NotifyDataSetInvalidated();
            if (recentlyUsedApps != null)
            {
                int recentlyUsedIndex = OriginalGroupIds.IndexOf(RecentAppsGroupId);
                int updatedAppsIndex = OriginalGroupIds.IndexOf(UpdatedAppsGroupId);
                if (recentlyUsedIndex == -1)
                {
                    if (recentlyUsedApps.Count > 0)
                    {
                        // Recent apps belong directly after the updated group when that group
                        // exists, otherwise at the top. UpdatedAppsGroupId is 0, so the index is 0
                        // or 1.
                        int index = (updatedAppsIndex == -1) ? UpdatedAppsGroupId : (UpdatedAppsGroupId + 1);
                        OriginalApps.Insert(index, recentlyUsedApps);
                        OriginalGroupNames.Insert(index, MainActivity.GetString(Resource.String.startView_recentlyUsedApps_Label));
                        OriginalGroupIds.Insert(index, RecentAppsGroupId);
                    }
                }
                else
                {
                    if (recentlyUsedApps.Count > 0)
                    {
                        // The existing inner list is refilled in place rather than replaced. Any
                        // filtered result still sharing the original outer list sees the new
                        // contents.
                        var apps = OriginalApps[recentlyUsedIndex];
                        apps.Clear();
                        apps.AddRange(recentlyUsedApps);
                    }
                    else
                    {
                        // An empty recent list removes the group. All three parallel lists must be
                        // removed at the same index to stay aligned.
                        OriginalGroupNames.RemoveAt(recentlyUsedIndex);
                        OriginalGroupIds.RemoveAt(recentlyUsedIndex);
                        OriginalApps.RemoveAt(recentlyUsedIndex);
                    }
                }

                FilteredApps = OriginalApps;
                FilteredGroupNames = OriginalGroupNames;
                FilteredGroupIds = OriginalGroupIds;
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Invokes when the source data for the list has changed.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
            // Every data change re-expands all groups, because the view does not keep groups open
            // on its own once the set changes.
            ExpandAllGroupsOnPopulate();

            DataSetChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Removes the Updated Apps list.
        /// </summary>
        public void RemoveFreshApps()
        {
            NotifyDataSetInvalidated();
            int index = OriginalGroupIds.IndexOf(UpdatedAppsGroupId);
            // If the updated group is absent, nothing is removed, but the filtered lists are still
            // reset to the originals.
            if (index > -1)
            {
                OriginalGroupNames.RemoveAt(index);
                OriginalGroupIds.RemoveAt(index);
                OriginalApps.RemoveAt(index);
            }

            FilteredApps = OriginalApps;
            FilteredGroupNames = OriginalGroupNames;
            FilteredGroupIds = OriginalGroupIds;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Adds "All Apps" list to the current expandable list.
        /// </summary>
        /// <param name="allApps">All apps.</param>
        private void GroupAllApps(List<App> allApps)
        {
            Dictionary<string, List<App>> Dict = new Dictionary<string, List<App>>();

            foreach (var app in allApps)
            {
                // Each app is bucketed under its first letter in upper case, '#' for a leading
                // digit, or '~' for anything else, including null or blank labels. Apps keep their
                // input order within a bucket.
                string startChar = GetStartCharOfWord(app.Label);

                if (Dict.TryGetValue(startChar, out var list))
                    list.Add(app);
                else
                {
                    var newList = new List<App>() { app };
                    Dict.Add(startChar, newList);
                }
            }

            // Letter groups get consecutive ids from 2 in AtoZ order, skipping empty letters. With
            // apps only under A and C, the ids are A=2 and C=3.
            int groupId = AllAppsGroupId;
            for (int i = 0; i < AtoZ.Length; i++)
            {
                string c = $"{AtoZ[i]}";
                if (Dict.TryGetValue(c, out var list))
                {
                    OriginalGroupIds.Add(groupId++);
                    OriginalApps.Add(list);
                    OriginalGroupNames.Add(c);
                }
            }
        }

        /// <summary>
        /// Gets the first char of passed word.
        /// </summary>
        /// <param name="word">The word to analyze.</param>
        /// <returns>The first char of the word.</returns>
        private string GetStartCharOfWord(string word)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(word))
                {
                    // Only the first char is tested. Accented or non-Latin letters fail the ASCII
                    // regex and land in the '~' group.
                    string firstChar = $"{word[0]}";
                    if (alphabetsRegex.IsMatch(firstChar))
                        return firstChar.ToUpperInvariant();
                    else if (numbersRegex.IsMatch(firstChar))
                        return $"#";
                }
            }
            catch { }

            return "~";
        }

        /// <summary>
        /// Gets the number of parent groups.
        /// </summary>
        /// <value>The number of parent groups.</value>
        public override int GroupCount => FilteredGroupNames.Count;

        /// <summary>
        /// Indicates whether the child and group IDs are stable across changes to the
        /// underlying data.
        /// </summary>
        /// <value><c>true</c> if the same ID always refers to the same object; otherwise, <c>false</c>.</value>
        public override bool HasStableIds => true;

        #region Base Method implementations

        /// <summary>
        /// Gets the filter implementation
        /// </summary>
        /// <value>The filter.</value>
        Android.Widget.Filter IFilterable.Filter => listFilter;

        /// <summary>
        /// Gets the data associated with the specified child position in the given group.
        /// </summary>
        /// <param name="groupPosition">Position of the group that the child resides in.</param>
        /// <param name="childPosition">Position of the child with respect to other child elements in this group.</param>
        /// <returns>Always <c>null</c>.</returns>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <summary>
        /// Gets the ID for the given child within a given group.
        /// </summary>
        /// <param name="groupPosition">Position of the group that the child resides in.</param>
        /// <param name="childPosition">Position of the child with respect to other child elements in this group.</param>
        /// <returns>A <see cref="long"/> with the id</returns>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            // The child position is used as the id even though HasStableIds is true, so ids shift
            // when a group's contents change.
            return childPosition;
        }

        /// <summary>
        /// Gets the number of children in a specified group.
        /// </summary>
        /// <param name="groupPosition">Position of the group.</param>
        /// <returns>A <see cref="int"/> containing the child count</returns>
        public override int GetChildrenCount(int groupPosition)
        {
            // Out-of-range group positions report 0 children instead of throwing, because the view
            // can ask during a data swap.
            if (FilteredApps != null && FilteredApps.Count > groupPosition)
            {
                return FilteredApps[groupPosition].Count;
            }
            return 0;
        }

        /// <summary>
        /// Gets a View that displays the data for the given child within the given group.
        /// </summary>
        /// <param name="groupPosition">Position of the group that the child resides in.</param>
        /// <param name="childPosition">Position of the child with respect to other child elements in this group.</param>
        /// <param name="isLastChild">A value of true overrides and forces a divider to be drawn after the last element of a group, even if it is expanded.</param>
        /// <param name="convertView">The child view to reuse, if possible; you should check that this view is non-null and of an appropriate type before using.</param>
        /// <param name="parent">The parent <see cref="ViewGroup" /> that will contain the <see cref="View"/> we create.</param>
        /// <returns>A view corresponding to the child at the specified position</returns>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            App app = FilteredApps[groupPosition][childPosition];
            AppControlBase startViewAppControl;
            if (app is ContactApp)
            {
                if (convertView is ContactAppControl)
                {
                    // A recycled view is reused only when it is of the matching control type;
                    // otherwise a new control is created.
                    startViewAppControl = (ContactAppControl)convertView;
                    startViewAppControl.InitializeLight(app, loadImageRightAway);
                }
                else
                {
                    startViewAppControl = new ContactAppControl(MainActivity);
                    startViewAppControl.Initialize(app, loadImageRightAway);
                }
            }
            else
            {
                if (convertView is StartViewAppControl)
                {
                    startViewAppControl = (StartViewAppControl)convertView;
                    startViewAppControl.InitializeLight(app, loadImageRightAway);
                }
                else
                {
                    startViewAppControl = new StartViewAppControl(MainActivity);
                    startViewAppControl.Initialize(app, loadImageRightAway);
                }

                // Size settings apply only to regular app rows, and they are reapplied on every
                // bind because recycled views may carry stale values.
                startViewAppControl.SetAppSize(MainActivity.LauncherSettings.StartPanelAppSize);
                startViewAppControl.SetAppLabelSize(MainActivity.LauncherSettings.StartPanelAppLabelSize);
            }

            if (!loadImageRightAway)
            {
                var aq = new AQuery(startViewAppControl);

                // slow down the thumbnail loading while the user is scrolling
                var delay = aq.ShouldDelay(groupPosition, childPosition, false, startViewAppControl, parent, "some dummy url");
                if (!delay)
                    startViewAppControl.LoadImageAsync(app);
            }

            // This is set on every bind, since a recycled control may previously have shown a
            // recent-apps row.
            startViewAppControl.IsRecentlyUsedApp = GetGroupId(groupPosition) == RecentAppsGroupId;

            return startViewAppControl;
        }

        /// <summary>
        /// Gets the data associated with the given group.
        /// </summary>
        /// <param name="groupPosition">Position of the group.</param>
        /// <returns>Always <c>null</c>.</returns>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        /// <summary>
        /// Gets the group ID for the given position.
        /// </summary>
        /// <param name="groupPosition">Position of the group.</param>
        /// <returns>The group's ID value</returns>
        public override long GetGroupId(int groupPosition)
        {
            if (FilteredGroupIds.Count > groupPosition)
            {
                return FilteredGroupIds[groupPosition];
            }

            // An out-of-range position yields 0, which equals UpdatedAppsGroupId.
            return 0;
        }

        /// <summary>
        /// Get a View that displays the given group.
        /// </summary>
        /// <param name="groupPosition">The group position for which a view is required</param>
        /// <param name="isExpanded">if set to <c>true</c> [is expanded].</param>
        /// <param name="convertView">The convert view.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>
        /// A View corresponding to the group at the specified position
        /// </returns>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            AppListHeader sectionHeader = null;

            if (convertView != null)
            {
                sectionHeader = (AppListHeader)convertView;
            }
            else
            {
                LayoutInflater inf = (LayoutInflater)MainActivity.GetSystemService(Context.LayoutInflaterService);
                sectionHeader = (AppListHeader)inf.Inflate(Resource.Layout.AppsListHeader, null, false);
            }

            sectionHeader.Initialize(FilteredGroupNames[groupPosition], (int)GetGroupId(groupPosition));

            // Headers are recycled, so the handler is unsubscribed before subscribing. This keeps
            // exactly one subscription per header and prevents events from firing multiple times.
            sectionHeader.OnClearButtonPressed -= AppListHeader_OnClearButtonPressed;
            sectionHeader.OnClearButtonPressed += AppListHeader_OnClearButtonPressed;

            sectionHeader.OnLabelButtonClicked -= AppHeaderControl_OnLabelButtonClicked;
            sectionHeader.OnLabelButtonClicked += AppHeaderControl_OnLabelButtonClicked;

            return sectionHeader;
        }

        /// <summary>
        /// Called when the label button is pressed on the headers while searching. Proxies this event to the adapter consumer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AppHeaderControl_OnLabelButtonClicked(object sender, EventArgs e)
        {
            OnLabelButtonPressed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Called when the clear button in the updated apps list is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AppListHeader_OnClearButtonPressed(object sender, EventArgs e)
        {
            OnFreshAppsClearButtonPressed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns whether the child at the given position is selectable.
        /// </summary>
        /// <param name="groupPosition">Position of the group that the child resides in.</param>
        /// <param name="childPosition">Position of the child with respect to other child elements in this group.</param>
        /// <returns>
        /// <c>true</c> if the child is selectable; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public bool OnGroupClick(ExpandableListView parent, Android.Views.View clickedView, int groupPosition, long id)
        {
            // Returning true consumes group clicks, so the user cannot collapse a group.
            return true;
        }
        #endregion

        /// <summary>
        /// Expands all groups when populating, prevents collapsing of groups
        /// </summary>
        private void ExpandAllGroupsOnPopulate()
        {
            int count = GroupCount;

            for (int i = 0; i < count; i++)
            {
                // GroupCount reads the filtered names, so only the groups currently visible are
                // expanded.
                parentListView.ExpandGroup(i);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                OnFreshAppsClearButtonPressed = null;
                OnLabelButtonPressed = null;
                DataSetChanged = null;
                parentListView = null;
                // The filter is disposed with the adapter. Its own flag makes any later
                // PerformFiltering or PublishResults call return without doing anything.
                listFilter?.Dispose();
                listFilter = null;
                Log.Debug(TAG, "Disposed");
            }

            isDisposed = true;

            base.Dispose(disposing);
        }

        #region Search Filter Class
        public class AppListFilter : Android.Widget.Filter
        {
            #region Fields
            private bool isDisposed;
            private AppExpandableListAdapter adapter;
            private readonly object lockObj = new object();    // synchronization, to prevent multiple filter threads overwriting the filtered results
            #endregion

            #region Constructor
            /// <summary>
            /// Initializes a new instance of the <see cref="AppListFilter"/> class.
            /// </summary>
            /// <param name="adapter">The adapter.</param>
            public AppListFilter(AppExpandableListAdapter adapter)
            {
                this.adapter = adapter;
            }
            #endregion

            #region Constructor
            /// <summary>
            /// Initializes a new instance of the <see cref="AppListFilter"/> class.
            /// </summary>
            /// <param name="javaReference">The java reference.</param>
            /// <param name="transfer">The transfer.</param>
            protected AppListFilter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }
            #endregion

            #region Methods
            /// <summary>
            /// <para>Invoked in a worker thread to filter the data according to the
            /// constraint. Subclasses must implement this method to perform the
            /// filtering operation. Results computed by the filtering operation
            /// must be returned as a <see cref="Filter.FilterResults" /> that
            /// will then be published in the UI thread through
            /// <see cref="Filter.PublishResults(Java.Lang.ICharSequence, Filter.FilterResults)" />.</para>
            /// <para><strong>Contract:</strong> When the constraint is <c>null</c>,
            /// <see cref="Filter" /> must return in the
            /// <strong>count</strong> and <strong>values</strong> the same
            /// data that was set by <see cref="AppExpandableListAdapter.UpdateAllLists(List{App}, List{App}, List{App})" />.
            /// </para>
            /// </summary>
            /// <param name="constraint">The sequence
            /// of characters used to filter the data.</param>
            /// <returns>Returns the results of the filtering operation.
            /// </returns>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults results = new FilterResults();
                try
                {
                    if (isDisposed || adapter == null)
                    {
                        return results;
                    }

                    List<List<App>> FilteredApps = null;
                    List<string> FilteredGroupNames = null;
                    List<int> FilteredGroupIds = null;

                    // An empty search returns the original lists by reference, not a copy, so
                    // later in-place edits to them show up in the restored view.
                    if (constraint == null || constraint.Length() == 0)
                    {
                        // set the Original result to return
                        lock (lockObj)
                        {
                            // The lock only guards this read. The adapter methods that modify
                            // these lists do not take it.
                            FilteredApps = adapter.OriginalApps;
                            FilteredGroupNames = adapter.OriginalGroupNames;
                            FilteredGroupIds = adapter.OriginalGroupIds;
                        }
                    }
                    else if (adapter.OriginalApps.Any())
                    {
                        FilteredApps = new List<List<App>>();
                        FilteredGroupNames = new List<string>();
                        FilteredGroupIds = new List<int>();

                        for (int i = 0; i < adapter.OriginalApps.Count; i++)
                        {
                            List<App> apps = adapter.OriginalApps[i];
                            // SearchAppsFilterPredicate decides what matches. Groups with no
                            // matches are dropped entirely, so group ids stay attached to their
                            // surviving names.
                            var filteredApps = apps.Where(app => BaseUtilities.SearchAppsFilterPredicate(app, constraint.ToString()));

                            if (filteredApps.Any())
                            {
                                FilteredApps.Add(filteredApps.ToList());
                                FilteredGroupNames.Add(adapter.OriginalGroupNames[i]);
                                FilteredGroupIds.Add(adapter.OriginalGroupIds[i]);
                            }
                        }
                    }

                    // If both lists are null, because the adapter had no groups or an exception
                    // was swallowed, results are left empty and PublishResults invalidates the
                    // view.
                    if (FilteredApps != null && FilteredGroupNames != null)
                    {
                        var resultData = new FilteredResultData
                        {
                            FilteredApps = FilteredApps,
                            FilteredGroupNames = FilteredGroupNames,
                            FilteredGroupIds = FilteredGroupIds
                        };

                        // Nasty piece of .NET to Java wrapping, be careful with this!
                        results.Values = resultData.ToJavaObject();
                        // Count is the number of groups, not apps.
                        results.Count = FilteredApps.Count;
                    }
                }
                catch { }
                finally
                {
                    // The constraint is disposed here, and PublishResults disposes the constraint
                    // it receives too.
                    constraint?.Dispose();
                }

                return results;
            }

            /// <summary>
            /// <para>Invoked in the UI thread to publish the filtering results in the
            /// user interface. Subclasses must implement this method to display the
            /// results computed in <see cref="Filter.PerformFiltering(Java.Lang.ICharSequence)" />.</para>
            /// </summary>
            /// <param name="constraint">The constraint used to filter the data.</param>
            /// <param name="results">The results of the filtering operation.</param>
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                try
                {
                    if (isDisposed || adapter == null)
                    {
                        return;
                    }

                    FilteredResultData resultData = null;
                    using (var values = results.Values)
                    {
                        // Nasty piece of .NET to Java wrapping, be careful with this!
                        if (values != null)
                        {
                            // This must unwrap the same type that PerformFiltering wrapped. The
                            // values object is disposed right after unwrapping.
                            resultData = values.ToNetObject<FilteredResultData>();
                        }
                    }

                    if (resultData != null)
                    {
                        adapter.FilteredApps = resultData.FilteredApps;
                        adapter.FilteredGroupNames = resultData.FilteredGroupNames;
                        adapter.FilteredGroupIds = resultData.FilteredGroupIds;
                        adapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        // A null result, such as from a disposed filter or a failed filtering
                        // pass, leaves the previous filtered lists in place and only invalidates
                        // the view.
                        adapter.NotifyDataSetInvalidated();
                    }

                }
                catch { }
                finally
                {
                    if (constraint == null)
                    { }
                    else
                        constraint.Dispose();

                    results?.Dispose();
                }
            }

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
            protected override void Dispose(bool disposing)
            {
                if (isDisposed) return;

                if (disposing)
                {
                    adapter = null;
                }

                isDisposed = true;

                base.Dispose(disposing);
            }
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// This carries the three parallel lists together across the Java filter boundary. The entries
    /// at each index describe the same group.
    /// </summary>
    public class FilteredResultData
    {
        public List<List<App>> FilteredApps { get; set; }

        public List<string> FilteredGroupNames { get; set; }

        public List<int> FilteredGroupIds { get; set; }
    }
}
