/*
 * Shows a folder's media files one per page in a ViewPager2 and drives a ribbon of actions for
 * whichever page is current. InitializeWindowAsync reads the input (a file URI plus the folder's
 * file list), finds the starting index, builds the ribbon, then attaches the pager adapter and the
 * page-change callback. When a page becomes current, OnPageSelected updates CurrentFileIndex, the
 * window logo and currentMediaPage, then recomputes the ribbon. Ribbon clicks type-test
 * currentMediaPage to pick the action. Full-screen mode records what it changed so leaving it
 * restores only that, and OnViewClosed unhooks events and disposes the views.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Implements IWindow, so the shell drives the lifecycle through the explicit interface
    /// methods; InitializeWindowAsync must run before any other member because it sets
    /// MainActivity, Shell, the input and the ribbon dictionaries that the rest reads.
    /// </summary>
    public class MediaViewer : LinearLayout, IWindow
    {
        #region Ribbon button iD

        /// <summary>
        /// The -1 sentinel in the ordered id array inserts a thin divider view instead of a button;
        /// it has no entry in either button dictionary.
        /// </summary>
        private const int RibbonDivider = -1;
        /// <summary>
        /// These ids key both ribbon dictionaries and are stored in each button's TagId, which
        /// OnRibbonButtonClick reads back to choose the action.
        /// </summary>
        private const int RibbonButtonId_Previous = 1;
        private const int RibbonButtonId_Next = 2;
        private const int RibbonButtonId_Save = 3;
        private const int RibbonButtonId_SearchText = 4;
        private const int RibbonButtonId_Rotate = 5;
        private const int RibbonButtonId_ResetZoom = 6;
        private const int RibbonButtonId_Share = 7;
        private const int RibbonButtonId_Delete = 8;
        private const int RibbonButtonId_ContinuousPlay = 9;
        private const int RibbonButtonId_FullScreen = 10;

        #endregion Ribbon button iD

        /// <summary>
        /// Holds the file URI, the folder's file list and the storage media type; FolderFiles is
        /// changed in place when a file is deleted.
        /// </summary>
        private MediaViewerInput mediaViewerInput;
        /// <summary>
        /// Index into FolderFiles of the shown page; first set from GetIndexOfInputFile (which can
        /// yield -1), then replaced by OnPageSelected.
        /// </summary>
        private int CurrentFileIndex;
        private RoundedIcon exitFullscreenButton;
        private ViewPager2 mediaViewPager;
        private MediaViewPagerAdapter pagerAdapter;
        private Dictionary<int, ButtonData> ribbonButtonsDataDictionary;
        private LinearLayout ribbonContainer;
        private Dictionary<int, RibbonButtonControl> ribbonButtonViewDictionary;
        private List<LinearLayout> dividersView;
        /// <summary>
        /// Set only in OnMediaPageSelected and cleared on close; the ribbon helpers test its
        /// concrete page type to decide which actions apply.
        /// </summary>
        private MediaViewPageBase currentMediaPage;
        /// <summary>
        /// Set by OnPageSelected from comparing the new index with the old one, and read by
        /// ChangeCurrentPageDelayedAsync to keep moving the same way.
        /// </summary>
        private MySwipeDirection currentSwipeDirection;
        private MediaViewPagerOnPageChangeCallback pageChangeCallback;
        /// <summary>
        /// Guards both full-screen transitions so each one takes effect only once.
        /// </summary>
        private bool isFullScreenMode;
        /// <summary>
        /// Holds what Shell.MaximizeView returned, so leaving full screen compresses the view only
        /// if entering it expanded the view.
        /// </summary>
        private bool expandedDuringFullScreen;
        /// <summary>
        /// True when entering full screen had to switch the hide-taskbar setting on, because it was
        /// off before.
        /// </summary>
        private bool taskbarHiddenDuringFullScreen;
        public MainActivityBase MainActivity { get; private set; }
        public IWindowView Shell { get; private set; }
        public string WindowViewId
        {
            get
            {
                // Empty before input is set and again after close, when mediaViewerInput is
                // nulled.
                return (mediaViewerInput == null ? string.Empty : mediaViewerInput.FileUri);
            }
        }

        public MediaViewer(Context context) : base(context)
        {
            DrawViews(context);
        }

        public MediaViewer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public MediaViewer(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// The JNI constructor skips DrawViews because the runtime uses it to wrap an existing Java
        /// object, whose views are already in place.
        /// </summary>
        protected MediaViewer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Inflates the layout with this view as root and fills the parent; all wiring waits for
        /// InitializeWindowAsync, because MainActivity and the input are not known here.
        /// </summary>
        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.MediaViewerView, this);
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Focusable = false;
        }

        /// <summary>
        /// The order matters: MainActivity must be set before events are registered and the ribbon
        /// is built, since both read it, and the ribbon must exist before the adapter and callback,
        /// because page selection updates ribbon buttons.
        /// </summary>
        async Task IWindow.InitializeWindowAsync(IWindowView shell, string windowId, object input)
        {
            // Task.Delay(0) returns an already completed task, so the rest of the method runs
            // synchronously on the calling thread.
            await Task.Delay(0);
            Shell = shell;
            // Context must be a MainActivity, or this cast throws an InvalidCastException.
            MainActivity = (MainActivity)Context;
            mediaViewerInput = (MediaViewerInput)input;
            // Yields -1 when the input file's URI matches no entry in FolderFiles.
            CurrentFileIndex = GetIndexOfInputFile(mediaViewerInput, out string label);
            RegisterOrUnRegisterEvents(true);
            InitializeRibbonButtons();
            exitFullscreenButton = FindViewById<RoundedIcon>(Resource.Id.exitFullscreenButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(exitFullscreenButton, ExitFullscreenButton_Click);
            mediaViewPager = FindViewById<ViewPager2>(Resource.Id.mediaViewPager);
            pagerAdapter = new MediaViewPagerAdapter(this, mediaViewerInput, MainActivity.SupportFragmentManager, MainActivity.Lifecycle);
            mediaViewPager.Adapter = pagerAdapter;
            pageChangeCallback = new MediaViewPagerOnPageChangeCallback(this);
            mediaViewPager.RegisterOnPageChangeCallback(pageChangeCallback);
            // Jumps straight to the starting file without a scroll animation.
            mediaViewPager.SetCurrentItem(CurrentFileIndex, false);
            // Called with null arguments to apply the current theme colours once, before any
            // settings event fires.
            OnThemeColorChanged(null, null);
        }

        private void ExitFullscreenButton_Click(object sender, EventArgs e)
        {
            ChangeToNonFullScreenMode();
        }

        /// <summary>
        /// While in full screen, the back press is consumed to leave full screen and true is
        /// returned; otherwise false lets the caller handle it.
        /// </summary>
        async Task<bool> IWindow.TryToActOnBackbuttonPressAsync()
        {
            await Task.Delay(0);
            if (isFullScreenMode)
            {
                ChangeToNonFullScreenMode();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns swiping on or off and refreshes the Reset zoom button's enabled state, since both
        /// are updated together here.
        /// </summary>
        public void EnableViewPagerSwiping(bool enable)
        {
            mediaViewPager.UserInputEnabled = enable;
            UpdateZoomButtonEnabledStatus();
        }

        /// <summary>
        /// New input is ignored; the window keeps the file list it was opened with.
        /// </summary>
        async Task IWindow.UpdateWindowInputAsync(object input)
        {
            await Task.Delay(0);
        }

        /// <summary>
        /// Linear search comparing each entry's PackageName with FileUri by ordinal string
        /// equality; the first match wins. For example, with files [a, b, c] where b's PackageName
        /// equals FileUri, it returns 1 and b's label. A null or empty list, or no match, returns
        /// -1 with an empty label.
        /// </summary>
        private int GetIndexOfInputFile(MediaViewerInput mediaViewerInput, out string label)
        {
            label = string.Empty;
            int filesCount = mediaViewerInput.FolderFiles == null ? 0 : mediaViewerInput.FolderFiles.Count;
            for (int index = 0; index < filesCount; index++)
            {
                var item = mediaViewerInput.FolderFiles[index];
                if (item.PackageName == mediaViewerInput.FileUri)
                {
                    label = item.Label;
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// In left-to-right layouts a right swipe moves to the previous file; in right-to-left
        /// layouts it moves to the next. Both swipes scroll smoothly.
        /// </summary>
        public void OnSwipeRight(object sender, EventArgs e)
        {
            var moveToPrevious = !MainActivity.DeviceConstants.IsRtl;
            DisplayNextMedia(moveToPrevious, true);
        }

        /// <summary>
        /// Mirror of OnSwipeRight: in left-to-right layouts a left swipe moves to the next file.
        /// </summary>
        public void OnSwipeLeft(object sender, EventArgs e)
        {
            var moveToPrevious = MainActivity.DeviceConstants.IsRtl;
            DisplayNextMedia(moveToPrevious, true);
        }

        /// <summary>
        /// After the configured delay, moves one more page in the direction of the last index
        /// change. Moving from index 2 to 3 set Right, so this call then shows index 4, if it
        /// exists. A direction of None does nothing.
        /// </summary>
        internal async Task ChangeCurrentPageDelayedAsync()
        {
            if (currentSwipeDirection == MySwipeDirection.Right) // Right swipe.
            {
                await Task.Delay(BaseConstants.MediaViewerDelayInMsInChangingUnsupportedPage);
                DisplayNextMedia(false);
            }
            else if (currentSwipeDirection == MySwipeDirection.Left) // Left swipe.
            {
                await Task.Delay(BaseConstants.MediaViewerDelayInMsInChangingUnsupportedPage);
                DisplayNextMedia(true);
            }
        }

        /// <summary>
        /// The view must already carry LinearLayout.LayoutParams, because they are cast and
        /// modified in place, then reassigned so the change takes effect.
        /// </summary>
        public void SetLayoutParamsForDynamicView(View view)
        {
            var layoutParams = (LinearLayout.LayoutParams)view.LayoutParameters;
            layoutParams.Gravity = GravityFlags.Center;
            layoutParams.Width = LayoutParams.MatchParent;
            layoutParams.Height = LayoutParams.MatchParent;
            view.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Resolves the logo resource to a string and passes it with the file label to the shell;
        /// any exception, including one from a null Shell after close, is swallowed so that a page
        /// change is never interrupted.
        /// </summary>
        public void SetWindowLogo(string imageLabel, int windowLogoIconResource)
        {
            try
            {
                Shell.SetWindowLogo(MainActivity.GetString(windowLogoIconResource), imageLabel);
            }
            catch { }
        }

        #region RibbonButtons

        /// <summary>
        /// Copies the stream in 16 KiB chunks into memory until ReadAsync returns 0, then returns
        /// the whole content; the input stream is left open.
        /// </summary>
        private async Task<byte[]> ConvertByteArrayAsync(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The array order is the on-screen order, with one divider after Previous and Next. Every
        /// button starts Gone, and the last call sets the real visibility of the container and of
        /// each button.
        /// </summary>
        private void InitializeRibbonButtons()
        {
            // In right-to-left layouts the Previous and Next icons are swapped, so each arrow
            // points the way the movement appears on screen.
            int[] ribbonIdButtons = new int[] { RibbonButtonId_Previous, RibbonButtonId_Next, RibbonDivider, RibbonButtonId_Save, RibbonButtonId_SearchText, RibbonButtonId_Rotate, RibbonButtonId_ResetZoom, RibbonButtonId_ContinuousPlay, RibbonButtonId_Share, RibbonButtonId_Delete, RibbonButtonId_FullScreen };

            ribbonButtonsDataDictionary = new Dictionary<int, ButtonData>
            {
                {RibbonButtonId_Previous, new ButtonData { Id = RibbonButtonId_Previous, NameResource = Resource.String.previous_label, IconResource = MainActivity.DeviceConstants.IsRtl ? Resource.String.next_icon : Resource.String.previous_icon } },
                {RibbonButtonId_Next, new ButtonData { Id = RibbonButtonId_Next, NameResource = Resource.String.next_label, IconResource = MainActivity.DeviceConstants.IsRtl ? Resource.String.previous_icon : Resource.String.next_icon } },
                {RibbonButtonId_Save, new ButtonData { Id = RibbonButtonId_Save, NameResource = Resource.String.save_label, IconResource = Resource.String.save_icon } },
                {RibbonButtonId_SearchText, new ButtonData { Id = RibbonButtonId_SearchText, NameResource = Resource.String.searchTextLabel, IconResource = Resource.String.search_icon } },
                {RibbonButtonId_Rotate, new ButtonData { Id = RibbonButtonId_Rotate, NameResource = Resource.String.rotate_label, IconResource = Resource.String.rotate_icon } },
                {RibbonButtonId_ResetZoom, new ButtonData { Id = RibbonButtonId_ResetZoom, NameResource = Resource.String.resetZoomLabel, IconResource = Resource.String.image_icon } },
                {RibbonButtonId_ContinuousPlay, new ButtonData { Id = RibbonButtonId_ContinuousPlay, NameResource = Resource.String.continuous_play, IconResource = Resource.String.repeat_icon } },
                {RibbonButtonId_Share, new ButtonData { Id = RibbonButtonId_Share, NameResource = Resource.String.share_label, IconResource = Resource.String.share_icon } },
                {RibbonButtonId_Delete, new ButtonData { Id = RibbonButtonId_Delete, NameResource = Resource.String.delete_label, IconResource = Resource.String.trash_icon } },
                { RibbonButtonId_FullScreen, new ButtonData { Id = RibbonButtonId_FullScreen, NameResource = Resource.String.fullscreen_label, IconResource = Resource.String.fullscreen_in_icon } },
            };

            ribbonContainer = FindViewById<LinearLayout>(Resource.Id.mediaViewerRibbonContainer);
            ribbonButtonViewDictionary = new Dictionary<int, RibbonButtonControl>();
            dividersView = new List<LinearLayout>();
            // This first divider colour is replaced by OnThemeColorChanged at the end of
            // initialization.
            var ribbonDividerColor = ThemeUtilities.ThemeColorWithTransparency;
            foreach (var id in ribbonIdButtons)
            {
                if (id == RibbonDivider)
                {
                    var divider = new LinearLayout(MainActivity);
                    // A divider is 1 pixel wide and full height, with ControlMargin above and
                    // below.
                    var layoutParams = new LinearLayout.LayoutParams(1, LayoutParams.MatchParent);
                    var margin = MainActivity.DeviceConstants.ControlMargin;
                    layoutParams.SetMargins(0, margin, 0, margin);
                    divider.SetBackgroundColor(ribbonDividerColor);
                    ribbonContainer.AddView(divider, layoutParams);
                    dividersView.Add(divider);
                }
                else
                {
                    var data = ribbonButtonsDataDictionary[id];
                    var ribbon = new RibbonButtonControl(MainActivity)
                    {
                        Orientation = Orientation.Vertical,
                        ButtonIcon = MainActivity.GetString(data.IconResource),
                        Tooltip = MainActivity.GetString(data.NameResource),
                        Visibility = ViewStates.Gone,
                        TagId = data.Id
                    };
                    // The same OnRibbonButtonClick delegate must be passed to RemoveButtonHandlers
                    // on close to unhook it.
                    BaseUtilities.ConfigureAsyncButtonHandlers(ribbon, OnRibbonButtonClick);
                    ribbonContainer.AddView(ribbon);
                    // Dictionary.Add throws on a duplicate key; each id appears only once in the
                    // array.
                    ribbonButtonViewDictionary.Add(id, ribbon);
                }
            }
            // Called with null arguments to apply the hide-ribbon setting and the per-button
            // visibility once.
            LauncherSettings_HideFileExplorerRibbonSettingChanged(null, null);
        }

        /// <summary>
        /// Async void click handler. Any exception from an action is reported with the button id
        /// and shown as a generic error toast, so it never leaves this method. After each action
        /// the ribbon is recomputed, because the action may change the page, a setting or the file
        /// list.
        /// </summary>
        private async void OnRibbonButtonClick(object sender, EventArgs e)
        {
            var button = (RibbonButtonControl)sender;
            // The press effect is awaited before the action runs.
            await BaseUtilities.ShowPressEffectAsync(button);
            var buttonId = button.TagId;
            try
            {
                switch (buttonId)
                {
                    case RibbonButtonId_Save:
                        {
                            SaveNotepadData();
                            break;
                        }
                    case RibbonButtonId_SearchText:
                        {
                            SearchNotepadData();
                            break;
                        }
                    case RibbonButtonId_Previous:
                        {
                            DisplayNextMedia(true);
                            break;
                        }
                    case RibbonButtonId_Next:
                        {
                            DisplayNextMedia(false);
                            break;
                        }
                    case RibbonButtonId_Rotate:
                        {
                            RotateMedia();
                            break;
                        }
                    case RibbonButtonId_ResetZoom:
                        {
                            ResetZoomOfImage();
                            break;
                        }
                    case RibbonButtonId_ContinuousPlay:
                        {
                            ToggleContinuousPlay();
                            break;
                        }
                    case RibbonButtonId_Share:
                        {
                            // Shares only the current entry, wrapped in a one-item list, using the
                            // input's storage media type; with no files left, nothing happens.
                            if (mediaViewerInput.FolderFiles.Count > 0)
                            {
                                var desktopApp = mediaViewerInput.FolderFiles[CurrentFileIndex];
                                await MainActivity.FileExplorerService.ShareAsync(new List<Data.App.App>(1) { desktopApp }, mediaViewerInput.StorageMediaType);
                            }
                            break;
                        }
                    case RibbonButtonId_Delete:
                        {
                            // Only opens a confirmation dialog; the deletion itself runs from
                            // DeleteMediaFileHandler once the user confirms.
                            DeleteFileAtCurrentIndex();
                            break;
                        }
                    case RibbonButtonId_FullScreen:
                        {
                            ChangeToFullScreenMode();
                            break;
                        }
                }
                UpdateRibbonButtonsVisibility();
                MainActivity.WindowsManagerBase.BringWindowToFront(Shell);
            }
            catch (Exception ex)
            {
                BaseUtilities.SendEmailForBenignException(MainActivity, ex, $"FolderView.OnRibbonButtonClick, buttonId={buttonId}");
                BaseUtilities.ShowToast(MainActivity, Resource.String.generic_error, ToastLength.Long);
            }
        }

        /// <summary>
        /// Records what must be undone later, forces the taskbar hidden, maximizes through the
        /// shell, then hides the ribbon, the left buttons and the header bar, leaving only the exit
        /// button as a way back besides Back.
        /// </summary>
        private void ChangeToFullScreenMode()
        {
            if (!isFullScreenMode)
            {
                taskbarHiddenDuringFullScreen = !MainActivity.LauncherSettings.HideTaskBar;
                MainActivity.LauncherSettings.UpdateHideTaskBarSetting(true);
                expandedDuringFullScreen = Shell.MaximizeView();
                FindViewById<HorizontalScrollView>(Resource.Id.ribbon_scrollview).Visibility = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.mediaViewLeftButtonsContainer).Visibility = ViewStates.Gone;
                Shell.HideHeaderBar();
                isFullScreenMode = true;
                exitFullscreenButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Reverts only what ChangeToFullScreenMode changed. If the user had already hidden the
        /// taskbar, taskbarHiddenDuringFullScreen is false, so the taskbar stays hidden after
        /// leaving full screen.
        /// </summary>
        private void ChangeToNonFullScreenMode()
        {
            if (isFullScreenMode)
            {
                if (taskbarHiddenDuringFullScreen) { MainActivity.LauncherSettings.UpdateHideTaskBarSetting(false); }
                if (expandedDuringFullScreen) { Shell.CompressView(); }
                FindViewById<HorizontalScrollView>(Resource.Id.ribbon_scrollview).Visibility = ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.mediaViewLeftButtonsContainer).Visibility = ViewStates.Visible;
                Shell.ShowHeaderBar();
                isFullScreenMode = false;
                exitFullscreenButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Inverts the stored setting, then syncs the button's latched look with the new value.
        /// </summary>
        private void ToggleContinuousPlay()
        {
            var continuouslyPlay = MainActivity.LauncherSettings.ContinuouslyPlayMedia;
            MainActivity.LauncherSettings.UpdateContinuouslyPlayMediaSetting(!continuouslyPlay);
            UpdateContinuousPlayButtonLatchStatus();
        }

        private void DeleteFileAtCurrentIndex()
        {
            BaseUtilities.ShowDialogForConfirmation(MainActivity, DeleteMediaFileHandler, null, Resource.String.delete_item, Resource.String.contextmenu_delete_desc, 0, 0, "");
        }

        private void DeleteMediaFileHandler()
        {
            // Starts the async deletion without waiting for it, because the confirmation callback
            // is a plain void method.
            DeleteMediaFileHandlerAsync();
        }

        /// <summary>
        /// Deletes the entry at CurrentFileIndex. For StorageMediaType.Files, the file is cut to
        /// the launcher clipboard and pasted into the recycle bin, and any exception shows a
        /// not-found toast. Other storage types are deleted directly, and any result other than
        /// Succeeded shows a failure toast. The list and pager are updated only on success.
        /// </summary>
        private async Task DeleteMediaFileHandlerAsync()
        {
            if (mediaViewerInput.FolderFiles.Count == 0) { return; }
            var filesToDelete = new List<DesktopApp>() { mediaViewerInput.FolderFiles[CurrentFileIndex] };
            if (mediaViewerInput.StorageMediaType == StorageMediaType.Files)
            {
                try
                {
                    MainActivity.LauncherClipboardService.SaveToClipboard(filesToDelete, ClipboardExpectedAction.Cut, mediaViewerInput.StorageMediaType);
                    await MainActivity.LauncherClipboardService.PasteToRecycleBinAsync();
                    BaseUtilities.ShowToast(MainActivity, Resource.String.delete_file_success, ToastLength.Long);
                    CleanupAfterDeletingFile();
                }
                catch
                {
                    BaseUtilities.ShowToast(MainActivity, Resource.String.open_media_base_notfound, ToastLength.Long);
                }
            }
            else
            {
                var result = MainActivity.FileExplorerService.DeleteFilesOrFolders(filesToDelete, mediaViewerInput.StorageMediaType, false);
                if (result == FileActionState.Succeeded)
                {
                    BaseUtilities.ShowToast(MainActivity, Resource.String.delete_file_success, ToastLength.Long);
                    CleanupAfterDeletingFile();
                }
                else
                {
                    BaseUtilities.ShowToast(MainActivity, Resource.String.delete_file_failure, ToastLength.Long);
                }
            }
        }

        /// <summary>
        /// Removes the entry, then keeps the same index if a file slid into it, else steps back
        /// one. With 5 files, deleting index 1 keeps position 1 (the former index 2), while
        /// deleting index 4 leaves 4 files and moves to 3. Deleting the only file gives -1, so no
        /// page is set.
        /// </summary>
        private void CleanupAfterDeletingFile()
        {
            mediaViewerInput.FolderFiles.RemoveAt(CurrentFileIndex);
            var newPosition = mediaViewerInput.FolderFiles.Count > CurrentFileIndex ? CurrentFileIndex : CurrentFileIndex - 1;
            var tempPagerAdapter = pagerAdapter;
            // A new adapter is built because the list changed under the old one; the old adapter
            // is disposed only after the swap, so the pager never holds a disposed adapter.
            pagerAdapter = new MediaViewPagerAdapter(this, mediaViewerInput, MainActivity.SupportFragmentManager, MainActivity.Lifecycle);
            mediaViewPager.Adapter = pagerAdapter;
            tempPagerAdapter?.Dispose();
            if (newPosition >= 0)
            {
                mediaViewPager.SetCurrentItem(newPosition, true);
            }
        }

        /// <summary>
        /// Advances only while continuous play is on; at the last file DisplayNextMedia does
        /// nothing, so playback does not wrap around.
        /// </summary>
        public void MoveToNextPageOnContinuousPlay()
        {
            if (MainActivity.LauncherSettings.ContinuouslyPlayMedia)
            {
                DisplayNextMedia(false);
            }
        }

        /// <summary>
        /// Moves one page back when previous is true, otherwise one forward, and returns silently
        /// at either end (for example, previous at index 0). CurrentFileIndex is not changed here;
        /// it is updated when the page selection is reported to OnPageSelected.
        /// </summary>
        private void DisplayNextMedia(bool previous, bool smoothScroll = false)
        {
            var isAvailable = previous ? CanMoveToPrevious() : CanMoveToNext();
            if (!isAvailable) { return; }
            var newIndex = previous ? CurrentFileIndex - 1 : CurrentFileIndex + 1;
            mediaViewPager.SetCurrentItem(newIndex, smoothScroll);
        }

        /// <summary>
        /// Used both as the settings event handler and once during initialization.
        /// </summary>
        private void LauncherSettings_HideFileExplorerRibbonSettingChanged(object sender, EventArgs e)
        {
            ribbonContainer.Visibility = MainActivity.LauncherSettings.HideFileExplorerRibbon ? ViewStates.Gone : ViewStates.Visible;
            UpdateRibbonButtonsVisibility();
        }

        /// <summary>
        /// Recomputes every button from the file list, CurrentFileIndex and currentMediaPage. Share
        /// and Full screen are always shown. Save and Search share one visibility, and Save is
        /// enabled only for a modified notepad page. Previous and Next are hidden for one file or
        /// fewer and disabled at the ends. It relies on every id being present, so it must run
        /// after InitializeRibbonButtons.
        /// </summary>
        public void UpdateRibbonButtonsVisibility()
        {
            var ribbon = ribbonButtonViewDictionary[RibbonButtonId_Share];
            ribbon.Visibility = ViewStates.Visible;
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_FullScreen];
            ribbon.Visibility = ViewStates.Visible;
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_Save];
            var visibility = IsSaveButtonVisible();
            ribbon.Visibility = visibility;
            if (visibility == ViewStates.Visible)
            {
                ribbon.Disabled = !IsSaveButtonEnabled();
            }
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_SearchText];
            ribbon.Visibility = visibility;
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_Rotate];
            ribbon.Visibility = IsRotateButtonVisible();
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_ResetZoom];
            ribbon.Visibility = IsResetZoomButtonVisible();
            UpdateZoomButtonEnabledStatus();
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_ContinuousPlay];
            ribbon.Visibility = IsContinuousPlayButtonVisible();
            UpdateContinuousPlayButtonLatchStatus();
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_Delete];
            ribbon.Visibility = IsDeleteButtonVisible();
            var navigationVisiblity = GetNavigationButtonsVisibility();
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_Previous];
            ribbon.Visibility = navigationVisiblity;
            ribbon.Disabled = !CanMoveToPrevious();
            ribbon = ribbonButtonViewDictionary[RibbonButtonId_Next];
            ribbon.Visibility = navigationVisiblity;
            ribbon.Disabled = !CanMoveToNext();
            if (dividersView.Count > 0)
            {
                dividersView[0].Visibility = navigationVisiblity;
            }
        }

        private ViewStates GetNavigationButtonsVisibility()
        {
            // Navigation is hidden when there are zero files or one file.
            return mediaViewerInput.FolderFiles.Count <= 1 ? ViewStates.Gone : ViewStates.Visible;
        }

        private bool CanMoveToPrevious()
        {
            // With 3 files, index 0 gives false here while CanMoveToNext is true; index 2 gives
            // the reverse.
            return CurrentFileIndex > 0;
        }

        private ViewStates IsSaveButtonVisible()
        {
            // Visibility follows the file label's type rather than the loaded page type; an empty
            // list or an index of -1 hides the button.
            if (mediaViewerInput.FolderFiles.Count == 0 || CurrentFileIndex < 0) { return ViewStates.Gone; }
            var mediaFile = mediaViewerInput.FolderFiles[CurrentFileIndex];
            return MimeHelper.IsTextFile(mediaFile.Label) ? ViewStates.Visible : ViewStates.Gone;
        }

        private bool IsSaveButtonEnabled()
        {
            // False when no page has been selected yet or the page is not a notepad page.
            return currentMediaPage is MediaViewNotepadPage view && view.IsNotePadTextDirty;
        }

        private void SaveNotepadData()
        {
            // The notepad and image actions below forward to the page only when its type matches;
            // otherwise they do nothing.
            if (currentMediaPage is MediaViewNotepadPage view)
                view.SaveNotepadData();
        }

        private void SearchNotepadData()
        {
            if (currentMediaPage is MediaViewNotepadPage view)
                view.SearchNotepadData();
        }

        private void ResetZoomOfImage()
        {
            if (currentMediaPage is MediaViewImagePage view)
                view.ResetZoom();
        }

        private void RotateMedia()
        {
            if (currentMediaPage is MediaViewImagePage view)
                view.RotateMedia();
        }

        private ViewStates IsResetZoomButtonVisible()
        {
            return currentMediaPage != null && currentMediaPage is MediaViewImagePage ? ViewStates.Visible : ViewStates.Gone;
        }

        private ViewStates IsContinuousPlayButtonVisible()
        {
            // Shown only for video and audio pages.
            return currentMediaPage != null && (currentMediaPage is MediaViewVideoPage || currentMediaPage is MediaViewAudioPage) ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateContinuousPlayButtonLatchStatus()
        {
            var button = ribbonButtonViewDictionary[RibbonButtonId_ContinuousPlay];
            button.Latched = MainActivity.LauncherSettings.ContinuouslyPlayMedia;
        }

        private void UpdateZoomButtonEnabledStatus()
        {
            var button = ribbonButtonViewDictionary[RibbonButtonId_ResetZoom];
            // Enabled only while the current page is an image page that reports it is zoomed in.
            var disabled = !(currentMediaPage is MediaViewImagePage mediaViewImagePage && mediaViewImagePage.IsZoomedIn());
            button.Disabled = disabled;
        }

        private ViewStates IsRotateButtonVisible()
        {
            // As with Save, visibility is decided from the label's type, guarded against an empty
            // list or an index of -1.
            if (mediaViewerInput.FolderFiles.Count == 0 || CurrentFileIndex < 0) { return ViewStates.Gone; }
            var mediaFile = mediaViewerInput.FolderFiles[CurrentFileIndex];
            return MimeHelper.IsImageFile(mediaFile.Label) ? ViewStates.Visible : ViewStates.Gone;
        }

        private ViewStates IsDeleteButtonVisible()
        {
            // Delete stays visible while any file remains.
            return mediaViewerInput.FolderFiles.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
        }

        private bool CanMoveToNext()
        {
            return CurrentFileIndex < mediaViewerInput.FolderFiles.Count - 1;
        }

        #endregion RibbonButtons

        /// <summary>
        /// Handles both theme and transparency changes; the ?. allows dividersView to be null,
        /// which it is until the ribbon is built.
        /// </summary>
        private void OnThemeColorChanged(object sender, EventArgs e)
        {
            dividersView?.ForEach(t => t.SetBackgroundColor(ThemeUtilities.OutlineColor1));
            FindViewById<LinearLayout>(Resource.Id.mediaViewLeftButtonsContainer).SetBackgroundColor(ThemeUtilities.OutlineColor1);
            ribbonContainer.SetBackgroundColor(ThemeUtilities.WindowColorGradient1);
        }

        void IWindow.OnMoveBackOrMinimizeShell()
        {
            // Moving back or minimizing leaves full screen, so the taskbar setting, the view size
            // and the header bar are restored first.
            ChangeToNonFullScreenMode();
        }

        /// <summary>
        /// Registration and unregistration must stay paired, or the settings object keeps calling
        /// this closed view, whose MainActivity is then null.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                MainActivity.LauncherSettings.ThemeColorChanged += OnThemeColorChanged;
                MainActivity.LauncherSettings.TransparencyChanged += OnThemeColorChanged;
                MainActivity.LauncherSettings.HideFileExplorerRibbonSettingChanged += LauncherSettings_HideFileExplorerRibbonSettingChanged;
            }
            else
            {
                MainActivity.LauncherSettings.ThemeColorChanged -= OnThemeColorChanged;
                MainActivity.LauncherSettings.TransparencyChanged -= OnThemeColorChanged;
                MainActivity.LauncherSettings.HideFileExplorerRibbonSettingChanged -= LauncherSettings_HideFileExplorerRibbonSettingChanged;
            }
        }

        internal void OnDestroyFragment(int indexPosition)
        {
            pagerAdapter.OnDestroyFragment(indexPosition);
        }

        private MediaViewPageBase GetSelectedMediaViewPage(int indexPosition)
        {
            return pagerAdapter.GetSelectedMediaViewPage(indexPosition);
        }

        /// <summary>
        /// Acts only when the index is still the current one, so selection reports for any other
        /// index are ignored; if the adapter returns no page yet, nothing is updated.
        /// </summary>
        internal void OnMediaPageSelected(int index)
        {
            if (index == CurrentFileIndex)
            {
                var mediaViewPageBase = GetSelectedMediaViewPage(index);
                if (mediaViewPageBase != null)
                {
                    currentMediaPage = mediaViewPageBase;
                    mediaViewPageBase.OnSelection();
                    UpdateRibbonButtonsVisibility();
                }
            }
        }

        /// <summary>
        /// Tells the previously shown page that it lost selection, if the adapter still returns it.
        /// </summary>
        internal void OnMediaPageUnselected(int index)
        {
            var mediaViewPageBase = GetSelectedMediaViewPage(index);
            if (mediaViewPageBase != null)
            {
                mediaViewPageBase.OnUnselection();
            }
        }

        /// <summary>
        /// Ignored once the list is empty. When the index changed, the old page is unselected and
        /// the direction recorded. CurrentFileIndex must be set before OnMediaPageSelected, which
        /// compares against it. The logo is chosen by checking the label for image, text, video,
        /// then audio types; the first match wins, and anything else gets the default logo.
        /// </summary>
        internal void OnPageSelected(int currentIndex)
        {
            if (mediaViewerInput.FolderFiles.Count == 0) { return; }
            MainActivity.WindowsManagerBase.BringWindowToFront(Shell);
            if (currentIndex != CurrentFileIndex)
            {
                OnMediaPageUnselected(CurrentFileIndex);
                if (currentIndex < CurrentFileIndex)
                {
                    currentSwipeDirection = MySwipeDirection.Left;
                }
                else if (currentIndex > CurrentFileIndex)
                {
                    currentSwipeDirection = MySwipeDirection.Right;
                }
                else
                {
                    currentSwipeDirection = MySwipeDirection.None;
                }
            }
            CurrentFileIndex = currentIndex;
            var desktopApp = mediaViewerInput.FolderFiles[currentIndex];
            var label = desktopApp.Label;
            int logoResource;
            if (MimeHelper.IsImageFile(label))
            {
                logoResource = Resource.String.image_viewer_logo;
            }
            else if (MimeHelper.IsTextFile(label))
            {
                logoResource = Resource.String.notepad_logo_test;
            }
            else if (MimeHelper.IsVideoFile(label))
            {
                logoResource = Resource.String.video_player_logo;
            }
            else if (MimeHelper.IsAudioFile(label))
            {
                logoResource = Resource.String.audio_player_logo;
            }
            else
            {
                logoResource = Resource.String.default_logo;
            }
            SetWindowLogo(label, logoResource);
            OnMediaPageSelected(currentIndex);
        }

        /// <summary>
        /// Leaves full screen first, while MainActivity and Shell are still set, and unregisters
        /// events before MainActivity is nulled, since both steps read it. The callback is detached
        /// and the pager, adapter and ribbon are released before the view disposes itself.
        /// </summary>
        void IWindow.OnViewClosed()
        {
            ChangeToNonFullScreenMode();
            currentMediaPage = null;
            RegisterOrUnRegisterEvents(false);
            MainActivity = null;
            Shell = null;
            mediaViewPager.UnregisterOnPageChangeCallback(pageChangeCallback);
            BaseUtilities.RemoveButtonHandlers(exitFullscreenButton, ExitFullscreenButton_Click);
            exitFullscreenButton?.Dispose();
            pageChangeCallback?.Dispose();
            mediaViewPager?.DisposeAndRemoveChildren(false);
            mediaViewPager.Adapter = null;
            pagerAdapter?.Dispose();
            mediaViewPager?.Dispose();
            pagerAdapter?.Dispose();
            RemoveRibbonButtonHandlers();
            mediaViewerInput = null;
            Dispose();
        }

        /// <summary>
        /// Removes every child view, including the dividers, then unhooks and disposes each button
        /// before disposing the container itself.
        /// </summary>
        private void RemoveRibbonButtonHandlers()
        {
            ribbonContainer.RemoveAllViews();
            foreach (var item in ribbonButtonViewDictionary.Values)
            {
                BaseUtilities.RemoveButtonHandlers(item, OnRibbonButtonClick);
                item.Dispose();
            }
            ribbonContainer?.Dispose();
            ribbonContainer = null;
        }
    }
}
