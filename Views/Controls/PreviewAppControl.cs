/*
 * Shows an app as a full-width row with a horizontal label and a checkbox, built on
 * DemoAppControl. Initialize loads the app through the base class, then puts a supplied bitmap on
 * the icon and sets whether the checkbox is shown. A plain click does nothing. A long press shows
 * a menu unless HideContextMenu is set.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Content;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Android.Graphics;
using Android.Content.Res;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class PreviewAppControl : DemoAppControl
	{
		public bool HideContextMenu { get; set; }

		public PreviewAppControl(Context context) : base(context)
		{
		}

		public PreviewAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PreviewAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		// !!Important, required when MAUI application runs on Android
		protected PreviewAppControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>
		/// The base configuration runs first, so the width limit, gravity, layout params and
		/// checkbox settings here override whatever it set.
		/// </summary>
		protected override void SetCustomConfiguration()
		{
			base.SetCustomConfiguration();

			// Int32.MaxValue removes the label's width cap, so the text can use the whole row.
			labelTextView.SetMaxWidth(System.Int32.MaxValue);
			SetTextViewGravity(Android.Content.Res.Orientation.Landscape);
			LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			SetCheckBoxVisibility(true);
		}

		public void Initialize(App app, Bitmap bitmapIcon, bool showCheckbox)
		{
			// The given bitmap is set after this call, so it replaces the image the base
			// Initialize loaded.
			Initialize(app, loadImage: true);

			IconView.SetImageBitmap(bitmapIcon);

			SetCheckBoxVisibility(showCheckbox);
		}

		public override bool OnLongClick(View v)
		{
			// Returning true here still consumes the long press, so nothing else reacts to it
			// while the menu is suppressed.
			if (HideContextMenu) return true;

			menu = new IconizedMenu(MainActivity, this);

			menu.SetMenuItemClickedEventHandler(new EventHandler(OnMenuItemClick));

			try
			{
				menu.Inflate(Resource.Menu.customAppIcons_menu);

				// The go-to-desktop-location item is shown only when the app service finds this
				// app on the desktop.
				if(!MainActivity.AppService.IsAppOnDesktop(this))
				{
					menu.HideMenuItem(Resource.Id.menu_go_to_desktop_location);
				}

				menu.Show();

			}
			catch (Exception)
			{
			}

			return true;
		}

		public override void OnClick(View v)
		{
			// Do nothing
		}

		protected override void OnCheckBoxCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			base.OnCheckBoxCheckedChange(sender, e);
		}
	}
}
