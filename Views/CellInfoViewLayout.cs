/*
 * A cellular network panel that shows the carrier name, a roaming marker, the signal strength and
 * the call state, all read from the telephony service. The panel is hidden at first load unless
 * both the location and the read phone state permissions are granted. It refreshes every 10 s, and
 * also right away whenever the telephony service raises a call state change. The signal button
 * opens the airplane mode settings. Dispose undoes the event subscription made in Initialize.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class CellInfoViewLayout : DynamicViewLayoutBase
    {
        private static readonly string TAG = $"TalmeRexWinX_{typeof(CellInfoViewLayout).Name}";

        #region Member variables
        CompoundButtonControl signalStengthButton;
        #endregion //Member variables

        #region Construction, Initialization and Disposal Code Related methods
        public CellInfoViewLayout(Context context) : base(context) { }
        public CellInfoViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CellInfoViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CellInfoViewLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            base.Initialize();

            // This subscription has to stay paired with the unsubscription in Dispose.
            MainActivityBase.TelephoneService.OnPhoneCallStateChanged += TelephoneService_OnPhoneCallStateChanged;

            signalStengthButton = FindViewById<CompoundButtonControl>(Resource.Id.phoneStrengthText);
            signalStengthButton.ConfigureAsyncButtonHandlers(OnAirplaneModeButtonClicked);
        }

        /// <summary>
        /// This forces an immediate refresh instead of waiting up to 10 s for the next tick. The
        /// returned task is not awaited.
        /// </summary>
        private void TelephoneService_OnPhoneCallStateChanged(object sender, EventArgs e)
        {
            RecurringPopulationWorkAsync();
        }
        #endregion // Construction, Initialization and Disposal Code Related methods

        #region Overridden base methods
        protected override int RecurringIntervalInMilliSeconds { get { return 10 * 1000; } }

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");

            // The two permission checks run in order, and failing either one hides the whole view
            // and ends the one-time work. Each request id tells the permissions manager that this
            // view made the request.
            if (MainActivityBase.PermissionsManager.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromCellInfoView) == false)
            {
                this.Visibility = ViewStates.Gone;
                return;
            }
            if(MainActivityBase.PermissionsManager.CheckReadPhoneStatePermission(PermissionsManager.ReadPhoneStatePermissionRequestIdFromCellView) == false)
            {
                this.Visibility = ViewStates.Gone;
                return;
            }
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            // A null TelephoneService also gives false, so that no child view is written with
            // missing data.
            if (IsDisposed || MainActivityBase.TelephoneService == null)
            {
                return false;
            }

            await Task.Delay(0);//To suppress await keyword error

            // The child text views are looked up by id on every refresh rather than cached. Only
            // the signal button is kept in a field.
            TextView networkProviderName = FindViewById<TextView>(Resource.Id.networkCarrierName);
            networkProviderName.Text = MainActivityBase.TelephoneService.CarrierName;

            TextView imgCallForward = FindViewById<TextView>(Resource.Id.callForwardStatus);
            // The view with id callForwardStatus is shown only while the device is roaming, and is
            // otherwise taken out of the layout.
            imgCallForward.Visibility = (MainActivityBase.TelephoneService.Roaming) ?
                ViewStates.Visible : ViewStates.Gone;

            // The icon text and the label both come from the telephony service, so the button
            // shows the current signal level in both forms.
            signalStengthButton.ButtonIcon = MainActivityBase.TelephoneService.GetIconTextForCellSignal();
            signalStengthButton.ButtonText = MainActivityBase.TelephoneService.GetCellSignalLabel();

            TextView callStateText = FindViewById<TextView>(Resource.Id.callStateText);
            callStateText.Text = MainActivityBase.TelephoneService.GetCallStateLabel();

            return true;
        }

        /// <summary>
        /// Although the button displays signal strength, tapping it opens the airplane mode
        /// settings through the Wi-Fi service.
        /// </summary>
        private async void OnAirplaneModeButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync();
            MainActivityBase.LauncherWifiService.LaunchAirplanModeSettings();
        }

        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.End);
            base.WinXSettingsChanged(sender, e);
        }
        #endregion // Overridden base methods

        #region Dispose Pattern implementation

        /// <summary>
        /// Handles cleanup of managed resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // The activity or its telephony service may already be gone by this point. Both
                // are checked before unsubscribing.
                if(MainActivityBase != null && 
                    MainActivityBase.TelephoneService != null)
                {
                    MainActivityBase.TelephoneService.OnPhoneCallStateChanged -= TelephoneService_OnPhoneCallStateChanged;
                }
                // The handler is removed before the button control is disposed.
                signalStengthButton.RemoveButtonHandlers(OnAirplaneModeButtonClicked);
                signalStengthButton?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
        #endregion // Dispose Pattern implementation

    }
}
