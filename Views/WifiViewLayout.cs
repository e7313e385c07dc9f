/*
 * Shows nearby Wi-Fi networks with airplane-mode and Wi-Fi toggle buttons. Initialize subscribes
 * to list item clicks and to the Wi-Fi service's WifiConnectionsRefreshed event. Each recurring
 * pass, every 10000 ms, syncs both buttons with the system state and asks the service for
 * networks. The refresh event then swaps in a new adapter for the list. Row clicks keep at most
 * one WifiNetworkLayout checked. One-time work requires location permission and hides the panel
 * without it. Dispose unsubscribes, then disposes the controls and adapter.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Wifi;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class WifiViewLayout : DynamicViewLayoutBase
    {
        #region Fields

        private static readonly string TAG = "TalmeRexWinX_" + typeof(WifiViewLayout).Name;
        private ListView wifiListControl;
        private CompoundButtonControl airplaneModeButton;
        private CompoundButtonControl wifiToggleButton;
        private WifiNetworkLayout currentSelectedNetwork;
        private WifiConnectionListAdapter adapter;

        #endregion

        #region Constructors

        public WifiViewLayout(Context context) : base(context)
        {
        }

        public WifiViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WifiViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        protected WifiViewLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        #endregion

        #region Overrides of DynamicViewLayoutBase

        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            base.Initialize();
            wifiListControl = FindViewById<ListView>(Resource.Id.wifiConnectionListview);
            // Removing before adding keeps one subscription even if Initialize runs more than
            // once. The service event below works the same way.
            wifiListControl.ItemClick -= WifiListView_ItemClick;
            wifiListControl.ItemClick += WifiListView_ItemClick;
            MainActivityBase.LauncherWifiService.WifiConnectionsRefreshed -= WifiService_WifiConnectionsRefreshed;
            MainActivityBase.LauncherWifiService.WifiConnectionsRefreshed += WifiService_WifiConnectionsRefreshed;

            // A selection carried over from an earlier initialization is unchecked and forgotten.
            if (currentSelectedNetwork != null)
            {
                currentSelectedNetwork.Checked = false;
                currentSelectedNetwork = null;
            }

            airplaneModeButton = FindViewById<CompoundButtonControl>(Resource.Id.airplaneModeButton);
            airplaneModeButton.ConfigureAsyncButtonHandlers(OnAirplaneModeButtonClicked);
            // Without a wireless-settings intent, the airplane button is hidden but keeps its
            // handler.
            if (!MainActivityBase.PermissionsManager.DoesWirelessIntentExistOnDevice())
            {
                airplaneModeButton.Visibility = ViewStates.Gone;
            }

            wifiToggleButton = FindViewById<CompoundButtonControl>(Resource.Id.wifiToggleButton);
            wifiToggleButton.ConfigureAsyncButtonHandlers(OnWifiToggleButtonClicked);
        }

        private async void OnAirplaneModeButtonClicked(object sender, EventArgs e)
        {
            var button = (View) sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            MainActivityBase.LauncherWifiService.LaunchAirplanModeSettings();
        }

        private async void OnWifiToggleButtonClicked(object sender, EventArgs e)
        {
            var button = (View) sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // The latch is set to the opposite of the current Wi-Fi state before the toggle is
            // requested, so the button changes at once. The next recurring pass resyncs it from
            // IsWifiOn.
            wifiToggleButton.Latched = !MainActivityBase.LauncherWifiService.IsWifiOn();
            MainActivityBase.LauncherWifiService.WifiSettingsToggle();
        }

        private void WifiListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Unchecks the previous row, then checks the clicked one, so only one connect button
            // is visible at a time.
            if (currentSelectedNetwork != null)
            {
                currentSelectedNetwork.Checked = false;
            }

            // The cast requires the adapter's row views to be WifiNetworkLayout.
            currentSelectedNetwork = (WifiNetworkLayout) e.View;
            currentSelectedNetwork.Checked = true;
        }

        /// <summary>
        /// Builds a fresh adapter from each refreshed list. The old adapter is cleared and disposed
        /// only after the list points at the new one; on the first refresh there is none.
        /// </summary>
        private void WifiService_WifiConnectionsRefreshed(object sender, WifiNetworksPopulatedEventArgs e)
        {
            var oldAdapter = adapter;
            adapter = new WifiConnectionListAdapter(MainActivityBase, Resource.Layout.listview_wifi_connections,
                e.WifiConnections);
            wifiListControl.Adapter = adapter;
            if (oldAdapter == null) return;
            oldAdapter.Clear();
            oldAdapter?.Dispose();
        }

        /// <summary>
        /// Reports 0 once the view is disposed.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => IsDisposed ? 0 : 10000;

        protected override async System.Threading.Tasks.Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");
            if (!MainActivityBase.PermissionsManager.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromWifiView))
            {
                // The permission name is inserted into the ourPermission format string before it
                // is shown as a long toast.
                var permissionErrorMessage = string.Format(MainActivityBase.GetString(Resource.String.ourPermission),
                    "'Access Location'");
                BaseUtilities.ShowToast(MainActivityBase, permissionErrorMessage, ToastLength.Long);
                Visibility = ViewStates.Gone;
                return;
            }

            // Runs one recurring pass at once, so the buttons and network request don't wait for
            // the first interval.
            await RecurringPopulationWorkAsync();
        }

        private void SetAirplaneModeButtonToggleStatus()
        {
            try
            {
                var noWifiTextView = FindViewById<TextView>(Resource.Id.noWifiTextView);
                // In airplane mode the network list is hidden and the "no Wi-Fi" text shown;
                // otherwise the reverse. Errors are only logged.
                if (MainActivityBase.LauncherWifiService.IsAirplaneModeOn())
                {
                    airplaneModeButton.Latched = true;
                    wifiListControl.Visibility = ViewStates.Gone;
                    noWifiTextView.Visibility = ViewStates.Visible;
                }
                else
                {
                    airplaneModeButton.Latched = false;
                    wifiListControl.Visibility = ViewStates.Visible;
                    noWifiTextView.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, $"SetAirplaneModeButtonToggleStatus. Exception: {e}");
            }
        }

        private void SetWifiButtonToggleStatus()
        {
            wifiToggleButton.Latched = MainActivityBase.LauncherWifiService.IsWifiOn();
        }

        protected override async System.Threading.Tasks.Task<bool> RecurringPopulationWorkAsync()
        {
            if (IsDisposed) return false;
            await System.Threading.Tasks.Task.Delay(0);
            SetAirplaneModeButtonToggleStatus();
            SetWifiButtonToggleStatus();
            // Any return value is discarded; the list changes only when WifiConnectionsRefreshed
            // fires.
            MainActivityBase.LauncherWifiService.GetWifiNetworks();
            return true;
        }

        protected override void WinXSettingsChanged(object sender, EventArgs e)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.End);
            base.WinXSettingsChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // Both MainActivityBase and its Wi-Fi service are null-checked before
                // unsubscribing from the service event.
                if (MainActivityBase != null)
                {
                    if (MainActivityBase.LauncherWifiService != null)
                        MainActivityBase.LauncherWifiService.WifiConnectionsRefreshed -=
                            WifiService_WifiConnectionsRefreshed;
                }

                wifiListControl.ItemClick -= WifiListView_ItemClick;

                airplaneModeButton.RemoveButtonHandlers(OnAirplaneModeButtonClicked);
                wifiToggleButton.RemoveButtonHandlers(OnWifiToggleButtonClicked);
                airplaneModeButton?.Dispose();
                wifiToggleButton?.Dispose();
                // Runs after the button handlers are removed and the buttons disposed.
                DisposeWifiListControl();

                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes the list's children first, then detaches the adapter before disposing the list.
        /// The adapter and the selected row are released last, and the selection reference is
        /// cleared.
        /// </summary>
        private void DisposeWifiListControl()
        {
            wifiListControl.DisposeAndRemoveChildren(false);
            wifiListControl.Adapter = null;
            wifiListControl?.Dispose();
            adapter?.Clear();
            adapter?.Dispose();
            currentSelectedNetwork?.Dispose();
            currentSelectedNetwork = null;
        }

        #endregion
    }
}
