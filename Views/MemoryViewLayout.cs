/*
 * Shows one control per storage drive inside a container and opens a folder window when a drive is
 * tapped. Initialize looks up the drive container and the disk space settings button, and hides
 * that button when the device lacks the memory card settings intent. The one-time population fills
 * the container through the memory service only when write storage permission is granted;
 * otherwise the whole view is hidden. The recurring work then refreshes every child control until
 * the view is disposed. Dispose detaches the click handlers from each drive control and from the
 * settings button before releasing them.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Lang;
using static Com.TalmeRex.Launcher.WinX.Utility.BaseUtilities;
using View = Android.Views.View;
using ViewStates = Android.Views.ViewStates;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class MemoryViewLayout : DynamicViewLayoutBase
    {
        #region Constructor

        public MemoryViewLayout(Context context) : base(context) { }
        public MemoryViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MemoryViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected MemoryViewLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        #endregion

        #region Fields

        private static readonly string TAG = $"TalmeRexWinX_{typeof(MemoryViewLayout).Name}";

        #endregion

        #region OtherViews

        private CompoundButtonControl diskSpaceSettingsButton;

        #endregion

        #region Drives view

        /// <summary>
        /// Container whose children are each cast to MemoryControl during refresh, so it must hold
        /// only MemoryControl views; it is disposed and set to null when the drive handlers are
        /// removed.
        /// </summary>
        private LinearLayout memoryControlLayout;

        #endregion

        #region Initialization

        protected override void Initialize()
        {
            Log.Info(TAG, $"Inside {nameof(Initialize)}");
            base.Initialize();

            //Get the memory controls layout
            memoryControlLayout = FindViewById<LinearLayout>(Resource.Id.memoryControlLayout);

            diskSpaceSettingsButton = FindViewById<CompoundButtonControl>(Resource.Id.diskSpaceSettingsButton);

            //Show disk space settings button only on devices where intent support is present
            if (MainActivityBase.PermissionsManager.DoesMemoryCardSettingsIntentExistOnDevice())
            {
                // The handler is attached only in this branch, and Dispose later removes it with
                // RemoveButtonHandlers.
                ConfigureAsyncButtonHandlers(diskSpaceSettingsButton, OnDiskSpaceSettingsButtonClicked);
            }
            else
            {
                // Gone also frees the button's layout space instead of just leaving it invisible.
                diskSpaceSettingsButton.Visibility = ViewStates.Gone;
            }
        }

        #endregion

        #region WinX Settings

        protected override void WinXSettingsChanged(object sender = null, System.EventArgs e = null)
        {
            // Sets end alignment for this section before passing the change on to the base
            // handler.
            AdjustLayoutAlignmentRules(DynamicViewAlignment.End);
            base.WinXSettingsChanged(sender, e);
        }

        #endregion

        #region Click Handlers

        /// <summary>
        /// Shared handler for every drive control the memory service creates; the sender is the
        /// tapped control, whose title serves as the breadcrumb path and whose media type selects
        /// the storage to browse.
        /// </summary>
        private async void OnMemoryControlClick(object sender, System.EventArgs e)
        {
            MemoryControl drivesControlButton = (MemoryControl)sender;
            await ShowPressEffectAsync(drivesControlButton);
            string breadCrumbPath = drivesControlButton.MemoryControlData.MemoryControlTitle;

            await OnAParticularDriveClick(MainActivityBase, breadCrumbPath, drivesControlButton.MemoryControlData.StorageMediaType);
        }

        /// <summary>
        /// Builds the window id from the breadcrumb path and the media type name, then asks the
        /// windows manager for a FolderView window. Its first navigation step uses the path for
        /// both string arguments, and the window goes to the Right affiliation, or to Left on
        /// right-to-left devices.
        /// </summary>
        private async Task OnAParticularDriveClick(MainActivityBase mainActivity, string breadCrumbPath, StorageMediaType mediaType)
        {
            //ViewId
            string windowId = GetWindowViewId(breadCrumbPath, mediaType.ToString());

            //Update visibility if required
            UpdateDynamicViewsVisibility(mainActivity, null, out var temp);

            NavigationStep navigationStep = new NavigationStep(mediaType, windowId, breadCrumbPath, breadCrumbPath);

            //Affiliation on which the windows should be shown
            DesktopAffiliation affiliation = MainActivityBase.DeviceConstants.IsRtl ? DesktopAffiliation.Left : DesktopAffiliation.Right;
            //Resume the task by initiating window creation
            await mainActivity.WindowsManagerBase.CreateNewWindowAsync("FolderView", windowId, affiliation, navigationStep);
        }

        private async void OnDiskSpaceSettingsButtonClicked(object sender, System.EventArgs e)
        {
            View button = (View)sender;
            await ShowPressEffectAsync(button);

            // Passes request code 0 together with the menu_not_supported string resource and this
            // method's name to TryStartActivityForResult.
            MainActivityBase.TryStartActivityForResult(new Intent(Android.Provider.Settings.ActionMemoryCardSettings), 0,
                                                Resource.String.menu_not_supported, nameof(OnDiskSpaceSettingsButtonClicked), true);
        }

        #endregion

        #region Recurring Population

        ///<inheritdoc/>
        protected override int RecurringIntervalInMilliSeconds => 3000;

        ///<inheritdoc/>
        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, $"Inside {nameof(OneTimePopulationWorkAsync)}");

            //If we have the permission only then continue
            if (MainActivityBase.PermissionsManager.CheckWriteStoragePermission(PermissionsManager.StoragePermissionRequestIdFromMemoryView))
            {
                //Yield before initializing the controls
                await Task.Delay(0);
                // OnMemoryControlClick is handed to every created control;
                // RemoveDrivesClickHandlers later detaches this same handler from each child.
                MainActivityBase.MemoryService.InitializeMemoryControls(MainActivityBase,
                                                                 memoryControlLayout, true,
                                                                 false, OnMemoryControlClick);
            }
            else//No permission, hide the memory section
            {
                Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Asks each child in turn to refresh its memory details; when the container has no
        /// children, as when permission was denied, nothing happens.
        /// </summary>
        private void PopulationFields()
        {
            int count = memoryControlLayout.ChildCount;
            for (int i = 0; i < count; i++)
            {
                MemoryControl drivesControl = (MemoryControl)memoryControlLayout.GetChildAt(i);
                drivesControl.RefreshMemoryDetailsAsync();
            }
        }

        ///<inheritdoc/>
        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            // Stops before touching the container once disposed, since Dispose sets
            // memoryControlLayout to null; true is returned only after a refresh pass.
            if (IsDisposed)
            {
                return false;
            }

            //Yield so that the OneTime Population happens first
            await Task.Delay(0);

            PopulationFields();

            return true;
        }

        #endregion

        #region Clean up
        /// <summary>
        /// Detaches OnMemoryControlClick from every drive control, then disposes the container and
        /// clears the field.
        /// </summary>
        private void RemoveDrivesClickHandlers()
        {
            int count = memoryControlLayout.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View drivesControl = memoryControlLayout.GetChildAt(i);
                RemoveButtonHandlers(drivesControl, OnMemoryControlClick);
            }
            memoryControlLayout?.Dispose();
            memoryControlLayout = null;
        }

        protected override void Dispose(bool disposing)
        {
            // A repeat call returns early, so handlers are not removed a second time.
            if (IsDisposed)
            {
                return;
            }

            // Views are released only when disposing is true; base.Dispose runs in both cases.
            if (disposing)
            {

                Log.Debug(TAG, $"Disposing");

                //Remove our button handlers to free ref to our button objects
                RemoveDrivesClickHandlers();

                //Other views
                RemoveButtonHandlers(diskSpaceSettingsButton, OnDiskSpaceSettingsButtonClicked);

                //Dispose explicitly so that static objects are released
                diskSpaceSettingsButton?.Dispose();

                Log.Debug(TAG, $"Disposed");
            }


            base.Dispose(disposing);
        }
        #endregion
    }
}
