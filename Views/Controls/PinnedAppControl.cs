/*
 * Shows a pinned app as a square taskbar button sized from the taskbar thickness, with its label
 * hidden, and builds a context menu on long press whose items depend on the app's type and state.
 * Setup runs through the base class's SetCustomConfiguration hook, which sizes the view and
 * registers this control as its own click and long-click listener. The unpin and move-left menu
 * choices go to the shared app service, and every other choice falls through to the base class
 * handler. Drops onto the control are also routed to the app service, while other drag actions go
 * to the base class.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class PinnedAppControl : DesktopAppControlBase, IPinnedAppControl
	{
		public PinnedAppControl(Context context) : base(context) { }

		public PinnedAppControl(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public PinnedAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		// !!Important, required when MAUI application runs on Android
		protected PinnedAppControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected override void SetCustomConfiguration()
		{
			labelTextView.Visibility = ViewStates.Gone;
			SetPinnedAppSize();
			RequestLayout();
			SetOnLongClickListener(this);
			SetOnClickListener(this);
		}

		/// <summary>
		/// The icon is scaled by the ratio of the taskbar thickness to the device's reference
		/// button size. For example, with thickness 60, ButtonSize 48 and PinnedAppSize 32, the
		/// ratio is 1.25 and the icon is 40. The float cast matters: without it, integer division
		/// gives 60/48 = 1 and the icon stays at 32.
		/// </summary>
		public void SetPinnedAppSize()
		{
			var size = MainActivity.LauncherSettings.TaskbarThickness;

			var ratio = (float)size / MainActivity.DeviceConstants.ButtonSize;

			var iconSize = (int)(ratio * MainActivity.DeviceConstants.PinnedAppSize);

			// This cast requires the control's parent to be a LinearLayout, because any other
			// layout params type throws here.
			LinearLayout.LayoutParams params1 = (LinearLayout.LayoutParams)LayoutParameters;

			params1.Width = size;
			params1.Height = size;

			var margin = 0;
			params1.SetMargins(margin, margin, margin, margin);

			// The edited params object is assigned back so that the view applies the new size and
			// margins.
			LayoutParameters = params1;

			SetAppSize(iconSize);

			// The inner layout's margins are also zeroed, so the icon fills the square without
			// extra padding.
			params1 = (LinearLayout.LayoutParams)AppControlLayout.LayoutParameters;

			params1.SetMargins(margin, margin, margin, margin);

			AppControlLayout.LayoutParameters = params1;
		}

		/// <summary>
		/// A new menu is built on every long press. Its click handler is attached before the menu
		/// is inflated, so that any item shown can reach it.
		/// </summary>
		public override bool OnLongClick(View v)
		{
			menu = new IconizedMenu(MainActivity, this);

			menu.SetMenuItemClickedEventHandler(new EventHandler(
				(sender, e) =>
				{
					var popupMenuItemControl = (PopupMenuItemControl)sender;

					var id = popupMenuItemControl.ItemId;

					if (id == Resource.Id.menu_unpin_app)
					{
						MainActivity.AppService.UnpinApps([this], true);
					}
					else if (id == Resource.Id.menu_movePositionLeft)
					{
						MainActivity.AppService.MovePinnedAppUp(this, true);
					}
					else
					{
						base.OnMenuItemClick(sender, e);
					}
				}));

			try
			{
				menu.Inflate(Resource.Menu.pinnedApp_menu, PackageName);

				// Folders and shortcuts lose the uninstall and change-icon items.
				if (AppType == AppType.Folder || FileExplorerService.IsShortcut(AppType)) 
				{
					menu.HideMenuItem(Resource.Id.menu_uninstall);
					menu.HideMenuItem(Resource.Id.menu_change_icon);
				}

				// This check runs after the hide above, so a folder that is not a special system
				// folder gets the change-icon item back.
				if (FileExplorerService.IsFolder(AppType))
				{
					if(!FileExplorerService.IsASpecialSystemFolder(AppType, IconResource))
					{
						menu.UnhideMenuItem(Resource.Id.menu_change_icon);
					}
				}

				// This item is hidden by default and shown only for recently used apps, which also
				// lose the move-left and unpin items.
				menu.HideMenuItem(Resource.Id.menu_removeRecentApp);

				if (IsRecentlyUsedApp)
				{
					menu.UnhideMenuItem(Resource.Id.menu_removeRecentApp);

					menu.HideMenuItem(Resource.Id.menu_movePositionLeft);

					menu.HideMenuItem(Resource.Id.menu_unpin_app);
				}

				if (MainActivity.AppService.IsAppTiled(this))
				{
					menu.HideMenuItem(Resource.Id.menu_tile_app);
				}

				// When tiled apps are locked, the tile item stays visible but is disabled rather
				// than hidden.
				if (MainActivity.LauncherSettings.LockTiledApps)
				{
					menu.DisableMenuItem(Resource.Id.menu_tile_app);
				}

				menu.HideMenuItem(Resource.Id.menu_add_to_desktop);

				menu.HideMenuItem(Resource.Id.menu_go_to_desktop_location);

				menu.Show();

				// Dragging starts right after the menu is shown, from the same long press.
				SafelyStartDragAndDrop();

			}
			catch (Exception)
			{
			}

			// Every path returns true, including after an exception is swallowed, so the long
			// press is always consumed.
			return true;
		}

		public override bool OnDragEvent(DragEvent e)
		{
			if (e.Action == DragAction.Drop)
			{
				return MainActivity.AppService.HandleViewDropForPinnedAppControl(e, this, true);
			}
			else
			{
				return base.OnDragEvent(e);
			}
		}

	}
}
