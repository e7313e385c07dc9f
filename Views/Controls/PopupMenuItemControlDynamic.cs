/*
 * Draws a popup menu row like PopupMenuItemControl, but its icon is an image drawable and its text
 * is the label alone, with no shortcut suffix. The row inflates its layout into itself, and a
 * click plays a press effect before raising the single handler set through SetClickedEventHandler,
 * with this control as the sender. ShortcutPackage and ShortcutId are stored for callers and are
 * not read anywhere in this class.
 */
using System;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class PopupMenuItemControlDynamic : LinearLayout
	{
		private event EventHandler MenuItemClicked;

		private ImageView menuIcon;
		private TextView menuLabel;
		private string label;

		public string ShortcutPackage { get; set; }

		public string ShortcutId { get; set; }

		public string Label
		{
			set
			{
				label = value;
				menuLabel.Text = GetLabelText();
			}
		}

		/// <summary>
		/// The value goes straight to the ImageView, so passing null clears the icon.
		/// </summary>
		public Drawable Icon
		{
			set
			{
				menuIcon.SetImageDrawable(value);
			}
		}

		public int ItemId { get; set; }

		public PopupMenuItemControlDynamic(MainActivityBase context) : base(context)
		{
			DrawViews(context);
		}

		public PopupMenuItemControlDynamic(MainActivityBase context, IAttributeSet attrs) : base(context, attrs)
		{
			DrawViews(context);
		}

		public PopupMenuItemControlDynamic(MainActivityBase context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			DrawViews(context);
		}

		// !!Important, required when MAUI application runs on Android
		protected PopupMenuItemControlDynamic(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>
		/// The layout is inflated with this control as its root, so FindViewById on this finds the
		/// image and label children.
		/// </summary>
		private void DrawViews(MainActivityBase context)
		{
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

			inflater.Inflate(Resource.Layout.PopupMenuItemControlDynamic, this);

			menuIcon = FindViewById<ImageView>(Resource.Id.menuIconDrawable);

			menuLabel = FindViewById<TextView>(Resource.Id.menuLabel);

			BaseUtilities.ConfigureAsyncButtonHandlers(this, OnPopupMenuItemControlClickAsync);
		}

		private string GetLabelText()
		{
			var labelText = !string.IsNullOrEmpty(label) 
				? label : string.Empty;

			return labelText;
		}

		/// <summary>
		/// The handler is assigned rather than added, so a second call replaces the first handler.
		/// </summary>
		public void SetClickedEventHandler(EventHandler clickHandler)
		{
			MenuItemClicked = clickHandler;
		}

		/// <summary>
		/// The press effect is awaited before the handler is raised, so the handler runs only after
		/// the visual feedback finishes.
		/// </summary>
		private async void OnPopupMenuItemControlClickAsync(object sender, EventArgs e)
		{
			var button = (View)sender;

			await BaseUtilities.ShowPressEffectAsync(button);

			MenuItemClicked?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Only the label is dimmed here, because the drawable icon has no text colour. The click
		/// handler stays attached.
		/// </summary>
		internal void Disable()
		{
			menuLabel.SetTextColor(ThemeUtilities.MyDullTextColor);
		}

		private bool isDisposed;

		/// <summary>
		/// Repeat calls return early. Handlers are detached and child views disposed only when
		/// disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed) return;

			if (disposing)
			{
				BaseUtilities.RemoveButtonHandlers(this, OnPopupMenuItemControlClickAsync);

				MenuItemClicked = null;

				menuIcon.Dispose();
				menuIcon = null;

				menuLabel.Dispose();
				menuLabel = null;
			}

			isDisposed = true;
			base.Dispose(disposing);
		}
	}
}
