/*
 * A single page of the desktop that accepts drag-and-drop. A drop is dispatched on the type of the
 * dragged view. A pinned app is unpinned, a tile that is not a recently used app is unpinned with
 * a different flag, and any other app control is first tied to this page by its PageIndex and then
 * becomes a shortcut, a folder entry or a desktop item. Any failure during handling is logged, and
 * nothing is thrown back to the drag system.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class DesktopPageLayout : RelativeLayout
    {
        private static readonly string TAG = $"TalmeRexWinX_{typeof(DesktopPageLayout).Name}";

        #region Properties
        /// <summary>
        /// Zero based index of the Page belonging to a Desktop
        /// </summary>
        public int PageIndex { get; set; }
        #endregion //Properties

        #region Construction, Initialization and Disposal Code Related methods
        public DesktopPageLayout(Context context) : base(context) { }
        public DesktopPageLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DesktopPageLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected DesktopPageLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// This override is empty, so the page does no setup of its own after inflation.
        /// </summary>
        protected override void OnFinishInflate()
        {
        }
        #endregion // Construction, Initialization and Disposal Code Related methods


        #region Drag and Drop Handlers
        /// <summary>
        /// Returning true for every action, including the drag start, keeps Android delivering the
        /// later drag events, the drop among them, to this view. Only Drop does any work.
        /// </summary>
        public override bool OnDragEvent(DragEvent e)
        {
            switch (e.Action)
            {
                case DragAction.Drop:
                    HandleAppDrop(e);
                    break;
                default:
                    break;
            }

            return true;
        }

        private void HandleAppDrop(DragEvent e)
        {
            try
            {
                // The dragged view arrives in LocalState and is cast back to a View through
                // JavaCast. Any failure is caught below.
                View view = e.LocalState.JavaCast<View>();
                // Because the branches are an else-if chain, a pinned control never reaches the
                // general AppControlBase branch. A recently used tile fails the second test and
                // goes on to the checks after it.
                if (view is PinnedAppControl)
                {
                    var mainActivityInstance = MainActivityBase.MainActivityInstance;
                    // Pinned apps pass true as the second UnpinApps argument, while the tile
                    // branch below passes false.
                    mainActivityInstance.AppService.UnpinApps(new List<IAppUniqueInfo> { view as IAppUniqueInfo }, true);
                }
                else if(view is TiledAppControl tiledAppControl && !tiledAppControl.IsRecentlyUsedApp)
                {
                    //Recently used apps will automatically go away in the next population cycle
                    var mainActivityInstance = MainActivityBase.MainActivityInstance;
                    mainActivityInstance.AppService.UnpinApps(new List<IAppUniqueInfo> { view as IAppUniqueInfo }, false);
                }
                else if(view is AppControlBase appControl)
                {
                    MainActivityBase mainActivityInstance = MainActivityBase.MainActivityInstance;
                    DesktopView mainDesktopView = mainActivityInstance.FindViewById<DesktopView>(Resource.Id.desktopView);
                    // The desktop view is told which page received the drop before any shortcut or
                    // app is added.
                    mainDesktopView.UpdateActiveDesktopForDragAndDrop(this.PageIndex);

                    if (view is FileExplorerAppControl fileExplorerAppControl)
                    {
                        // A file of the image gallery (Images media type) is rejected with a
                        // toast instead of getting a shortcut.
                        if(fileExplorerAppControl.StorageMediaType == StorageMediaType.Images &&
                            fileExplorerAppControl.AppType == AppType.SystemFile)
                        {
                            BaseUtilities.ShowToast(mainActivityInstance, Resource.String.media_viewer_fileTypeNotSupported, ToastLength.Long);
                        }
                        else
                        {
                            //Allow creation of file explorer shortcuts
                            mainActivityInstance.AppService.CreateDesktopShortcut(fileExplorerAppControl);
                        }
                    }
                    else
                    {
                        // The app is first offered to MoveAppsToNewFolder. Only when that returns
                        // false is it added straight to the desktop view.
                        bool tryMovingAppsToExisting = mainActivityInstance.AppService.MoveAppsToNewFolder(
                            new List<IAppUniqueInfo> { view as IAppUniqueInfo });

                        if(!tryMovingAppsToExisting)
                        {
                            mainActivityInstance.AppService.AddAppsToDesktopView(new List<IAppUniqueInfo> { view as IAppUniqueInfo });
                        }
                    }
                }
            }
            catch (System.Exception mpe)
            {
                // Errors are logged and swallowed, so a failed drop leaves the page unchanged and
                // OnDragEvent still returns true.
                Log.Error(TAG, $"HandleAppDrop. Exception: {mpe}");
            }
        }
        #endregion //Drag and Drop Handlers
    }
}
