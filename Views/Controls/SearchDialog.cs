/*
 * A dialog that asks for a search keyword and a match-case choice. It is prefilled with the
 * previous keyword and setting. OK is enabled only while the query is non-empty. Pressing OK or
 * submitting from the keyboard passes the query and switch state to the callback, then dismisses.
 * OnDismiss detaches the listener, unwires the buttons, disposes the views and drops the callback
 * before calling the base.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using Android.Views;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class SearchDialog : LauncherDialogBase , SearchView.IOnQueryTextListener
    {
        #region Private Fields
        private ScrollView searchDialogView;
        private IconizedButton cancelButton;
        private SearchView editTextSearch;
        private IconizedButton okButton;
        IconizedSwitch matchCaseSearchSwitch;
        private readonly string searchKeyword;
        private readonly bool matchCase;
        private Action<string, bool> confirmationCallback;
        #endregion

        #region Constructors

        public SearchDialog()
        {

        }

        protected SearchDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Keeps the previous keyword and setting only to prefill the view. The results reach the
        /// caller through confirmationCallback, not through these fields.
        /// </summary>
        public SearchDialog(string oldSearchKeyword, bool matchCase, Action<string, bool> confirmationCallback)
        {
            this.confirmationCallback = confirmationCallback;
            this.searchKeyword = oldSearchKeyword;
            this.matchCase = matchCase;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Inflates through the activity's LayoutInflater service, not the inflater passed in. Any
        /// failure returns null and no view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                LayoutInflater inflater_ = (LayoutInflater)MainActivity.GetSystemService(Context.LayoutInflaterService);
                searchDialogView = (ScrollView)inflater_.Inflate(Resource.Layout.res_SearchDialog, container, false);

                TextView titleSearchTextView = searchDialogView.FindViewById<TextView>(Resource.Id.SearchDialogTitle);
                TextView descriptionSearchTextView = searchDialogView.FindViewById<TextView>(Resource.Id.SearchDialogdiscription);
                this.cancelButton = searchDialogView.FindViewById<IconizedButton>(Resource.Id.CancelButton);
                editTextSearch = searchDialogView.FindViewById<SearchView>(Resource.Id.EditTextSearch);
                this.okButton = searchDialogView.FindViewById<IconizedButton>(Resource.Id.OkButton);
                this.matchCaseSearchSwitch = searchDialogView.FindViewById<IconizedSwitch>(Resource.Id.MatchCaseSearchSwitch);
                matchCaseSearchSwitch.Checked = matchCase;

                // The listener is attached before SetQuery, so text changes from the prefill reach
                // OnQueryTextChange. Passing false to SetQuery prefills the query without
                // submitting it.
                editTextSearch.SetOnQueryTextListener(this);
                editTextSearch.SetQuery(this.searchKeyword, false);
                BaseUtilities.ConfigureAsyncButtonHandlers(this.cancelButton, CancelButton_Click);

                BaseUtilities.ConfigureAsyncButtonHandlers(this.okButton, OkButton_Click);

                LauncherSettings launcherSettings = this.MainActivity.LauncherSettings;

                RelativeLayout mediaRelativeLayout = searchDialogView.FindViewById<RelativeLayout>(Resource.Id.SearchDialogRelativeLayout);
                // Both corner radii become zero in legacy Windows 10 mode. The inner layout gets
                // an outline only in super dark mode or light mode; plain dark mode passes null
                // for no outline.
                int wideRadius = launcherSettings.IsLegacyWindows10Mode ? 0 : this.MainActivity.DeviceConstants.WideRadius;
                int narrowRadius = launcherSettings.IsLegacyWindows10Mode ? 0 : this.MainActivity.DeviceConstants.NarrowRadius;
                BaseUtilities.SetRoundedViewColorAndRadius(mediaRelativeLayout, ThemeUtilities.WindowColor, wideRadius, ThemeUtilities.OutlineColor1);

                LinearLayout innerLinearLayout = searchDialogView.FindViewById<LinearLayout>(Resource.Id.SearchDialogInnerLinearLayout);
                BaseUtilities.SetRoundedViewColorAndRadius(innerLinearLayout, ThemeUtilities.WindowContentColor, narrowRadius, 
                    launcherSettings.IsSuperDarkModeActive || !launcherSettings.IsDarkMode ? ThemeUtilities.OutlineColor1 : (Android.Graphics.Color?)null);

                return searchDialogView;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the live query and switch state at the moment of confirming, not the values given
        /// to the constructor.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            this.confirmationCallback?.Invoke(this.editTextSearch.Query, matchCaseSearchSwitch.Checked);
            this.Dismiss();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Dismiss();
        }

        private void EditTextSearch_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            this.okButton.Enabled = !string.IsNullOrEmpty(this.editTextSearch.Query);
        }

        /// <summary>
        /// Returning true marks the change as handled.
        /// </summary>
        bool SearchView.IOnQueryTextListener.OnQueryTextChange(string newText)
        {
            this.okButton.Enabled = !string.IsNullOrEmpty(this.editTextSearch.Query);
            return true;
        }

        /// <summary>
        /// A keyboard submit takes the same path as pressing OK, so the callback runs and the
        /// dialog closes.
        /// </summary>
        bool SearchView.IOnQueryTextListener.OnQueryTextSubmit(string query)
        {
            OkButton_Click(null, null);
            return true;
        }

        /// <summary>
        /// Teardown runs on dismissal, not on view destruction. The base OnDismiss is called last,
        /// after every local reference has been released.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            try
            {
                this.editTextSearch?.SetOnQueryTextListener(null);
            }
            catch
            { }

            if (this.cancelButton != null)
            {
                BaseUtilities.RemoveButtonHandlers(this.cancelButton, CancelButton_Click);
                this.cancelButton?.Dispose();
                this.cancelButton = null;
            }

            if (this.okButton != null)
            {
                BaseUtilities.RemoveButtonHandlers(this.okButton, OkButton_Click);
                this.okButton?.Dispose();
                this.okButton = null;
            }

            this.matchCaseSearchSwitch?.Dispose();
            this.editTextSearch?.Dispose();
            confirmationCallback = null;
            this.searchDialogView?.Dispose();
            this.searchDialogView = null;
            base.OnDismiss(dialog);
        }
        #endregion
    }
}
