/*
 * Provides a desktop icon control on top of AppControlBase that responds to taps, long presses and
 * a selection checkbox. A tap plays a click sound, may show a press effect, then branches on
 * AppType: apps go to the base class, shortcut types open windows or files through MainActivity
 * services, folders open a folder window, and files open a browser. A long press builds a context
 * menu whose visible items depend on AppType, IsSecure and tile or pin state, and OnMenuItemClick
 * routes the chosen item to removal, rename, security toggles or clipboard cut and paste. Security
 * changes and renames are saved through PersistToLocalStorage, which uses the ParentId copied
 * during initialization. For dynamic icons, a WeakHandler can reload the image repeatedly until
 * the control is disposed.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using System.Collections.Generic;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    /// <summary>
    /// A desktop UI element in the WinX Launcher.
    /// This class encapsulates the behaviour required for an interactive element
    /// </summary>
    public abstract class DesktopAppControlBase : AppControlBase, IDesktopAppControlBase
    {
        /// <summary>
        /// Android log tag used by the error logging in OnClick and OnClickShortCut.
        /// </summary>
        private static readonly string TAG = $"TalmeRexWinX_{nameof(DesktopAppControlBase)}";

        #region Fields

        /// <summary>
        /// Drives the repeating dynamic icon reload. Initialize creates it and RefreshIconCallback
        /// re-posts it. Dispose disposes it and sets it to null, and the callback's null check is
        /// what ends the loop.
        /// </summary>
        private WeakHandler dynamicIconRefreshHandler;

        #endregion

        #region Events

        /// <summary>
        /// Event which gets triggered when the associated selection checkbox's state has changed
        /// </summary>
        public event System.EventHandler<CompoundButton.CheckedChangeEventArgs> CheckBoxCheckedStateChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Returns true when this control can be moved with touch gesture
        /// </summary>
        public static bool CanAppBeMovedWithTouch { get; set; } = false;

        /// <summary>
        /// Shows from which category this app is moved into the desktop view
        /// </summary>
        public string ParentId { get; set; }

        #endregion

        #region Construction

        public DesktopAppControlBase(Context context) : base(context)
        {
        }

        public DesktopAppControlBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DesktopAppControlBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// JNI constructor the Android runtime uses to wrap an existing Java object; it does no
        /// setup of its own.
        /// </summary>
        protected DesktopAppControlBase(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Registers this control as its own click and long-click listener, so taps reach OnClick
        /// and long presses reach OnLongClick below.
        /// </summary>
        protected override void SetCustomConfiguration()
        {
            SetGravity(GravityFlags.Start);

            var orientation = BaseUtilities.GetCurrentScreenOrientation(Context);
            SetTextViewGravity(orientation);

            SetOnLongClickListener(this);
            SetOnClickListener(this);
        }

        #endregion

        #region UI

        protected void SetTextViewGravity(Android.Content.Res.Orientation orientation)
        {
            try
            {
                // Landscape labels align to the reading-start side, which is End on RTL devices
                // and Start otherwise; portrait labels are centered. For example, an RTL device in
                // landscape gets End. Any exception is swallowed and leaves the label's gravity
                // unchanged.
                var rtlGravity = MainActivity.DeviceConstants.IsRtl ? GravityFlags.End : GravityFlags.Start;
                labelTextView.Gravity = orientation == Android.Content.Res.Orientation.Landscape ? rtlGravity : GravityFlags.Center;
            }
            catch { }
        }

        /// <summary>
        /// Sets the visibility of checkbox  view based on <paramref name="visible"/>
        /// </summary>
        /// <param name="visible">A boolean value indicating the visibility state of the checkbox</param>
        public void SetCheckBoxVisibility(bool visible)
        {
            CheckBox.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            // Removing before adding keeps exactly one subscription however many times visibility
            // is toggled, so each check change raises CheckBoxCheckedStateChanged once.
            CheckBox.CheckedChange -= OnCheckBoxCheckedChange;
            CheckBox.CheckedChange += OnCheckBoxCheckedChange;
        }

        /// <summary>
        /// Handles the CheckedChanged events for associated checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnCheckBoxCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The highlight is updated before outside listeners are notified, so they see the new
            // background.
            UpdateHighlightColor(e.IsChecked);
            CheckBoxCheckedStateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Sets the text color of the app label, <paramref name="darkColor"/> decides whether the actual color to apply 
        /// is darker or lighter
        /// </summary>
        /// <param name="darkColor">Boolean value indicating label color</param>
        public void ChangeLabelColor(bool darkColor)
        {
            // True gives black text for light backgrounds; false gives white.
            labelTextView.SetTextColor(darkColor ? Color.Black : Color.White);
        }

        /// <summary>
        /// Sets the background color of the control to <see cref="ThemeUtilities.WindowColorGradient1"/> if the <paramref name="checkedState"/> is true; otherwise transparent.
        /// This method shall be called to highlight the element by setting its background color
        /// </summary>
        /// <param name="checkedState"></param>
        public void UpdateHighlightColor(bool checkedState)
        {
            if (checkedState)
            {
                // Returning here stops the transparent resource below from replacing the highlight
                // color.
                SetBackgroundColor(ThemeUtilities.WindowColorGradient1);
                return;
            }

            SetBackgroundResource(Resource.Color.transparent);
        }

        /// <summary>
        /// Sets the visibility of the  label view based on <paramref name="isVisible"/>
        /// </summary>
        /// <param name="isVisible">A boolean value indicating the visibility state of the label</param>
        public void UpdateLabelVisibility(bool isVisible)
        {
            labelTextView.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        #endregion

        #region Setup

        public override void InitializeLight(App app, bool loadImage = true)
        {
            // ParentId is copied only for DesktopApp instances; for other App types it keeps
            // whatever value it had.
            if (app is DesktopApp desktopApp)
            {
                ParentId = desktopApp.ParentId;
            }

            base.InitializeLight(app, loadImage);
        }

        public override void Initialize(App app, bool loadImage = true)
        {
            // Same ParentId rule as InitializeLight. PersistToLocalStorage later sends this value
            // along with the control.
            if (app is DesktopApp desktopApp)
            {
                ParentId = desktopApp.ParentId;
            }

            base.Initialize(app, loadImage);

            // Periodic reloading starts only for dynamic icons, and only when MainActivity is null
            // or its icon pack service is not operational. Any earlier handler is disposed first,
            // so re-initializing does not leave two refresh loops running.
            if (HasDynamicIcon && (MainActivity == null || !MainActivity.IconPackService.IsOperational))
            {
                dynamicIconRefreshHandler?.Dispose();
                dynamicIconRefreshHandler = new WeakHandler(() => { RefreshIconCallback(app); });
                // The first reload happens after BaseConstants.DYNAMIC_ICON_REFRESH_AFTER_MS;
                // later reloads are scheduled by RefreshIconCallback.
                dynamicIconRefreshHandler.PostDelayed(BaseConstants.DYNAMIC_ICON_REFRESH_AFTER_MS);
            }
        }

        private void RefreshIconCallback(App app)
        {
            try
            {
                // After Dispose the field is null, so a callback that was already queued returns
                // without reloading or re-posting.
                if (dynamicIconRefreshHandler == null)
                {
                    return;
                }

                LoadImageAsync(app);
                // Re-posting after each load repeats the refresh at a fixed interval. If
                // LoadImageAsync throws synchronously, the catch skips this re-post and the loop
                // stops.
                dynamicIconRefreshHandler.PostDelayed(BaseConstants.DYNAMIC_ICON_REFRESH_AFTER_MS);
            }
            catch { }
        }

        #endregion

        #region Menu

        /// <summary>
        /// Handles the event by launching the respective actions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnMenuItemClick(object sender, System.EventArgs e)
        {
            // Assumes the sender is a PopupMenuItemControl; any other sender throws an
            // InvalidCastException here.
            var item = (PopupMenuItemControl)sender;
            switch (item.ItemId)
            {
                case Resource.Id.menu_delete:
                    {
                        // Delete first shows a confirmation dialog and passes
                        // RequestRemoveFromDesktop as the callback, so removal, and the
                        // fingerprint check for secure items, only happen after confirmation.
                        BaseUtilities.ShowDialogForConfirmation(MainActivity, RequestRemoveFromDesktop,
                            null, Resource.String.appControl_deleteDialogTitle, Resource.String.appControl_singleItemDeleteDialogMessage);
                        return;
                    }

                case Resource.Id.menu_remove_from_desktop:
                    {
                        // Unlike delete, this removes without confirmation, though
                        // RequestRemoveFromDesktop still requires fingerprint approval when
                        // IsSecure is set.
                        RequestRemoveFromDesktop();
                        return;
                    }

                case Resource.Id.menu_rename:
                    {
                        RenameFolderOrFile();
                        return;
                    }

                case Resource.Id.menu_add_folder_security:
                    {
                        AddFolderSecurity();
                        return;
                    }

                case Resource.Id.menu_remove_folder_security:
                    {
                        RemoveFolderSecurity();
                        return;
                    }

                case Resource.Id.menu_cut:
                    {
                        // The clipboard gets a new DesktopApp holding only four identifying
                        // fields, not the control itself, so the cut data does not depend on this
                        // view staying alive.
                        var desktopApp = new DesktopApp
                        {
                            PackageName = PackageName,
                            AppType = AppType,
                            Name = Name,
                            Label = Label
                        };

                        MainActivity.LauncherClipboardService.SaveToClipboard(desktopApp, ClipboardExpectedAction.Cut, StorageMediaType.FolderAppControl);
                        return;
                    }

                case Resource.Id.menu_paste:
                    {
                        // This control's PackageName is passed as the paste target.
                        MainActivity.LauncherClipboardService.ExecuteDesktopAppPasteAsync(PackageName, StorageMediaType.FolderAppControl);
                        return;
                    }
            }

            // Item ids not handled above, such as tile, pin or app info, fall through to the base
            // class handler.
            base.OnMenuItemClick(sender, e);
        }

        #endregion

        #region Fingerprint Security

        /// <summary>
        /// Removes an app control from MainDesktopView while updating the database
        /// </summary>
        protected void RequestRemoveFromDesktop()
        {
            // Items without security are removed at once. Secure items run the same callback only
            // after the fingerprint dialog succeeds.
            if (!IsSecure)
            {
                DeleteSecureFolderCallBack();
                return;
            }

            MainActivity.FingerPrintService.ShowSecurityDialog(DeleteSecureFolderCallBack);
        }

        private void DeleteSecureFolderCallBack()
        {
            // Passes a one-element collection holding this control.
            MainActivity.AppService.RemoveAppsFromDesktopView([this]);
        }

        private void AddFolderSecurity()
        {
            MainActivity.FingerPrintService.ShowSecurityDialog(AddFolderSecurityCallBack);
        }

        private void AddFolderSecurityCallBack()
        {
            // The flag is set before persisting, so the saved record carries the new secure state.
            IsSecure = true;
            PersistToLocalStorage();
        }

        private void RemoveFolderSecurity()
        {
            MainActivity.FingerPrintService.ShowSecurityDialog(RemoveFolderFingerPrintSecurityCallBack);
        }

        private void RemoveFolderFingerPrintSecurityCallBack()
        {
            // Mirrors AddFolderSecurityCallBack with the flag cleared.
            IsSecure = false;
            PersistToLocalStorage();
        }

        protected virtual void LaunchFolderView()
        {
            var folderName = Label;
            var breadCrumb = BaseUtilities.GetFolderAppBreadcrumbPath(MainActivity, folderName, true);
            var storageMediaType = StorageMediaType.FolderAppControl;
            // The window id is built from PackageName, the media type's name and the label. The
            // same id is used for the window and for its navigation step, so both refer to the
            // same window.
            var windowViewId = BaseUtilities.GetWindowViewId(PackageName, storageMediaType.ToString(), folderName);
            var navigationStep = new NavigationStep(storageMediaType, windowViewId, breadCrumb, folderName);
            MainActivity.WindowsManagerBase.CreateNewWindowAsync("FolderView", windowViewId, GetDesktopAffiliation(), navigationStep);
        }

        protected virtual void PersistToLocalStorage()
        {
            // Saves the label, the control, ParentId and IsSecure together. Security toggles and
            // non-folder renames both save through here.
            MainActivity.AppService.UpdateAppLocationToLocalStorage(Label, this, ParentId, IsSecure);
        }

        #endregion

        #region Other Events Handling

        protected override void OnRenameControl(string newLabel)
        {
            // Folders and controls whose AppType is still the default use the base rename. Every
            // other type only re-saves its current state through PersistToLocalStorage.
            if (AppType == default || AppType == AppType.Folder)
            {
                base.OnRenameControl(newLabel);
            }
            else
            { // Update to local storage
                PersistToLocalStorage();
            }
        }

        /// <summary>
        /// Implementes the OnClick Method
        /// </summary>
        /// <param name="v"></param>
        public override void OnClick(View v)
        {
            try
            {
                // When this setting is on, a tap also calls UpdateDynamicViewsVisibility with
                // false and discards its out value before anything is opened.
                if (MainActivity.LauncherSettings.CloseStartPanelOnAppOpen)
                {
                    BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, null, out _, false);
                }

                PlaySoundEffect(SoundEffects.Click);

                if (ShowPressEffect)
                {
                    // The press effect is started without awaiting, so the click continues
                    // immediately while the effect plays.
                    _ = BaseUtilities.ShowPressEffectAsync(this);
                }

                // AppType values not listed here, such as Widget, get only the sound and press
                // effect.
                switch (AppType)
                {
                    case AppType.App:
                        base.OnClick(v);
                        break;

                    case AppType.Shortcut:
                    case AppType.SystemFileShortcut:
                    case AppType.SystemFolderShortcut:
                    case AppType.RecycleBinFolder:
                        OnClickShortCut();
                        break;

                    case AppType.Folder:
                        OpenFolder();
                        break;

                    case AppType.File:
                        OpenWebLink();
                        break;
                }
            }
            catch (System.Exception e)
            {
                // Exceptions from any branch are logged and not rethrown, so a failed open never
                // crashes the UI handler.
                Log.Error(TAG, $"OnClick. Exception: {e}");
            }
        }

        /// <summary>
        /// Subclasses can override this to false to turn off the press effect in OnClick.
        /// </summary>
        public virtual bool ShowPressEffect => true;

        private void OnClickShortCut()
        {
            // The fixed identifier is compared to PackageName before AppType is checked, so a
            // match opens a folder window with empty ids and the file explorer's ThisPCFolderName
            // whatever the control's type.
            try
            {
                // This Pc Shortcut
                if (PackageName == "{F67CAE96-D637-4048-819C-34C51DED1E9F}")
                {
                    var navStep = new NavigationStep(StorageMediaType.None, string.Empty, string.Empty, MainActivity.FileExplorerService.ThisPCFolderName);
                    MainActivity.WindowsManagerBase.CreateNewWindowAsync("FolderView", string.Empty, GetDesktopAffiliation(), navStep);
                }
                // System Folder Shortcut
                else if (AppType == AppType.SystemFolderShortcut || AppType == AppType.RecycleBinFolder)
                {
                    // The media type comes from Name. None means it could not be resolved, and
                    // nothing is opened.
                    var storageMediaType = BaseUtilities.GetStorageMediaType(Name);
                    if (storageMediaType == StorageMediaType.None)
                    {
                        return;
                    }

                    var breadCrumb = MainActivity.FileExplorerService.GetBreadCrumbPathForSystemFolder(storageMediaType, PackageName);
                    var windowViewId = BaseUtilities.GetWindowViewId(PackageName, Name, Label);
                    var navigationStep = new NavigationStep(storageMediaType, windowViewId, breadCrumb, PackageName);
                    MainActivity.WindowsManagerBase.CreateNewWindowAsync("FolderView", windowViewId, GetDesktopAffiliation(), navigationStep);
                }
                // System File Shortcut
                else if (AppType == AppType.SystemFileShortcut)
                {
                    // OneDrive files go to the OneDrive service. Any other file first tries the
                    // built-in media viewer and falls back to the file explorer if the viewer
                    // declines.
                    var mediaType = BaseUtilities.GetStorageMediaType(Name);
                    if (mediaType == StorageMediaType.OneDrive)
                    {
                        MainActivity.OneDriveService.OpenFileAsync(PackageName, Label);
                        return;
                    }

                    // check if we can launch the media viewer to show single media item
                    var desktopApps = new List<DesktopApp> { new() { PackageName = PackageName, Label = Label } };
                    if (!TryLaunchingMediaViewer(desktopApps, PackageName, Label, mediaType))
                    {
                        MainActivity.FileExplorerService.OpenFile(PackageName, Label);
                    }
                }
                else if (AppType == AppType.Shortcut)
                {
                    // Get the individual PackageName and ClassName for this instance of the shortcut
                    if (PackageName.Contains("||||"))
                    {
                        // The "||||" separator splits the value into two launch arguments, the
                        // first part before the second. For example, "a||||b" gives "a" and "b";
                        // if more separators appear, only the first two pieces are used.
                        var packageAndActivityName = PackageName.Split("||||");
                        MainActivity.AppService.LaunchShortcut(packageAndActivityName[0], packageAndActivityName[1]);
                    }
                    else
                    {
                        // Here the event is triggered by click on an app shortcut rather than folder.
                        var intent = Intent.ParseUri(PackageName, IntentUriType.None);
                        // Only a parsed, non-null intent is started; the resource message is
                        // passed for TryStartActivity to use if the launch fails.
                        if (intent != null)
                        {
                            MainActivity.TryStartActivity(intent, Resource.String.shortcutLaunchErrorMessage);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Log.Error(TAG, $"OnClickShortCut. Exception: {exception}");
            }
        }

        protected bool TryLaunchingMediaViewer(List<DesktopApp> desktopApps, string fileUri, string label, StorageMediaType storageMediaType)
        {
            // Returning false when the user prefers the system viewer makes callers fall back to
            // their own open path.
            if (MainActivity.LauncherSettings.UseSystemViewerForMediaFiles)
            {
                return false;
            }

            // check if we can launch the media viewer to show single media item
            if (MimeHelper.IsMediaFile(label))
            {
                // GetRange over the whole list gives the viewer a new list holding the same
                // DesktopApp objects, so later changes to the caller's list do not change the
                // viewer's list.
                var input = new MediaViewerInput
                {
                    StorageMediaType = storageMediaType,
                    FileUri = fileUri,
                    FolderFiles = desktopApps.GetRange(0, desktopApps.Count)
                };

                // The file URI doubles as the window id.
                MainActivity.WindowsManagerBase.CreateNewWindowAsync("ImageViewer", fileUri, GetDesktopAffiliation(), input);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns None by default; subclasses override this to tie the windows they open to a
        /// desktop.
        /// </summary>
        protected virtual DesktopAffiliation GetDesktopAffiliation()
        {
            return DesktopAffiliation.None;
        }

        private void OpenWebLink()
        {
            // For File controls, PackageName holds the path handed to the browser.
            var path = PackageName;
            BaseUtilities.OpenBrowserAsync(MainActivity, path, true);
        }

        protected void OpenFolder()
        {
            // Same gate as removal: open at once when not secure, otherwise only after fingerprint
            // approval.
            if (!IsSecure)
            {
                OpenSecureFolderCallback();
                return;
            }

            MainActivity.FingerPrintService.ShowSecurityDialog(OpenSecureFolderCallback);
        }

        private void OpenSecureFolderCallback()
        {
            LaunchFolderView();
        }

        /// <summary>
        /// Implentes the OnLongClick Method
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public override bool OnLongClick(View v)
        {
            try
            {
                // Recently used apps skip the desktop menu and get the base long-click handling.
                if (IsRecentlyUsedApp)
                {
                    return base.OnLongClick(v);
                }

                // This flag is static, so setting it enables touch moving for every desktop
                // control, not just this one.
                CanAppBeMovedWithTouch = true;

                menu = new IconizedMenu(MainActivity, v);
                menu.SetMenuItemClickedEventHandler(OnMenuItemClick);
                // The menu is inflated whole and then items are hidden or shown in order. Later
                // blocks override earlier ones; for example, shortcut types show
                // remove_from_desktop again after other blocks hid it.
                menu.Inflate(Resource.Menu.desktopApp_menu, PackageName);

                // Paste starts hidden and is shown again only for folders when the clipboard holds
                // pasteable data.
                menu.HideMenuItem(Resource.Id.menu_paste);

                if (AppType == AppType.Widget)
                {
                    menu.HideMenuItem(Resource.Id.menu_rename);
                }

                // Security items and delete start hidden; the folder and file blocks below turn
                // them back on where they apply.
                menu.HideMenuItem(Resource.Id.menu_add_folder_security);
                menu.HideMenuItem(Resource.Id.menu_remove_folder_security);
                menu.HideMenuItem(Resource.Id.menu_delete);

                if (MainActivity.AppService.IsAppTiled(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_tile_app);
                }

                if (MainActivity.AppService.IsAppPinned(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_pin_app);
                }

                // A locked tile layout leaves the tile item visible but disabled instead of hiding
                // it.
                if (MainActivity.LauncherSettings.LockTiledApps)
                {
                    menu.DisableMenuItem(Resource.Id.menu_tile_app);
                }

                if (AppType == AppType.Folder)
                {
                    menu.HideMenuItem(Resource.Id.menu_remove_from_desktop);
                    menu.HideMenuItem(Resource.Id.menu_uninstall);

                    // Folders swap remove-from-desktop for delete, which goes through the
                    // confirmation dialog in OnMenuItemClick.
                    menu.UnhideMenuItem(Resource.Id.menu_delete);

                    // Exactly one of the add or remove security items is shown, chosen by the
                    // current IsSecure value.
                    if (!IsSecure)
                    {
                        menu.UnhideMenuItem(Resource.Id.menu_add_folder_security);
                    }

                    if (IsSecure)
                    {
                        menu.UnhideMenuItem(Resource.Id.menu_remove_folder_security);
                    }
                }

                if (AppType == AppType.File)
                {
                    menu.HideMenuItem(Resource.Id.menu_remove_from_desktop);
                    menu.HideMenuItem(Resource.Id.menu_uninstall);
                    menu.HideMenuItem(Resource.Id.menu_change_icon);
                    menu.HideMenuItem(Resource.Id.menu_appInfo);

                    menu.UnhideMenuItem(Resource.Id.menu_delete);

                    menu.HideMenuItem(Resource.Id.menu_share);
                    menu.HideMenuItem(Resource.Id.menu_tile_app);
                }

                // This runs after the folder and file blocks, so its choices win for any AppType
                // that IsShortcut accepts.
                if (FileExplorerService.IsShortcut(AppType))
                {
                    menu.UnhideMenuItem(Resource.Id.menu_remove_from_desktop);

                    menu.HideMenuItem(Resource.Id.menu_uninstall);
                    menu.HideMenuItem(Resource.Id.menu_change_icon);
                    menu.HideMenuItem(Resource.Id.menu_appInfo);
                    menu.HideMenuItem(Resource.Id.menu_share);
                    menu.HideMenuItem(Resource.Id.menu_delete);
                }

                // This Pc Icon and other non-removable system folders
                if (AppType == AppType.SystemFolderShortcut)
                {
                    // Change icon is shown again only for system folder shortcuts that
                    // IsASpecialSystemFolder does not flag.
                    if (!FileExplorerService.IsASpecialSystemFolder(AppType, IconResource))
                    {
                        menu.UnhideMenuItem(Resource.Id.menu_change_icon);
                    }
                }

                if (AppType == AppType.Folder || AppType == AppType.Widget)
                {
                    menu.HideMenuItem(Resource.Id.menu_appInfo);
                    menu.HideMenuItem(Resource.Id.menu_share);
                    menu.HideMenuItem(Resource.Id.menu_cut);
                }

                if (AppType == AppType.Folder && MainActivity.LauncherClipboardService.IsDataWorthyOfPastingInsideDesktopFolder())
                {
                    menu.UnhideMenuItem(Resource.Id.menu_paste);
                }

                // Subclass hook that runs after all the rules above and just before the menu is
                // shown, so it can override any of them.
                CustomMenuSetup();

                // Show Menus so that the items are visible 
                menu.Show();
            }
            catch { }

            // Returns true even when an exception was swallowed, so the long press is always
            // treated as handled.
            return true;
        }

        protected virtual void CustomMenuSetup() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the checkbox handler, clears outside subscribers and stops the icon
                // refresh loop before the base class disposes the views.
                CheckBox.CheckedChange -= OnCheckBoxCheckedChange;
                CheckBoxCheckedStateChanged = null;
                dynamicIconRefreshHandler?.Dispose();
                dynamicIconRefreshHandler = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
