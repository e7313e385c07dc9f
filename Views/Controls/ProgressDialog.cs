/*
 * Shows a dialog fragment with a title, a message from a string resource, and a progress bar with
 * a fixed maximum, plus an optional stop button. The stop button is hidden when no cancel callback
 * is given; pressing it runs the callback and then dismisses the dialog. UpdateProgress writes to
 * the bar only after the view exists and before the dialog is dismissed, so calls outside that
 * window are ignored. OnDismiss detaches the button, releases the views and sets isDismissed,
 * after which Dismiss does nothing.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class ProgressDialog : LauncherDialogBase
	{
		ScrollView progressDialogView;
		ProgressBar progressDialogProgressBar;
		bool isDismissed = false;
		IconizedButton stopProgressButton;
		readonly string title;
		readonly int messageResource;
		Action cancelCallback;
		/// <summary>
		/// This sets the bar's Max, and progress values use the same units. For example, maxValue
		/// 200 with progress 50 fills a quarter of the bar.
		/// </summary>
		readonly int maxValue;

		public ProgressDialog()
		{ }

		// !!Important, required when MAUI application runs on Android
		protected ProgressDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public ProgressDialog(string title, int messageResource, int maxValue, Action cancelCallback)
		{
			this.title = title;
			this.messageResource = messageResource;
			this.cancelCallback = cancelCallback;
			this.maxValue = maxValue;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			// The inflater that is passed in is replaced by one taken from the main activity
			// instance.
			inflater = (LayoutInflater)MainActivityBase.MainActivityInstance.GetSystemService(Context.LayoutInflaterService);

			progressDialogView = (ScrollView)inflater.Inflate(Resource.Layout.ProgressDialog, container, false);

			var progressDialogTitle = progressDialogView.FindViewById<TextView>(Resource.Id.progressDialogTitle);
			// A null or empty title keeps the layout's default title text.
			if (!string.IsNullOrEmpty(title))
			{
				progressDialogTitle.Text = title;
			}

			var progressText = progressDialogView.FindViewById<TextView>(Resource.Id.dialogMessage);
			progressText.Text = MainActivity.GetString(messageResource);

			progressDialogProgressBar = progressDialogView.FindViewById<ProgressBar>(Resource.Id.progressDialogProgressBar);
			progressDialogProgressBar.Max = maxValue;

			stopProgressButton = progressDialogView.FindViewById<IconizedButton>(Resource.Id.stop_button);
			stopProgressButton.Click += StopProgressButton_Click;

			if (cancelCallback == null)
			{
				stopProgressButton.Visibility = ViewStates.Gone;
			}

			var rLayout = progressDialogView.FindViewById<RelativeLayout>(Resource.Id.progressDialogLayout);

			// In legacy mode the radius is 0, which gives square corners.
			var radius = 
				MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.WideRadius;

			rLayout.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColor, radius, ThemeUtilities.OutlineColor1);
			
			return progressDialogView;
		}

		/// <summary>
		/// The callback runs before Dismiss, so the caller is told to stop while the dialog is
		/// still showing.
		/// </summary>
		private void StopProgressButton_Click(object sender, EventArgs e)
		{
			cancelCallback?.Invoke();
			Dismiss();
		}

		public void UpdateProgress(int progress)
		{
			if (!isDismissed && progressDialogProgressBar != null)
			{
				progressDialogProgressBar.Progress = progress;
			}
		}

		/// <summary>
		/// After OnDismiss has set isDismissed, further calls do nothing. Exceptions from the base
		/// Dismiss are swallowed.
		/// </summary>
		public override void Dismiss()
		{
			try
			{
				if (!isDismissed)
				{
					base.Dismiss();
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// The button handler is detached and the callback cleared here, so a late click or a
		/// second dismiss cannot invoke the callback again.
		/// </summary>
		public override void OnDismiss(IDialogInterface dialog)
		{
			stopProgressButton.Click -= StopProgressButton_Click;
			stopProgressButton?.Dispose();
			stopProgressButton = null;

			cancelCallback = null;

			progressDialogView?.Dispose();
			progressDialogView = null;

			// Because isDismissed is set here rather than in Dismiss, UpdateProgress stops writing
			// only once the dialog has actually closed.
			isDismissed = true;

			OnDestroyView();
		}
	}
}
