/*
 * Represents a file, folder or storage-media entry as a tile inside a file-explorer folder view.
 * InitializeLight sets the name, package name and, in the Details view style, size and date text.
 * Inflater uses the same style setting to choose the layout that holds those text views.
 * SetMetaData then applies the child count, icons and detail visibility. A long press builds a
 * context menu, hides whatever the FolderView reports as unavailable, and Menu_MenuItemClicked
 * sends the chosen item to the clipboard, zip, share, sign-out, wallpaper, rename, delete, restore
 * or shortcut services. A click opens the item, either at once or after a second tap inside the
 * double-click threshold. StorageMediaType is always parsed back from Name, so the name set in
 * InitializeLight decides where renames and opens are routed.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class FileExplorerAppControl : FolderedAppControl, IFileExplorerAppControl
    {
        #region GLOBALS

        /// <summary>
        /// Time of the last tap that only moved focus. OnClick compares it against the threshold
        /// and resets it to DateTime.MinValue after a double click, so a third tap starts a new
        /// pair instead of firing again.
        /// </summary>
        private DateTime clickTime;

        #endregion

        #region CONSTRUCTORS

        public FileExplorerAppControl(Context context) : base(context)
        {
        }

        public FileExplorerAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FileExplorerAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        /// <summary>
        /// The runtime uses this constructor when it wraps an existing Java peer from a JNI handle.
        /// </summary>
        protected FileExplorerAppControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Looked up with FindViewById on every access and never cached. It is null when the
        /// inflated layout has no sizeTextView, as with the base layout, which is why every use
        /// checks for null.
        /// </summary>
        protected TextView SizeTextView => FindViewById<TextView>(Resource.Id.sizeTextView);

        /// <summary>
        /// Like SizeTextView, this is a fresh lookup each time and can be null outside the Details
        /// layout.
        /// </summary>
        protected TextView DateTextView => FindViewById<TextView>(Resource.Id.dateTextView);

        #endregion

        /// <summary>
        /// Only a FileExplorerApp gets the name and detail text. Any other App goes straight to
        /// base.InitializeLight.
        /// </summary>
        public override void InitializeLight(App app, bool loadImage = true)
        {
            // A null app returns before base.InitializeLight runs, so the control stays
            // uninitialized.
            if (app == null) return;
            try
            {
                if (app is FileExplorerApp fileApp)
                {
                    // Name holds the enum name of the storage media type, not the file's own name.
                    // The StorageMediaType property parses it back, so this value decides how
                    // renames, opens and sign-outs are routed.
                    Name = fileApp.StorageMediaType.ToString();
                    PackageName = fileApp.PackageName;

                    if (MainActivity.LauncherSettings.SelectedFolderAppsViewStyle ==
                        FolderAppsViewStyle.Details)
                    {
                        //size
                        if (SizeTextView != null)
                        {
                            // Folders get no byte size here. For eligible folders the size view
                            // later shows an item count from SetMetaData instead.
                            if (!FileExplorerService.IsFolder(fileApp))
                            {
                                SizeTextView.Text =
                                    BaseUtilities.DisplayableBytes(fileApp.SizeInBytes);
                            }
                        }

                        //date
                        if (DateTextView != null)
                        {
                            // The format has two placeholders separated by a line break, so the
                            // helper's output is laid out on two lines in the date view.
                            string formatString = "{0}\r\n{1}";
                            DateTextView.Text = BaseUtilities.DisplayableDateLocalTime(MainActivity,
                                fileApp.ModifiedDate, formatString);
                        }
                    }
                }
            }
            catch
            {
                //silent
            }

            // This runs even if the try block threw, because the catch swallows the error. A
            // failure above only loses the detail text.
            base.InitializeLight(app, loadImage);
        }

        public StorageMediaType StorageMediaType
        {
            // Has no backing field and is recomputed from Name on each read.
            get { return BaseUtilities.GetStorageMediaType(Name); }
        }

        /// <summary>
        /// The Details style inflates FileControlView, which is the layout that carries the size
        /// and date views. Any other style, or an exception during inflation, falls back to the
        /// base layout.
        /// </summary>
        protected override void Inflater(LayoutInflater inflater)
        {
            try
            {
                if (MainActivity.LauncherSettings.SelectedFolderAppsViewStyle ==
                    FolderAppsViewStyle.Details)
                {
                    inflater.Inflate(Resource.Layout.FileControlView, this);
                }
                else
                {
                    base.Inflater(inflater);
                }
            }
            catch
            {
                base.Inflater(inflater);
            }
        }

        public override void SetMetaData(FileMetadata metadata)
        {
            try
            {
                if (metadata == null) return;
                // An item count replaces the size only for folders in the Details style whose
                // media type is not media-related. In every other case the size text stays as
                // InitializeLight left it.
                if (metadata.IsFolder && MainActivity.LauncherSettings.SelectedFolderAppsViewStyle ==
                    FolderAppsViewStyle.Details && !FileExplorerService.IsMediaRelatedFoldersOrFiles(StorageMediaType))
                {
                    //size
                    if (SizeTextView != null)
                    {
                        // The resource string is used as a format with ChildCount as its single
                        // argument. For example, a ChildCount of 12 is substituted into
                        // folder_view_totalItemsCountFormat.
                        SizeTextView.Text = string.Format(MainActivity.GetString(Resource.String.folder_view_totalItemsCountFormat), metadata.ChildCount);
                    }
                }
                
                //icon
                if (metadata.Bitmap != null)
                {
                    // If the metadata carries both a Bitmap and a BitmapDrawable, both are
                    // applied, and SetIcon with the drawable runs second.
                    SetShortcutBitmap(metadata.Bitmap);
                }

                if (metadata.BitmapDrawable != null)
                {
                    SetIcon(metadata.BitmapDrawable);
                }

                //hide size & date
                if (SizeTextView != null) SizeTextView.Visibility = metadata.HideDetails ? ViewStates.Gone : ViewStates.Visible;
                // Gone, rather than Invisible, removes the detail views from the layout entirely,
                // so the row collapses around the label.
                if (DateTextView != null) DateTextView.Visibility = metadata.HideDetails ? ViewStates.Gone : ViewStates.Visible;
                
                // Runs last and only when no earlier step threw. Any exception silently skips the
                // base metadata handling.
                base.SetMetaData(metadata);
            }
            catch
            {
                //silent
            }
        }

        /// <summary>
        /// Builds a new menu on every long press from fileExplorerApp_menu, then hides each item
        /// that the FolderView's visibility checks reject for this control.
        /// </summary>
        public override bool OnLongClick(View v)
        {
            try
            {
                menu = new IconizedMenu(MainActivity, this);
                menu.SetMenuItemClickedEventHandler(Menu_MenuItemClicked);
                menu.Inflate(Resource.Menu.fileExplorerApp_menu, null);
                if (!FolderView.IsCutButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_cut);
                }

                bool createZipVisibility, unzipFileVisibility, createDesktopShortcutVisibility, gotoDesktopLocation;
                // The first out value is discarded; only the zip and unzip visibilities are used
                // here.
                FolderView.UpdateCreateButtonsZipAndUnZipButtonVisibility(out _, out createZipVisibility,
                    out unzipFileVisibility, this);

                FolderView.UpdateDesktopShortcutsButtonVisibility(out createDesktopShortcutVisibility,
                    out gotoDesktopLocation,
                    this);

                if (!createZipVisibility)
                {
                    menu.HideMenuItem(Resource.Id.menu_zip);
                }

                if (!unzipFileVisibility)
                {
                    menu.HideMenuItem(Resource.Id.menu_unzip);
                }

                if (!FolderView.IsCopyButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_copy);
                }

                if (!FolderView.IsRenameButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_rename);
                }

                if (!FolderView.IsShareButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_share);
                }

                if (!FolderView.IsSignoutButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_signout);
                }

                if (!FolderView.IsSetAsWallpaperButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_setAsWallpaper);
                }

                // The paste check takes PackageName, where the other checks take the control
                // itself.
                if (!FolderView.IsPasteButtonVisible(PackageName))
                {
                    menu.HideMenuItem(Resource.Id.menu_paste);
                }

                if (!FolderView.IsDeleteButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_delete);
                }

                if (!FolderView.IsRestoreBackButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_restoreBack);
                }

                if (!FolderView.IsOriginalLocationButtonVisible(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_originalLocation);
                }

                if (!createDesktopShortcutVisibility)
                {
                    menu.HideMenuItem(Resource.Id.menu_createDesktopShortcut);
                }

                if (!gotoDesktopLocation)
                {
                    menu.HideMenuItem(Resource.Id.menu_go_to_desktop_location);
                }

                // The menu is shown first and a drag is started afterwards, so one long press both
                // opens the menu and begins drag and drop.
                menu.Show();
                SafelyStartDragAndDrop();
            }
            catch
            {
                //silent
            }

            // Returns true even when building the menu failed, so the long click is always
            // consumed.
            return true;
        }

        /// <summary>
        /// Routes a rename by storage media type. FolderAppControl uses the base rename, Files goes
        /// to FileExplorerService, and OneDrive starts an async rename without awaiting it. Any
        /// other type, such as Ftp, falls through with no rename.
        /// </summary>
        protected override void OnRenameControl(string newFileName)
        {
            if (StorageMediaType == StorageMediaType.FolderAppControl)
            {
                base.OnRenameControl(newFileName);
            }
            else if (StorageMediaType == StorageMediaType.Files)
            {
                MainActivity.FileExplorerService.RenameConventionalFileOrFolder(PackageName, newFileName);
            }
            else if (StorageMediaType == StorageMediaType.OneDrive)
            {
                //async
                MainActivity.OneDriveService.RenameFileOrFolderAsync(PackageName, newFileName);
            }
        }

        /// <summary>
        /// Pastes the clipboard into the location given by packageName. Only when the result is
        /// Succeeded does it raise the conventional-folder-updated notification for that media
        /// type, so views can refresh.
        /// </summary>
        private async Task ExecuteDesktopAppPasteAsync(string packageName, StorageMediaType storageMediaType)
        {
            FileActionState result = await MainActivity.LauncherClipboardService.ExecuteDesktopAppPasteAsync(
                packageName, storageMediaType, false, false, null, CancellationToken.None);

            if (result == FileActionState.Succeeded)
            {
                MainActivity.FileExplorerService.InvokeConventionalFolderUpdated(storageMediaType,
                    true);
            }
        }

        /// <summary>
        /// Ids not matched by any case are ignored. The surrounding catch swallows any exception
        /// thrown while starting an action, including a failed cast of sender.
        /// </summary>
        private void Menu_MenuItemClicked(object sender, EventArgs e)
        {
            try
            {
                PopupMenuItemControl item = (PopupMenuItemControl)sender;

                switch (item.ItemId)
                {
                    case Resource.Id.menu_cut:
                        // Cut and copy pass this control, and the FolderView decides which
                        // selected items go to the clipboard.
                        FolderView.SaveSelectedItemsToClipboard(ClipboardExpectedAction.Cut, this);
                        break;
                    case Resource.Id.menu_copy:
                        FolderView.SaveSelectedItemsToClipboard(ClipboardExpectedAction.Copy, this);
                        break;
                    case Resource.Id.menu_paste:
                        //async
                        ExecuteDesktopAppPasteAsync(PackageName, StorageMediaType);
                        break;
                    case Resource.Id.menu_zip:
                        //Zip file
                        MainActivity.FileExplorerService.ZipOrUnzipFile(this, true);
                        break;
                    case Resource.Id.menu_share:
                        //Share
                        MainActivity.FileExplorerService.ShareAsync(new List<App>(1) { ConvertToApp() }, StorageMediaType);
                        break;
                    case Resource.Id.menu_signout:
                        //Sign Out of the drive the item is on
                        if (StorageMediaType == StorageMediaType.Ftp)
                            MainActivity.FTPService.SignOutUser();
                        else
                            MainActivity.OneDriveService.SignOutUserAsync();
                        break;
                    case Resource.Id.menu_setAsWallpaper:
                        //async
                        MainActivity.WinXWallpaperService.SetWallpaperFromFileAsync(PackageName, Label,
                            StorageMediaType);
                        break;
                    case Resource.Id.menu_unzip:
                        //Unzip file
                        MainActivity.FileExplorerService.ZipOrUnzipFile(this, false);
                        break;
                    // Starts a rename, which ends up in the OnRenameControl override above.
                    case Resource.Id.menu_rename:
                        RenameFolderOrFile();

                        break;
                    case Resource.Id.menu_delete:
                        // Delete, restore and original-location pass this control, so the
                        // FolderView acts on its current selection.
                        FolderView.DeleteSelectedItems(this);

                        break;
                    case Resource.Id.menu_restoreBack:
                        FolderView.RestoreSelectedItems(this);

                        break;
                    case Resource.Id.menu_originalLocation:
                        FolderView.DisplayOriginalLocation(this);

                        break;
                    case Resource.Id.menu_createDesktopShortcut:
                        // The desktop-shortcut actions hand this control to AppService, which
                        // creates the shortcut or highlights the existing desktop tile.
                        MainActivity.AppService.CreateDesktopShortcut(this);

                        break;
                    case Resource.Id.menu_go_to_desktop_location:
                        MainActivity.AppService.HighlightDesktopApp(this);

                        break;
                }
            }
            catch
            {
                // silent
            }
        }

        /// <summary>
        /// With EnableDoubleClick off, every tap runs the action. With it on, the first tap stores
        /// the time and moves focus here, and a second tap inside the 500 threshold runs the
        /// action. A second tap outside the threshold is treated as a new first tap.
        /// </summary>
        public override void OnClick(View v)
        {
            try
            {
                if (v != null)
                {
                    if (!MainActivity.LauncherSettings.EnableDoubleClick)
                    {
                        ExecuteOnDoubleClick(v);
                    }
                    else
                    {
                        if (BaseUtilities.IsTimeWithinThreshold(clickTime, 500))
                        {
                            clickTime = DateTime.MinValue;
                            ExecuteOnDoubleClick(v);
                        }
                        else
                        {
                            clickTime = DateTime.Now;
                            // Focus is taken off the previously focused view before being given to
                            // this one, so a single tap moves the selection highlight instead of
                            // adding a second one.
                            BaseUtilities.OnFocusChange(BaseUtilities.InFocusView, new View.FocusChangeEventArgs(false),
                                true);
                            BaseUtilities.OnFocusChange(this, new View.FocusChangeEventArgs(true), true);
                        }
                    }
                }
            }
            catch
            {
                //silent
            }
        }

        /// <summary>
        /// Inside a recycle bin folder, opening is replaced by a toast. Otherwise the AppType
        /// chooses the action: folders open, system files are routed by storage media type, and
        /// every other type goes to base.OnClick.
        /// </summary>
        private void ExecuteOnDoubleClick(View v)
        {
            if (FolderView != null && FolderView.IsRecycleBinFolder)
            {
                BaseUtilities.ShowToast(MainActivity, Resource.String.appControl_fileClickMessageToRestore, ToastLength.Long);
            }
            else
            {
                // Both SystemFolder and RecycleBinFolder open through OpenFolder.
                switch (AppType)
                {
                    case AppType.SystemFolder:
                    case AppType.RecycleBinFolder:
                        OpenFolder();
                        break;
                    case AppType.SystemFile:
                        // OneDrive files open asynchronously without awaiting, and Ftp files only
                        // show a toast. Any other file first goes to TryLaunchingMediaViewer with
                        // the folder's full app list and opens through FileExplorerService only if
                        // that returns false.
                        if (StorageMediaType == StorageMediaType.OneDrive)
                        {
                            //async
                            MainActivity.OneDriveService.OpenFileAsync(PackageName, Label);
                        }else if (StorageMediaType == StorageMediaType.Ftp)
                        {
                            //cannot open ftp files yet
                            BaseUtilities.ShowToast(MainActivity, Resource.String.fileExplorer_ftpFileCantOpenMessage,
                                ToastLength.Long);
                        }
                        else
                        {
                            //check if it's a media file
                            if (FolderView != null && TryLaunchingMediaViewer(FolderView.GetFolderApps(), PackageName, Label, StorageMediaType))
                            {
                                //we're golden. Media Viewer will take care of the rest
                            }
                            else
                            {
                                //open normally
                                MainActivity.FileExplorerService.OpenFile(PackageName, Label);
                            }
                        }


                        break;
                    default:
                        base.OnClick(v);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds no cleanup of its own; disposal is left to the base classes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose(disposing);
        }
    }
}
