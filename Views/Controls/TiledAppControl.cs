/*
 * Tile control for pinned apps in a grid. It sizes itself from the launcher settings, applies the
 * tile background and label styling, and builds a long-press context menu whose items are hidden
 * or disabled according to lock, pin, desktop and app-type state. SetCustomConfiguration sets up
 * the layout, listeners and sizes, using the dimensions that GetSizeOfTile supplies. Menu choices
 * for unpinning and moving up go to the app service, other choices go to the base handler, and
 * drops onto the tile are also handed to the app service.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Utility;
using static Android.Views.View;
using RelativeLayout = Android.Widget.RelativeLayout;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class TiledAppControl : DesktopAppControlBase, ITiledAppControl
    {
        public TiledAppControl(Context context) : base(context)
        {
        }

        public TiledAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TiledAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected TiledAppControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Hides the base static method of the same name. Width comes from the settings. With the
        /// label hidden the tile is square; otherwise its height is at least the device tile
        /// height. For example, width 80 with tile height 100 gives 80x100, and width 120 gives
        /// 120x120.
        /// </summary>
        public new static Point GetSizeOfTile(MainActivityBase mainActivity)
        {
            var launcherSettings = mainActivity.LauncherSettings;
            var width = launcherSettings.GetTileWidth();
            int height = launcherSettings.HidePinnedAppsLabel ? width : Math.Max(width, mainActivity.DeviceConstants.TileControlTileHeight);
            return new Point(width, height);
        }

        protected override void SetCustomConfiguration()
        {
            bool hidePinnedAppsLabel = MainActivity.LauncherSettings.HidePinnedAppsLabel;
            this.Orientation = Orientation.Vertical;
            this.SetBackgroundResource(Resource.Drawable.rounded_rectangle);
            this.SetTileBackgroundColor();
            var textOuterHorizontalPadding = MainActivity.DeviceConstants.TinyMargin;

            // With labels hidden, the label view is set to Gone rather than Invisible, so it takes
            // no space in the layout.
            if (hidePinnedAppsLabel)
            {
                this.labelTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                // Label text stays on one line and is cut off with an ellipsis at the end instead
                // of wrapping; the TinyMargin padding keeps it away from the tile edges.
                this.labelTextView.SetHorizontallyScrolling(true);
                this.labelTextView.SetPaddingRelative(textOuterHorizontalPadding, 0, textOuterHorizontalPadding, 0);
                this.labelTextView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
            }

            var size = GetSizeOfTile(this.MainActivity);
            var defaultWidgetLayoutParamaters = new ViewGroup.LayoutParams(size.X, size.Y);
            // The size is wrapped in GridLayout parameters, so the tile is expected to sit inside
            // a GridLayout parent.
            var relativeLayoutParamaters = new GridLayout.LayoutParams(defaultWidgetLayoutParamaters);
            // Windows 11 mode packs tiles with no margin; every other mode leaves TinyMargin on
            // all four sides.
            var margin = MainActivity.LauncherSettings.IsWindows11Mode ? 0 : MainActivity.DeviceConstants.TinyMargin;
            relativeLayoutParamaters.SetMargins(margin, margin, margin, margin);
            this.LayoutParameters = relativeLayoutParamaters;
            this.SetGravity(GravityFlags.Center);
            this.RequestLayout();
            // This control is its own click and long-click listener; OnLongClick below builds the
            // menu.
            this.SetOnLongClickListener(this);
            this.SetOnClickListener(this);
            this.SetAppLabelSize(MainActivity.LauncherSettings.StartPanelAppLabelSize);
            this.SetAppSize(MainActivity.LauncherSettings.StartPanelAppSize);
        }

        public override bool ShowPressEffect => false;

        /// <summary>
        /// Falls back to the theme tile colour when no colour is given. Windows 11 mode always
        /// replaces it with transparent, and legacy Windows 10 mode uses square corners (radius 0).
        /// </summary>
        public void SetTileBackgroundColor(Android.Graphics.Color? tileColor = null)
        {
            tileColor ??= ThemeUtilities.TileColor;

            if (this.MainActivity.LauncherSettings.IsWindows11Mode)
            {
                tileColor = Android.Graphics.Color.Transparent;
            }

            int radius = MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.NarrowRadius;
            this.SetRoundedViewColorAndRadius(tileColor, radius);
        }

        /// <summary>
        /// Handles the two tile-specific menu items and returns early; any other item id is passed
        /// to the base handler.
        /// </summary>
        protected override void OnMenuItemClick(object sender, EventArgs e)
        {
            var menuItem = (PopupMenuItemControl)sender;

            switch (menuItem.ItemId)
            {
                case Resource.Id.menu_untile_app:
                    this.MainActivity.AppService.UnpinApps(new[] { this });
                    return;
                case Resource.Id.tile_menu_movePositionUp:
                    this.MainActivity.AppService.MovePinnedAppUp(this);
                    return;
            }

            base.OnMenuItemClick(sender, e);
        }

        /// <summary>
        /// Recently used entries get the base menu. For other tiles the tile_menu is built fresh on
        /// each long press and then pruned: pin is hidden when the app service reports the app
        /// pinned, the desktop add and go-to items depend on desktop presence, rename is hidden
        /// when labels are hidden, and folder or shortcut tiles lose app-only actions. Exceptions
        /// are swallowed and true is always returned, so the long press is consumed.
        /// </summary>
        public override bool OnLongClick(View v)
        {
            try
            {
                if (this.IsRecentlyUsedApp)
                {
                    return base.OnLongClick(v);
                }

                menu = new(this.MainActivity, this);
                menu.SetMenuItemClickedEventHandler(this.OnMenuItemClick);
                menu.Inflate(Resource.Menu.tile_menu, this.PackageName);

                if (MainActivity.LauncherSettings.LockTiledApps)
                {
                    menu.DisableMenuItem(Resource.Id.menu_untile_app);
                }

                if (MainActivity.AppService.IsAppPinned(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_pin_app);
                }

                if (MainActivity.AppService.IsAppOnDesktop(this))
                {
                    menu.HideMenuItem(Resource.Id.menu_add_to_desktop);
                }
                else
                {
                    menu.HideMenuItem(Resource.Id.menu_go_to_desktop_location);
                }

                if (MainActivity.LauncherSettings.HidePinnedAppsLabel)
                {
                    menu.HideMenuItem(Resource.Id.menu_rename);
                }

                if (this.AppType == AppType.Folder || FileExplorer.FileExplorerService.IsShortcut(this.AppType))
                {
                    menu.HideMenuItem(Resource.Id.menu_add_to_desktop);
                    menu.HideMenuItem(Resource.Id.menu_hideAway);
                    menu.HideMenuItem(Resource.Id.menu_uninstall);
                    menu.HideMenuItem(Resource.Id.menu_appInfo);
                    menu.HideMenuItem(Resource.Id.menu_change_icon);
                    menu.HideMenuItem(Resource.Id.menu_share);
                }

                // Runs after the folder and shortcut block, so that change icon, which that block
                // hid, is shown again for folders that are not special system folders.
                if (FileExplorer.FileExplorerService.IsFolder(this.AppType)
                    && !FileExplorer.FileExplorerService.IsASpecialSystemFolder(this.AppType, this.IconResource))
                {
                    menu.UnhideMenuItem(Resource.Id.menu_change_icon);
                }

                menu.Show();
                // The drag starts right after the menu is shown, so one long press both opens the
                // menu and begins a drag.
                this.SafelyStartDragAndDrop();
            }
            catch
            { }

            return true;
        }

        /// <summary>
        /// Only drops are handled here, by the app service with this tile as the target; every
        /// other drag phase goes to the base handler.
        /// </summary>
        public override bool OnDragEvent(DragEvent e)
        {
            if (e.Action == DragAction.Drop)
            {
                return this.MainActivity.AppService.HandleViewDropForPinnedAppControl(e, this);
            }
            else
            {
                return base.OnDragEvent(e);
            }
        }
    }
}
