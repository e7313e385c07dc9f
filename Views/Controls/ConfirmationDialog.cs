/*
 * Shows a confirmation dialog fragment whose title, message and button texts come from the
 * constructor; empty strings leave the layout's own texts. OK runs the confirmation callback and
 * Cancel runs the cancel callback. Each clears the cancel callback before dismissing, so the call
 * in OnDestroyView fires only when the dialog is closed some other way. Without a confirmation
 * callback, the Cancel button is hidden.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;
using AndroidX.AppCompat.App;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class ConfirmationDialog : LauncherDialogBase
	{
		private ScrollView confirmationDialogView;
		private IconizedButton cancelButton;
		private IconizedButton okButton;

		/// <summary>
		/// Leaves every text and callback null, so the layout's default texts show and only the OK
		/// button appears.
		/// </summary>
		public ConfirmationDialog() { }

		protected ConfirmationDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		private readonly string title;
		private readonly string message;
		private readonly string okButtonText;
		private readonly string cancelButtonText;
		private Action confirmationCallback;
		private Action cancelCallback;

		public ConfirmationDialog(string title, string message, string okButtonText, string cancelButtonText, Action confirmationCallback, Action cancelCallback)
		{
			this.title = title;
			this.message = message;
			this.okButtonText = okButtonText;
			this.cancelButtonText = cancelButtonText;
			this.confirmationCallback = confirmationCallback;
			this.cancelCallback = cancelCallback;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			try
			{
				// The view is not attached to the container here; the fragment framework attaches
				// the returned view.
				confirmationDialogView = (ScrollView)inflater.Inflate(Resource.Layout.ConfirmationDialog, container, false);

				TextView titleView = confirmationDialogView.FindViewById<TextView>(Resource.Id.dialogTitle);
				if (!string.IsNullOrEmpty(title))
				{
					titleView.Text = title;
				}

				TextView messageView = confirmationDialogView.FindViewById<TextView>(Resource.Id.dialogMessage);
				if (!string.IsNullOrEmpty(message))
				{
					messageView.Text = message;
				}

				cancelButton = confirmationDialogView.FindViewById<IconizedButton>(Resource.Id.cancel_button);
				if (!string.IsNullOrEmpty(cancelButtonText))
				{
					cancelButton.ButtonText = cancelButtonText;
				}

				okButton = confirmationDialogView.FindViewById<IconizedButton>(Resource.Id.ok_button);
				if (!string.IsNullOrEmpty(okButtonText))
				{
					okButton.ButtonText = okButtonText;
				}

				// OnDestroyView removes these handlers using the same methods.
				BaseUtilities.ConfigureAsyncButtonHandlers(cancelButton, CancelButton_Click);
				BaseUtilities.ConfigureAsyncButtonHandlers(okButton, OkButton_Click);

				if (confirmationCallback == null)
				{
					cancelButton.Visibility = ViewStates.Gone;
				}

				RelativeLayout mainLayout = confirmationDialogView.FindViewById<RelativeLayout>(Resource.Id.mainDialogLayout);
				int radius = MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.WideRadius;
				BaseUtilities.SetRoundedViewColorAndRadius(mainLayout, ThemeUtilities.WindowColor, radius, ThemeUtilities.OutlineColor1);

				return confirmationDialogView;
			}
			catch
			{
				// Any failure during setup leaves the fragment with no view.
				return null;
			}
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			confirmationCallback?.Invoke();
			// Cleared before Dismiss so OnDestroyView does not also report a cancel.
			cancelCallback = null;
			Dismiss();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			cancelCallback?.Invoke();
			// Cleared so the cancel callback runs once, not a second time from OnDestroyView.
			cancelCallback = null;
			Dismiss();
		}

		/// <summary>
		/// cancelCallback runs here too, so it fires when the dialog is closed without OK or
		/// Cancel being chosen.
		/// </summary>
		public override void OnDestroyView()
		{
			cancelCallback?.Invoke();
			// After the pending cancel callback runs, the handlers are detached and the views and
			// callbacks released, so a later call has nothing left to run.
			BaseUtilities.RemoveButtonHandlers(cancelButton, CancelButton_Click);
			BaseUtilities.RemoveButtonHandlers(okButton, OkButton_Click);

			cancelButton?.Dispose();
			okButton?.Dispose();
			confirmationCallback = null;
			cancelCallback = null;
			confirmationDialogView?.Dispose();
			confirmationDialogView = null;
			base.OnDestroyView();
		}
	}
}
