/*
 * Base tile for apps shown inside a folder, either a desktop folder or a file-explorer FolderView.
 * Whether FolderView is set decides the routing: drops and folder opens go to the FolderView when
 * it is present and to the desktop base behavior otherwise. The long-press menu first hides a
 * fixed set of items and then unhides some by AppType, so the order of those blocks decides the
 * final menu. Clicks pass through a double-click threshold, and after the app opens, the hosting
 * shell may be closed when CloseFolderOnAppOpen is set.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;
using Orientation = Android.Widget.Orientation;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public class FolderedAppControl : DesktopAppControlBase, IFolderedAppControl
{
    #region GLOBALS

    /// <summary>
    /// Holds this class's own double-click timing. FileExplorerAppControl declares a separate field
    /// with the same name.
    /// </summary>
    private DateTime clickTime;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Assigned by the hosting view, and null means the tile is not in a file explorer.
    /// OnCheckBoxCheckedChange and GetDesktopAffiliation use it without a null check, so they
    /// expect it to be set.
    /// </summary>
    public IFolderView FolderView { get; set; }

    private bool IsInsideFileExplorer => FolderView != null;

    /// <summary>
    /// Overrides only the setter. Each assignment also updates the highlight color, so the visual
    /// state follows the checked state.
    /// </summary>
    public override bool Checked
    {
        set
        {
            base.Checked = value;

            UpdateHighlightColor(value);
        }
    }

    #endregion

    #region CONSTRUCTORS

    public FolderedAppControl(Context context) : base(context)
    {
    }

    public FolderedAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public FolderedAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
    }

    protected FolderedAppControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
        transfer)
    {
    }

    #endregion

    /// <summary>
    /// Handles only move-out-of-folder here, passing this single app to MoveAppsToNewFolder. The
    /// return keeps the base handler from seeing that item; every other id goes to the base.
    /// </summary>
    protected override void OnMenuItemClick(object sender, EventArgs e)
    {
        PopupMenuItemControl item = (PopupMenuItemControl)sender;

        switch (item.ItemId)
        {
            case Resource.Id.menu_move_out_of_folder:
                MainActivity.AppService.MoveAppsToNewFolder(new List<IAppUniqueInfo> { this });
                return;
        }

        base.OnMenuItemClick(sender, e);
    }

    protected override void SetCustomConfiguration()
    {
        base.SetCustomConfiguration();
        // Lifts the label width limit so the text can use the full row width.
        labelTextView.SetMaxWidth(int.MaxValue);

        // Grid styles stack the label under the icon and scale the tile by a multiplier:
        // MediumGrid uses 2, LargeGrid uses 4, and any other grid style uses 1. For example,
        // LargeGrid gives AppDefaultSize times 4.
        if (MainActivity.LauncherSettings.IsFolderViewStyleGridBased)
        {
            SetTextViewGravity(Android.Content.Res.Orientation.Portrait);
            Orientation = Android.Widget.Orientation.Vertical;

            var columnCount = 1;
            switch (MainActivity.LauncherSettings.SelectedFolderAppsViewStyle)
            {
                case FolderAppsViewStyle.MediumGrid:
                    columnCount = 2;
                    break;
                case FolderAppsViewStyle.LargeGrid:
                    columnCount = 4;
                    break;
            }

            SetAppSize(MainActivity.DeviceConstants.AppDefaultSize * columnCount);
        }
        else
        {
            // List styles keep the landscape text gravity and do not resize the tile.
            SetTextViewGravity(Android.Content.Res.Orientation.Landscape);
        }

        // Only adjusts layout parameters that are already assigned: the width fills the parent and
        // the height wraps the content. With no parameters set, nothing changes.
        var layoutParams = LayoutParameters;
        if (layoutParams != null)
        {
            layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
            layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
            LayoutParameters = layoutParams;
        }
    }

    protected override void OnCheckBoxCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        base.OnCheckBoxCheckedChange(sender, e);
        // The base handles the checkbox first, and then the FolderView is told so it can react to
        // the new checked state.
        FolderView.OnFileCheckedStateChanged(this);
    }

    /// <summary>
    /// Hides a baseline set of items, then unhides some by AppType. A later block can override an
    /// earlier one; for example, a Folder hides move-out-of-folder even when ParentId is set.
    /// </summary>
    public override bool OnLongClick(View v)
    {
        try
        {
            menu = new IconizedMenu(MainActivity, this);
            menu.SetMenuItemClickedEventHandler(OnMenuItemClick);
            menu.Inflate(Resource.Menu.folderApp_menu, PackageName);

            menu.HideMenuItem(Resource.Id.menu_cut);
            menu.HideMenuItem(Resource.Id.menu_paste);
            menu.HideMenuItem(Resource.Id.menu_delete);
            menu.HideMenuItem(Resource.Id.menu_rename);
            menu.HideMenuItem(Resource.Id.menu_appInfo);
            menu.HideMenuItem(Resource.Id.menu_share);
            menu.HideMenuItem(Resource.Id.menu_add_folder_security);
            menu.HideMenuItem(Resource.Id.menu_remove_folder_security);
            menu.HideMenuItem(Resource.Id.menu_remove_from_desktop);

            //tiled apps
            if (MainActivity.AppService.IsAppTiled(this))
            {
                menu.HideMenuItem(Resource.Id.menu_tile_app);
            }

            //lock tiled apps
            if (MainActivity.LauncherSettings.LockTiledApps)
            {
                // Under LockTiledApps the tile item is disabled rather than hidden, so it still
                // shows unless an earlier or later check hides it.
                menu.DisableMenuItem(Resource.Id.menu_tile_app);
            }
            
            //pinned apps
            if (MainActivity.AppService.IsAppPinned(this))
            {
                menu.HideMenuItem(Resource.Id.menu_pin_app);
            }

            //files should not include uninstall button
            if (AppType == AppType.File)
            {
                // Plain files lose the tile, pin, uninstall and change-icon items but regain
                // delete, rename and cut.
                menu.HideMenuItem(Resource.Id.menu_tile_app);
                menu.HideMenuItem(Resource.Id.menu_pin_app);
                menu.HideMenuItem(Resource.Id.menu_uninstall);
                menu.HideMenuItem(Resource.Id.menu_change_icon);
                menu.UnhideMenuItem(Resource.Id.menu_delete);
                menu.UnhideMenuItem(Resource.Id.menu_rename);
                menu.UnhideMenuItem(Resource.Id.menu_cut);
            }

            //shortcuts should not include uninstall button
            if (FileExplorerService.IsShortcut(AppType))
            {
                menu.HideMenuItem(Resource.Id.menu_uninstall);
                menu.HideMenuItem(Resource.Id.menu_change_icon);
                menu.UnhideMenuItem(Resource.Id.menu_remove_from_desktop);
                menu.UnhideMenuItem(Resource.Id.menu_cut);

                // Of the shortcut types, only AppType.Shortcut gets rename back.
                if (AppType == AppType.Shortcut)
                {
                    //but can be renamed
                    menu.UnhideMenuItem(Resource.Id.menu_rename);
                }
            }

            //apps should include uninstall button
            if (AppType == AppType.App)
            {
                menu.UnhideMenuItem(Resource.Id.menu_appInfo);
                menu.UnhideMenuItem(Resource.Id.menu_remove_from_desktop);
                menu.UnhideMenuItem(Resource.Id.menu_cut);
                menu.UnhideMenuItem(Resource.Id.menu_share);
                menu.UnhideMenuItem(Resource.Id.menu_rename);
            }

            // An empty or null ParentId means the app is not inside a parent folder, so there is
            // nothing to move it out of.
            if (string.IsNullOrEmpty(ParentId))
            {
                //not a child folder
                menu.HideMenuItem(Resource.Id.menu_move_out_of_folder);
            }

            if (AppType == AppType.Folder)
            {
                menu.UnhideMenuItem(Resource.Id.menu_delete);
                menu.UnhideMenuItem(Resource.Id.menu_rename);

                menu.HideMenuItem(Resource.Id.menu_move_out_of_folder);
                menu.HideMenuItem(Resource.Id.menu_uninstall);

                // Exactly one security item is unhidden, chosen by IsSecure.
                if (!IsSecure)
                {
                    menu.UnhideMenuItem(Resource.Id.menu_add_folder_security);
                }
                
                if (IsSecure)
                {
                    menu.UnhideMenuItem(Resource.Id.menu_remove_folder_security);
                }

                // Paste appears only when the clipboard content qualifies for pasting into a
                // desktop folder.
                if (MainActivity.LauncherClipboardService.IsDataWorthyOfPastingInsideDesktopFolder())
                {
                    menu.UnhideMenuItem(Resource.Id.menu_paste);
                }
            }

            //show change icon
            if (FileExplorerService.IsFolder(AppType))
            {
                // Any folder type may change its icon unless IconResource marks it as a special
                // system folder.
                if (!FileExplorerService.IsASpecialSystemFolder(AppType, IconResource))
                {
                    menu.UnhideMenuItem(Resource.Id.menu_change_icon);
                }
            }

            menu.Show();
            SafelyStartDragAndDrop();
        }
        catch
        {
            //show nothing
        }

        return true;
    }

    protected override DesktopAffiliation GetDesktopAffiliation()
    {
        // Takes the affiliation from the FolderView's shell, so FolderView must be set when this
        // is called.
        return FolderView.Shell.MyDesktopAffiliation;
    }

    /// <summary>
    /// A drop of a control onto one with the same PackageName returns false, so an item cannot be
    /// dropped on itself. Other drops inside a file explorer are delegated to the FolderView. Every
    /// other drag action, and any drop outside a file explorer, goes to the base.
    /// </summary>
    public override bool OnDragEvent(DragEvent e)
    {
        if (e.Action == DragAction.Drop)
        {
            if (e.LocalState.JavaCast<View>() is FolderedAppControl localState &&
                localState.PackageName == PackageName)
            {
                return false;
            }

            if (IsInsideFileExplorer)
            {
                return FolderView.OnDragEvent(e);
            }
        }

        return base.OnDragEvent(e);
    }

    /// <summary>
    /// Inside a file explorer, the folder opens within the FolderView. Otherwise the base opens it
    /// as a desktop folder view.
    /// </summary>
    protected override void LaunchFolderView()
    {
        if (IsInsideFileExplorer)
        {
            FolderView.OnFolderClicked(this);
        }
        else
            base.LaunchFolderView();
    }

    /// <summary>
    /// Follows the same double-click threshold and focus hand-off as
    /// FileExplorerAppControl.OnClick, but uses this class's own clickTime field.
    /// </summary>
    public override void OnClick(View v)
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
                    BaseUtilities.OnFocusChange(BaseUtilities.InFocusView, new View.FocusChangeEventArgs(false),
                        true);
                    BaseUtilities.OnFocusChange(this, new View.FocusChangeEventArgs(true), true);
                }
            }
        }
    }

    /// <summary>
    /// Runs the base click action first and only then closes the shell when CloseFolderOnAppOpen is
    /// set. A failure while closing, for example with no FolderView set, is swallowed.
    /// </summary>
    private void ExecuteOnDoubleClick(View v)
    {
        base.OnClick(v);
        try
        {
            if (MainActivity.LauncherSettings.CloseFolderOnAppOpen)
            {
                FolderView.Shell.CloseView();
            }
        }
        catch
        {
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Drops the reference to the hosting FolderView on dispose.
            FolderView = null;
        }

        base.Dispose(disposing);
    }
}
