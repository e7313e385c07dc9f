/*
 * Backs a searchable widget picker. The adapter shows FilteredWidgetInfoList as
 * WidgetPreviewControl rows, and its nested filter narrows that list by a text query. On the first
 * filtering pass the filter copies the full list into OriginalWidgetInfoList, and every later
 * query, including an empty one that restores everything, works from that copy. PerformFiltering
 * wraps the matching entries as Java objects in FilterResults, and PublishResults unwraps them,
 * replaces FilteredWidgetInfoList and notifies the list. Disposing the adapter disposes the
 * filter, which then ignores further calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Views.Widgets;
using Com.TalmeRex.Launcher.WinX.Widgets;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    /// <summary>
    /// Count and GetView read FilteredWidgetInfoList rather than the base adapter's items, so rows
    /// always reflect the last published filter result.
    /// </summary>
    public class WidgetsFilterableAdapter : ArrayAdapter<LauncherAppWidgetInfo>, IFilterable, AdapterView.IOnItemClickListener
    {
        bool isDisposed = false;

        //------------
        public class AppListFilter : Filter
        {
            /// <summary>
            /// Set by Dispose; once true, both filter steps return before reaching the adapter.
            /// </summary>
            bool isDisposed = false;

            WidgetsFilterableAdapter adapter;
            /// <summary>
            /// Serialises list reads and swaps between PerformFiltering, which Android runs on a
            /// worker thread, and PublishResults, which it runs on the UI thread.
            /// </summary>
            readonly object lockObj = new();

            public AppListFilter(WidgetsFilterableAdapter adapter)
            {
                this.adapter = adapter;
            }

            protected AppListFilter(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence? constraint)
            {
                FilterResults filterResults = new();

                try
                {
                    if (isDisposed || adapter == null)
                        return filterResults;

                    // The copy is taken only on the first pass, while FilteredWidgetInfoList still
                    // holds the full constructor list. Later passes must not copy it again,
                    // because by then it holds only the previous result.
                    if (adapter.OriginalWidgetInfoList == null)
                    {
                        lock (lockObj)
                        {
                            adapter.OriginalWidgetInfoList = [.. adapter.FilteredWidgetInfoList.Select(t => t)];
                        }
                    }

                    // A null or empty query returns every widget from the copy, which is how
                    // clearing the search restores the full list.
                    if (constraint == null || constraint.Length() == 0)
                    {
                        lock (lockObj)
                        {
                            filterResults.Values = Java.Lang.Object.FromArray(adapter.OriginalWidgetInfoList.Select(r => r.ToJavaObject()).ToArray<Java.Lang.Object>());
                            filterResults.Count = adapter.OriginalWidgetInfoList.Count;
                        }

                        return filterResults;
                    }

                    List<LauncherAppWidgetInfo> workingList = [];

                    // An entry matches if its Label contains the query, ignoring case under the
                    // current culture, or if its PackageName contains it, ignoring case ordinally.
                    // For example, "clock" matches the label "World Clock" or any package name
                    // containing "Clock".
                    if (adapter.OriginalWidgetInfoList.Any())
                    {
                        workingList.AddRange(adapter.OriginalWidgetInfoList.Where(widgetInfo =>
                            widgetInfo.Label.Contains(constraint.ToString()!, StringComparison.CurrentCultureIgnoreCase) ||
                            widgetInfo.PackageName.Contains(constraint.ToString()!, StringComparison.OrdinalIgnoreCase)));
                    }

                    // FilterResults.Values must be a Java object, so each entry is wrapped here
                    // and converted back in PublishResults.
                    filterResults.Values = Java.Lang.Object.FromArray(workingList.Select(r => r.ToJavaObject()).ToArray<Java.Lang.Object>());
                    filterResults.Count = workingList.Count;
                }
                catch
                {

                }
                finally
                {
                    // Runs on every exit, including the early returns and a swallowed exception,
                    // so the constraint is always released.
                    constraint?.Dispose();
                }

                return filterResults;
            }

            protected override void PublishResults(Java.Lang.ICharSequence? constraint, FilterResults? results)
            {
                try
                {
                    try
                    {
                        // A null result returns at once, but the outer finally still disposes the
                        // constraint.
                        if (isDisposed || adapter == null || results == null)
                            return;

                        // The using disposes the values wrapper once the new list has been built
                        // from it.
                        using (Java.Lang.Object? values = results.Values)
                        {
                            if (results.Values != null)
                            {
                                var arrayObject = values?.ToArray<Java.Lang.Object>();

                                // A missing or unconvertible array leaves the list empty rather
                                // than keeping the old rows.
                                if (arrayObject == null)
                                {
                                    lock (lockObj)
                                    {
                                        adapter.FilteredWidgetInfoList = new List<LauncherAppWidgetInfo>();
                                    }
                                }
                                else
                                {
                                    // Converts each element back to LauncherAppWidgetInfo in the
                                    // order PerformFiltering produced.
                                    List<LauncherAppWidgetInfo> workingList = [.. arrayObject.Select(a => a.ToNetObject<LauncherAppWidgetInfo>())];

                                    lock (lockObj)
                                    {
                                        adapter.FilteredWidgetInfoList = [.. workingList];
                                    }
                                }
                            }
                            else
                            {
                                lock (lockObj)
                                {
                                    adapter.FilteredWidgetInfoList = new List<LauncherAppWidgetInfo>();
                                }
                            }
                        }

                        // With matches the rows are redrawn. With zero matches the list is
                        // invalidated, which is consistent with a Count of 0.
                        if (results.Count > 0)
                            adapter.NotifyDataSetChanged();
                        else
                            adapter.NotifyDataSetInvalidated();
                    }
                    catch
                    {

                    }
                }
                finally
                {
                    constraint?.Dispose();
                    results?.Dispose();
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (isDisposed) return;

                if (disposing)
                {
                    // Clearing the reference makes later filter calls take the early return.
                    adapter = null!;
                }

                isDisposed = true;

                base.Dispose(disposing);
            }
        }
        //------------

        IList<LauncherAppWidgetInfo>? OriginalWidgetInfoList { get; set; }
        /// <summary>
        /// Starts as the constructor's list instance and is replaced as a whole by each published
        /// result.
        /// </summary>
        IList<LauncherAppWidgetInfo> FilteredWidgetInfoList { get; set; }
        public override int Count => FilteredWidgetInfoList.Count;

        private AppListFilter listFilter;
        public override Filter Filter => listFilter;

        private static readonly string TAG = "TalmeRexWinX_" + nameof(WidgetsFilterableAdapter);

        public WidgetsFilterableAdapter (Context context, int resourceId, IList<LauncherAppWidgetInfo> widgetInfoList) : base(context, resourceId, widgetInfoList)
        {
            listFilter = new AppListFilter(this);
            FilteredWidgetInfoList = widgetInfoList;
        }

        protected WidgetsFilterableAdapter (nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View GetView(int position, View? appView, ViewGroup? parent)
        {
            // Clamps an out-of-range position to the last entry. For example, with 3 entries,
            // position 5 shows entry 2.
            if (position >= FilteredWidgetInfoList.Count)
                position = FilteredWidgetInfoList.Count - 1;

            WidgetPreviewControl widgetPreview;

            // A recycled preview only needs InitializeLight, while a new one gets the full
            // Initialize. The cast through MainActivityBase requires the adapter's context to be
            // that activity.
            if (appView != null)
            {
                widgetPreview = (WidgetPreviewControl)appView;
                widgetPreview.InitializeLight(FilteredWidgetInfoList[position]);
            }
            else
            {
                widgetPreview = new WidgetPreviewControl((Context)(MainActivityBase)Context);
                widgetPreview.Initialize(FilteredWidgetInfoList[position]);
            }

            return widgetPreview;
        }

        public void OnItemClick(AdapterView? parent, View? view, int position, long id)
        {
            // Hands the click to the row's own OnClick when the row is an AppControlBase; other
            // views are ignored.
            if (view is AppControlBase appControl)
                appControl.OnClick(appControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;
            if (disposing)
            {
                Android.Util.Log.Debug(TAG, $"Disposing");

                // Disposing the filter cuts its link to this adapter, so a pending publish no
                // longer updates it.
                listFilter?.Dispose();
                listFilter = null!;

                Android.Util.Log.Debug(TAG, $"Disposed");
            }
            isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
