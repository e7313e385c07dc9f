/*
 * Provides the search section of the launcher's personalization pane. DrawViews inflates the
 * search layout into this view, and InitializeView then looks up its three switches and two
 * buttons, so the layout must already be inflated when InitializeView runs. Each switch starts
 * from a value in MainActivity.LauncherSettings and writes its new state back there through an
 * Update method whenever it is toggled. The two buttons clear the search history or resize the
 * search dialog. Closing the view disposes it, which detaches every handler before the widgets are
 * released.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views
{
	public class PersonalizeSearchSettings : PersonalizeSettingsBase
	{
		/// <summary>
		/// Widget references are filled by InitializeView from the inflated layout and released in
		/// Dispose.
		/// </summary>
		private IconizedSwitch keepQueryTextSwitch;
		private IconizedSwitch showSuggestionsSwitch;
		private IconizedSwitch showSearchHistorySwitch;
		private IconizedButton resizeSearchButton;
		private IconizedButton clearSearchHistoryButton;
		private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeSearchSettings).Name;

		public PersonalizeSearchSettings(Context context) : base(context)
		{
		}

		public PersonalizeSearchSettings(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PersonalizeSearchSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		/// <summary>
		/// Runtime constructor used when wrapping an existing Java object; transfer states who owns
		/// the JNI handle.
		/// </summary>
		protected PersonalizeSearchSettings(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override void DrawViews(Context context)
		{
			base.DrawViews(context);
			LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			// Passing this as the root attaches the layout's children to this view, which is why
			// FindViewById on this finds them later.
			layoutInflater.Inflate(Resource.Layout.personalize_search_pane, this);
			LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
			Orientation = Orientation.Vertical;
		}

		protected override void InitializeView()
		{
			Log.Info(TAG, $"Inside InitializeView");

			keepQueryTextSwitch = FindViewById<IconizedSwitch>(Resource.Id.keepQueryTextSwitch);
			// Checked is set before the handler is attached, so the initial value does not trigger
			// a settings write.
			keepQueryTextSwitch.Checked = MainActivity.LauncherSettings.KeepQueryText;
			keepQueryTextSwitch.CheckedChange += KeepQueryTextSwitch_CheckedChange;

			showSuggestionsSwitch = FindViewById<IconizedSwitch>(Resource.Id.showSuggestionsSwitch);
			// The show switches are the inverse of hide settings: HideSuggestions true leaves this
			// switch off.
			showSuggestionsSwitch.Checked = !MainActivity.LauncherSettings.HideSuggestions;
			showSuggestionsSwitch.CheckedChange += ShowSuggestionsSwitch_CheckedChange;

			showSearchHistorySwitch = FindViewById<IconizedSwitch>(Resource.Id.showSearchHistorySwitch);
			showSearchHistorySwitch.Checked = !MainActivity.LauncherSettings.HideSearchHistory;
			showSearchHistorySwitch.CheckedChange += ShowSearchHistorySwitch_CheckedChange;

			resizeSearchButton = FindViewById<IconizedButton>(Resource.Id.resizeSearchButton);
			// Clicks go through the BaseUtilities helper; Dispose detaches them with
			// RemoveButtonHandlers using the same method.
			BaseUtilities.ConfigureAsyncButtonHandlers(resizeSearchButton, ResizeSearchButton_Click);

			clearSearchHistoryButton = FindViewById<IconizedButton>(Resource.Id.clearSearchHistoryButton);
			BaseUtilities.ConfigureAsyncButtonHandlers(clearSearchHistoryButton, ClearSearchHistoryButton_Click);
		}

		private void ClearSearchHistoryButton_Click(object sender, EventArgs e)
		{
			// ClearSearchHistory returns a bool that picks the toast text: true gives the cleared
			// message, false the not-cleared one.
			var messageId = this.MainActivity.LauncherAgnosticSettings.ClearSearchHistory(null) ? Resource.String.search_history_cleared : Resource.String.search_history_not_cleared;
			BaseUtilities.ShowToast(this.MainActivity, messageId, ToastLength.Long);
		}

		private void ResizeSearchButton_Click(object sender, EventArgs e)
		{
			// The returned view is cast to SearchViewLayout, and the click is forwarded to it so
			// the dialog handles its own resizing.
			var result = BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, Resource.Id.SearchDialog, out var shouldFocusKeyboard, true);
			var searchView = (SearchViewLayout)result;
			searchView.OnResizeButtonClicked(sender, e);
		}

		private void ShowSearchHistorySwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// Negated again because the stored setting means hide, not show.
			MainActivity.LauncherSettings.UpdateHideSearchHistorySetting(!showSearchHistorySwitch.Checked);
		}

		private void ShowSuggestionsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			MainActivity.LauncherSettings.UpdateHideSuggestionsSetting(!showSuggestionsSwitch.Checked);
		}

		private void KeepQueryTextSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			MainActivity.LauncherSettings.UpdateKeepQueryTextSetting(keepQueryTextSwitch.Checked);
		}

		public override void OnViewClosed()
		{
			// Calls the parameterless Dispose, which leads into Dispose(bool) below with disposing
			// true.
			base.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Log.Debug(TAG, $"Disposing");

				// Handlers are detached before the widgets are disposed, so no widget still holds
				// a delegate back to this view.
				keepQueryTextSwitch.CheckedChange -= KeepQueryTextSwitch_CheckedChange;
				showSuggestionsSwitch.CheckedChange -= ShowSuggestionsSwitch_CheckedChange;
				BaseUtilities.RemoveButtonHandlers(resizeSearchButton, ResizeSearchButton_Click);
				showSearchHistorySwitch.CheckedChange -= ShowSearchHistorySwitch_CheckedChange;
				BaseUtilities.RemoveButtonHandlers(clearSearchHistoryButton, ClearSearchHistoryButton_Click);

				keepQueryTextSwitch?.Dispose();
				showSuggestionsSwitch?.Dispose();
				showSearchHistorySwitch?.Dispose();
				resizeSearchButton?.Dispose();
				clearSearchHistoryButton?.Dispose();

				Log.Debug(TAG, $"Disposed");
			}

			// Base cleanup runs last, after this class has released its own widgets.
			base.Dispose(disposing);
		}
	}
}
