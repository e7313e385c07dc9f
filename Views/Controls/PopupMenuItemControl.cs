/*
 * Draws a single popup menu row: a font-glyph icon beside a label, which may be followed by
 * shortcut text. The row inflates its layout into itself on construction. A click plays a press
 * effect and then raises the one handler set through SetClickedEventHandler, with this control as
 * the sender. The Label and Shortcut setters each rebuild the shown text from both stored values,
 * so they can be set in any order, but only after construction has found the views.
 */
using System;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class PopupMenuItemControl : LinearLayout
	{
		/// <summary>
		/// This holds at most one handler, because SetClickedEventHandler assigns the field rather
		/// than adding to it.
		/// </summary>
		private event EventHandler MenuItemClicked;

		private CustomFontTextView menuIcon;
		private TextView menuLabel;
		private string label;
		private string shortcut;

		public string Label
		{
			set
			{
				label = value;
				menuLabel.Text = GetLabelText();
			}
		}

		public string Shortcut
		{
			set
			{
				shortcut = value;
				menuLabel.Text = GetLabelText();
			}
		}

		/// <summary>
		/// A null or empty value leaves the glyph that came from the layout unchanged.
		/// </summary>
		public string Icon
		{
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					menuIcon.Text = value;
				}
			}
		}

		public int ItemId { get; set; }

		public PopupMenuItemControl(MainActivityBase context) : base(context)
		{
			DrawViews(context);
		}

		public PopupMenuItemControl(MainActivityBase context, IAttributeSet attrs) : base(context, attrs)
		{
			DrawViews(context);
		}

		public PopupMenuItemControl(MainActivityBase context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			DrawViews(context);
		}

		// !!Important, required when MAUI application runs on Android
		protected PopupMenuItemControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>
		/// The layout is inflated with this control as its root, so its views become children of
		/// this control and FindViewById on this finds them.
		/// </summary>
		private void DrawViews(MainActivityBase context)
		{
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

			inflater.Inflate(Resource.Layout.PopupMenuItemControl, this);

			menuIcon = FindViewById<CustomFontTextView>(Resource.Id.menuIcon);

			menuLabel = FindViewById<TextView>(Resource.Id.menuLabel);

			BaseUtilities.ConfigureAsyncButtonHandlers(this, OnPopupMenuItemControlClickAsync);
		}

		/// <summary>
		/// For example, label "Copy" with shortcut "Ctrl+C" gives "Copy Ctrl+C". An empty label
		/// with that shortcut gives " Ctrl+C", with a leading space.
		/// </summary>
		private string GetLabelText()
		{
			var labelText = !string.IsNullOrEmpty(label) 
				? label : string.Empty;

			var shortcutText = !string.IsNullOrEmpty(shortcut) 
				? " " + shortcut : string.Empty;

			return labelText + shortcutText;
		}

		public void SetClickedEventHandler(EventHandler clickHandler)
		{
			MenuItemClicked = clickHandler;
		}

		/// <summary>
		/// The handler is raised with this control as the sender, which is what PinnedAppControl
		/// casts in order to read ItemId.
		/// </summary>
		private async void OnPopupMenuItemControlClickAsync(object sender, EventArgs e)
		{
			var button = (View)sender;

			await BaseUtilities.ShowPressEffectAsync(button);

			MenuItemClicked?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// This only dims the text colours and leaves the click handler attached.
		/// </summary>
		internal void Disable()
		{
			menuLabel.SetTextColor(ThemeUtilities.MyDullTextColor);
			menuIcon.SetTextColor(ThemeUtilities.MyDullTextColor);
		}

		private bool isDisposed;

		/// <summary>
		/// The isDisposed guard turns repeat calls into no-ops. Handlers are detached and child
		/// views released only on the disposing path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed) return;

			if (disposing)
			{
				BaseUtilities.RemoveButtonHandlers(this, OnPopupMenuItemControlClickAsync);

				MenuItemClicked = null;

				menuIcon?.Dispose();
				menuIcon = null;

				menuLabel?.Dispose();
				menuLabel = null;
			}

			isDisposed = true;
			base.Dispose(disposing);
		}
	}
}
