/*
 * Shows the apps of one folder in a RecyclerView, one FolderedAppControl per item wrapped in an
 * AppViewHolder. OnCreateViewHolder builds each control and records its holder so Dispose can
 * release all of them later. OnBindViewHolder hands the app at that position to its holder. The
 * holder fills the control at once, then finishes it when file metadata arrives asynchronously. It
 * drops that result if the holder has since been rebound to a different app.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    public class FolderRecyclerViewAdapter : RecyclerView.Adapter
    {
        #region Private Fields
        private static readonly string TAG = "TalmeRexWinX_" + typeof(FolderRecyclerViewAdapter).Name;
        private FolderView folderView;
        private List<AppViewHolder> appViewHolders = new List<AppViewHolder>();
        private readonly bool showCheckBoxes;

        #endregion

        #region Constructors

        /// <summary>
        /// Keeps the caller's list instance, not a copy, so later changes to that list and the
        /// Clear in Dispose affect both sides.
        /// </summary>
        public FolderRecyclerViewAdapter(List<DesktopApp> apps, FolderView folderView, bool showCheckBoxes)
        {
            this.Apps = apps;
            this.folderView = folderView;
            this.showCheckBoxes = showCheckBoxes;
        }

        protected FolderRecyclerViewAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }


        #endregion

        #region Properties
        /// <summary>
        /// Read on every access from the shared MainActivity instance, so the adapter holds no
        /// activity reference of its own.
        /// </summary>
        private MainActivity MainActivity
        {
            get { return MainActivity.MainActivityInstance; }
        }
        public List<DesktopApp> Apps { get; private set; }

        public override int ItemCount
        {
            get { return Apps.Count; }
        }

        #endregion

        #region Methods
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            DesktopApp app = this.Apps[position];
            ((AppViewHolder)holder).Inititalize(this.MainActivity, app, this.folderView, showCheckBoxes);
        }

        /// <summary>
        /// viewType is ignored. The kind of the first app sets the control type for every holder,
        /// so a mixed list gets one control type throughout. RecyclerView creates no holders while
        /// ItemCount is zero, so Apps[0] is only read when the list has items.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            FolderedAppControl appControl = Apps[0] is FileExplorerApp ? new FileExplorerAppControl(this.MainActivity) : new FolderedAppControl(this.MainActivity);
            AppViewHolder viewHolder = new AppViewHolder(appControl);
            // Holders are recorded here because Dispose has to reach them, including ones the
            // RecyclerView is no longer showing.
            this.appViewHolders.Add(viewHolder);
            return viewHolder;
        }
        #endregion

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Android.Util.Log.Debug(TAG, "Disposing");

                // Each holder's Dispose detaches the click listener and disposes its control.
                this.appViewHolders.ForEach(t =>
                {
                    t?.Dispose();
                });

                this.appViewHolders.Clear();
                this.appViewHolders = null;

                this.folderView = null;

                // This empties the list the caller passed in, because Apps is that same instance.
                this.Apps?.Clear();
                this.Apps = null;

                Android.Util.Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Inner Class

        /// <summary>
        /// AppViewHolder as a custom implementation of RecyclerView.ViewHolder
        /// </summary>
        class AppViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
        {
            /// <summary>
            /// The item view cast to its concrete type. The cast in the constructor throws if
            /// RecyclerView hands in another kind of view.
            /// </summary>
            private FolderedAppControl appControl;

            public AppViewHolder(View itemView) : base(itemView)
            {
                this.appControl = (FolderedAppControl)itemView;
                appControl.SetOnClickListener(this);
            }

            /// <summary>
            /// The control handles its own click, so the holder only forwards it.
            /// </summary>
            public void OnClick(View view)
            {
                if (view is DesktopAppControlBase appControl)
                {
                    appControl.OnClick(appControl);
                }
            }

            /// <summary>
            /// Binds in two steps. Initialize(app, false) fills the control synchronously, and
            /// InitializeControlAsync later re-initializes it with true and applies metadata. The
            /// async call is not awaited, so this method returns first and sets checkbox state
            /// before the metadata is in.
            /// </summary>
            public void Inititalize(MainActivity mainActivity, DesktopApp app, FolderView folderView, bool showCheckBoxes)
            {
                if (this.appControl == null)
                {
                    return;
                }

                this.appControl.Initialize(app, false);
                appControl.FolderView = folderView;

                InitializeControlAsync(mainActivity, folderView, this.appControl.PackageName, app, appControl);

                this.appControl.SetCheckBoxVisibility(showCheckBoxes);
                if (showCheckBoxes)
                {
                    // Selection state is kept by the FolderView, not the control, so a recycled
                    // control is re-checked against the app it now shows.
                    this.appControl.Checked = folderView.IsAppControlSelected(this.appControl);
                }
            }

            /// <summary>
            /// inputPath is the PackageName captured before the await. If the holder was rebound
            /// while the metadata was loading, PackageName no longer matches and the stale result
            /// is discarded. For example, a holder bound to A and then to B sees "A" != "B" when
            /// A's lookup returns.
            /// </summary>
            private async System.Threading.Tasks.Task InitializeControlAsync(MainActivity mainActivity, FolderView folderView, string inputPath, DesktopApp app, FolderedAppControl appControl)
            {
                FileMetadata metadata = await mainActivity.FileExplorerService.GetMetadataAsync(appControl.PackageName, app, appControl);

                if (inputPath != appControl.PackageName)
                {
                    return;
                }

                appControl.Initialize(app, true);

                if (metadata != null && folderView != null)
                {
                    metadata.HideDetails = folderView.NavigationStep.MediaType == StorageMediaType.FolderAppControl
                    || folderView.NavigationStep.MediaType == StorageMediaType.FolderAppControl;
                    appControl.SetMetaData(metadata);
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Exceptions here are swallowed so that disposing the control still runs.
                    try
                    {
                        this.appControl?.SetOnClickListener(null);
                    }
                    catch { }
                    this.appControl?.Dispose();
                    this.appControl = null;
                }

                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
