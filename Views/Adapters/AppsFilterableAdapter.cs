/*
 * Backs a searchable app list. The adapter shows FilteredApps as SearchViewAppControl rows, and
 * its nested filter narrows that list by a text query. On the first filtering pass the filter
 * copies the full list into OriginalApps, so every later query works from that copy and not from
 * earlier results, including an empty query that restores everything. PerformFiltering wraps the
 * matching apps as Java objects in FilterResults, and PublishResults unwraps them, replaces
 * FilteredApps and notifies the list. Disposing the adapter disposes its filter, which drops its
 * adapter reference so that both filter steps return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

using AndroidLog = Android.Util.Log;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    /// <summary>
    /// Count and GetView read FilteredApps instead of the base adapter's items, so the list shows
    /// whatever the filter last published.
    /// </summary>
    public class AppsFilterableAdapter : ArrayAdapter<App>, IFilterable, AdapterView.IOnItemClickListener
    {
        bool isDisposed = false;

        //-----------
        public class AppListFilter : Filter
        {
            /// <summary>
            /// Set once by Dispose. After that both filter steps return without touching the
            /// adapter.
            /// </summary>
            bool isDisposed = false;

            AppsFilterableAdapter adapter;
            /// <summary>
            /// Guards each read and replacement of the adapter's lists in this filter. Android runs
            /// PerformFiltering on a worker thread and PublishResults on the UI thread.
            /// </summary>
            readonly object lockObj = new();

            public AppListFilter(AppsFilterableAdapter adapter)
            {
                this.adapter = adapter;
            }

            protected AppListFilter(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults filterResults = new();

                try
                {
                    if (isDisposed || adapter == null)
                        return filterResults;

                    // The copy is taken only on the first pass, from the list the adapter was
                    // built with. Taking it again later would be wrong, because FilteredApps by
                    // then holds only a previous result.
                    if (adapter.OriginalApps == null)
                    {
                        lock (lockObj)
                        {
                            adapter.OriginalApps = [.. adapter.FilteredApps.Select(t => t)];
                        }
                    }

                    List<App> workingList = [];

                    // A null or empty query returns the whole copy. For example, clearing the
                    // search box after typing "ma" brings back every app.
                    if (constraint == null || constraint.Length() == 0)
                    {
                        lock (lockObj)
                        {
                            filterResults.Values = Java.Lang.Object.FromArray(adapter.OriginalApps.Select(r => r.ToJavaObject()).ToArray<Java.Lang.Object>());
                            filterResults.Count = adapter.OriginalApps.Count;
                        }

                        return filterResults;
                    }

                    // Each app's SearchAppsFilterPredicate decides whether it matches the query
                    // text. An empty copy gives an empty result with Count 0.
                    if (adapter.OriginalApps.Any())
                        workingList.AddRange(adapter.OriginalApps.Where(app => app.SearchAppsFilterPredicate(constraint.ToString())));

                    // FilterResults.Values must be a Java object, so each App is wrapped here and
                    // unwrapped again in PublishResults.
                    filterResults.Values = Java.Lang.Object.FromArray(workingList.Select(r => r.ToJavaObject()).ToArray<Java.Lang.Object>());
                    filterResults.Count = workingList.Count;
                }
                catch
                {
                    // On an exception the FilterResults is still returned as far as it was filled.
                    // If Values was never set, PublishResults empties the list.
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
                        if (isDisposed || adapter == null)
                            return;

                        using Java.Lang.Object? values = results!.Values;

                        if (results.Values != null)
                        {
                            var arrayObject = values?.ToArray<Java.Lang.Object>();

                            if (arrayObject == null)
                            {
                                lock (lockObj)
                                {
                                    adapter.FilteredApps = [];
                                }
                            }
                            else
                            {
                                // Each wrapped element becomes an App again, in the order
                                // PerformFiltering produced.
                                List<App>? workingList = [.. arrayObject.Select(a => a.ToNetObject<App>())];

                                lock (lockObj)
                                {
                                    adapter.FilteredApps = [.. workingList];
                                }
                            }
                        }
                        else
                        {
                            lock (lockObj)
                            {
                                adapter.FilteredApps = [];
                            }
                        }

                        // A non-empty result redraws the rows. Zero results invalidates the list,
                        // which agrees with the Count of the now-empty FilteredApps.
                        if (results.Count > 0)
                        {
                            adapter.NotifyDataSetChanged();
                        }
                        else
                        {
                            adapter.NotifyDataSetInvalidated();
                        }
                    }
                    catch
                    {

                    }
                }
                finally
                {
                    // Both Java-side objects are released after every publish, including when the
                    // inner catch swallowed an exception.
                    constraint?.Dispose();
                    results?.Dispose();
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (isDisposed) return;

                if (disposing)
                {
                    // Dropping the reference lets later filter calls hit the early return instead
                    // of touching a disposed adapter.
                    adapter = null!;
                }

                isDisposed = true;

                base.Dispose(disposing);
            }
        }
        //---------

        private List<App> OriginalApps { get; set; }
        /// <summary>
        /// Starts as the constructor's list instance and is replaced as a whole by each published
        /// result.
        /// </summary>
        List<App> FilteredApps { get; set; }
        public override int Count => FilteredApps.Count;

        private AppListFilter listFilter;
        public override Filter Filter => listFilter;

        private static readonly string TAG = "TalmeRexWinX_" + nameof(AppsFilterableAdapter);

        public AppsFilterableAdapter (Context context, int resourceId, List<App> apps) : base(context, resourceId, apps)
        {
            listFilter = new AppListFilter(this);
            FilteredApps = apps;
        }

        protected AppsFilterableAdapter (nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View GetView(int position, View? appView, ViewGroup? parent)
        {
            // A position past the end is clamped to the last row. For example, with 5 rows,
            // position 7 reads row 4.
            if (position >= FilteredApps.Count)
                position = FilteredApps.Count - 1;

            App? app = null;
            // If the lookup throws, app stays null and is passed to the control as it is.
            try { app = FilteredApps[position]; }
            catch { }

            SearchViewAppControl searchViewApp;

            // A recycled row only gets the lighter InitializeLight; a new row needs the full
            // Initialize. The cast through MainActivityBase requires the adapter to be built with
            // that activity as its context.
            if (appView != null)
            {
                searchViewApp = (SearchViewAppControl)appView;
                searchViewApp.InitializeLight(app!, true);
            }
            else
            {
                searchViewApp = new SearchViewAppControl((Context)(MainActivityBase)Context);
                searchViewApp.Initialize(app!, true);
            }

            return searchViewApp;
        }

        public void OnItemClick(AdapterView? parent, View? view, int position, long id)
        {
            // Only rows that are AppControlBase respond; the click is handed to the row's own
            // OnClick.
            if (view is AppControlBase appControl)
                appControl.OnClick(appControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;
            if (disposing)
            {
                AndroidLog.Debug(TAG, $"Disposing");

                // Disposing the filter detaches it from this adapter, so a pending publish no
                // longer updates it.
                listFilter?.Dispose();
                listFilter = null!;

                AndroidLog.Debug(TAG, $"Disposed");
            }
            isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
