/*
 * Reports Wi-Fi, airplane mode and NFC state for the launcher and opens the related system
 * settings. The constructor fetches the Wi-Fi, NFC and connectivity managers and registers a
 * WifiReceiver for scan-result broadcasts. GetWifiNetworks only requests a scan. A list passed to
 * SetWifiNetworks becomes WiFiNetworks and is announced through WifiConnectionsRefreshed.
 * GetCurrentNetWork confirms that the active network uses Wi-Fi before reading the connection
 * info. Dispose unregisters the receiver and releases the managers.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Com.TalmeRex.Launcher.WinX.Data.Wifi;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Collections.Generic;
using ConnectivityType = Android.Net.ConnectivityType;
using NetworkCapabilities = Android.Net.NetworkCapabilities;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class LauncherWifiService : IDisposable
    {
        #region Public Events

        public event WifiConnectionsRefreshedEventHandler WifiConnectionsRefreshed;
        public delegate void WifiConnectionsRefreshedEventHandler(object sender, WifiNetworksPopulatedEventArgs e);
        #endregion

        #region Public Properties

        /// <summary>
        /// SetWifiNetworks replaces this list as a whole instead of filling it in place.
        /// </summary>
        public List<WifiNetwork> WiFiNetworks { get; private set; }
        #endregion

        #region Private Fields

        private MainActivityBase mainActivity;
        private WifiManager wifiManager;
        private WifiReceiver wifiReceiver;
        private ConnectivityManager connectivityManager;
        private Android.Nfc.NfcManager nfcManager;
        
        private bool disposedValue;
        #endregion
        public LauncherWifiService(MainActivityBase mainActivity)
        {
            try
            {
                this.mainActivity = mainActivity;
                WiFiNetworks = new List<WifiNetwork>();
                wifiManager = (WifiManager)this.mainActivity.ApplicationContext.GetSystemService(Context.WifiService);
                nfcManager = (Android.Nfc.NfcManager)this.mainActivity.ApplicationContext.GetSystemService(Context.NfcService);
                connectivityManager = (ConnectivityManager)this.mainActivity.GetSystemService(Context.ConnectivityService);
                wifiReceiver = new WifiReceiver();
                // A failure here is reported and not rethrown, so fields set after the failing
                // step stay null.
                this.mainActivity.RegisterReceiver(wifiReceiver, new IntentFilter("android.net.wifi.SCAN_RESULTS"));
            }
            catch (Exception ex)
            {
                BaseUtilities.SendEmailForBenignException(this.mainActivity, ex, "LauncherWifiService construtor.");
            }
        }

        public void GetWifiNetworks()
        {
            try
            {
                // StartScan only requests a scan. Results arrive later through the SCAN_RESULTS
                // broadcast registered in the constructor.
                wifiManager?.StartScan();
            }
            catch
            {
            }
        }
        
        public bool IsAirplaneModeOn()
        {
            // The global setting holds 1 while airplane mode is on, and a missing value counts as
            // off.
            return Settings.Global.GetInt(mainActivity.ContentResolver, "airplane_mode_on", 0) == 1;
        }

        public bool IsNFCAvailableOnDevice()
        {
            // A device without NFC hardware has no default adapter.
            return nfcManager != null && nfcManager.DefaultAdapter != null;
        }

        public bool IsNFCModeOn()
        {
            var nfcAdapter = nfcManager?.DefaultAdapter;
            return nfcAdapter != null && nfcAdapter.IsEnabled;
        }

        public bool IsWifiOn()
        {
            return wifiManager != null && wifiManager.IsWifiEnabled;
        }

        public void LaunchAirplanModeSettings()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionAirplaneModeSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            // If the airplane mode screen cannot be started, the wireless settings screen is tried
            // next, this time with an error message resource.
            bool isSuccessful = mainActivity.TryStartActivity(intent);
            if (!isSuccessful)
            {
                intent = new Intent(Android.Provider.Settings.ActionWirelessSettings);
                intent.SetFlags(ActivityFlags.NewTask);
                mainActivity.TryStartActivity(intent, Resource.String.quick_action_errorMessage);
            }
        }

        public void WifiSettingsToggle()
        {
            try
            {
                // From API 29, apps can no longer switch Wi-Fi directly, so the settings panel is
                // shown instead. Below API 29, the state is flipped only when
                // PermissionsManager.CheckSystemWritePermission passes. Exceptions are ignored.
                if ((int)Build.VERSION.SdkInt < 29)
                {
                    if (wifiManager != null && mainActivity.PermissionsManager.CheckSystemWritePermission())
                    {
                        if (wifiManager.IsWifiEnabled)
                        {
                            wifiManager.SetWifiEnabled(false);
                        }
                        else
                        {
                            wifiManager.SetWifiEnabled(true);
                        }
                    }
                }
                else
                {
                    Intent intent = new Intent(Android.Provider.Settings.Panel.ActionWifi);
                    mainActivity.TryStartActivity(intent);
                }
            }
            catch
            {
            }
        }

        public WifiNetwork GetCurrentNetWork()
        {
            // API 23 added ActiveNetwork and network capabilities, and older versions use
            // ActiveNetworkInfo. Either way, null is returned unless the active network is Wi-Fi.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                Network activeNetwork = connectivityManager.ActiveNetwork;
                if (activeNetwork == null)
                    return null;

                NetworkCapabilities networkCapabilities = connectivityManager.GetNetworkCapabilities(activeNetwork);
                if (networkCapabilities == null)
                    return null;

                if (!networkCapabilities.HasTransport(Android.Net.TransportType.Wifi))
                {
                    return null;
                }
            }
            else
            {
                NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;
                if (networkInfo == null || networkInfo.Type != Android.Net.ConnectivityType.Wifi)
                {
                    return null;
                }
            }

            WifiInfo info = wifiManager.ConnectionInfo;
            WifiNetwork wifiNetwork = null;
            if (info != null)
            {
                string networkName = info.SSID;
                if (!string.IsNullOrEmpty(networkName))
                {
                    // The system reports a UTF-8 SSID wrapped in double quotes, so the first and
                    // last characters are stripped: Home in quotes becomes Home.
                    networkName = networkName.Remove(0, 1);
                    networkName = networkName.Remove(networkName.Length - 1, 1);
                }

                // Keeps both the raw RSSI and the strength that BaseUtilities.GetSignalStrength
                // derives from it.
                wifiNetwork = new WifiNetwork
                {
                    Ssid = networkName,
                    SignalLevel = info.Rssi,
                    SignalStrength = BaseUtilities.GetSignalStrength(info.Rssi)
                };
            }
            return wifiNetwork;
        }

        private void UnregisterReceiver()
        {
            try
            {
                // Exceptions are ignored, for example when the receiver was never registered
                // because the constructor failed.
                mainActivity.UnregisterReceiver(wifiReceiver);
            }
            catch
            {
            }
        }

        public void SetWifiNetworks(List<WifiNetwork> wiFiNetworks)
        {
            // The old list is cleared before the reference is replaced, and the event carries the
            // new list.
            WiFiNetworks.Clear();
            WiFiNetworks = wiFiNetworks;
            OnWifiConnectionsRefreshed(WiFiNetworks);
        }

        private void OnWifiConnectionsRefreshed(List<WifiNetwork> WiFiNetworks)
        {
            WifiConnectionsRefreshed?.Invoke(this, new WifiNetworksPopulatedEventArgs(WiFiNetworks));
        }

        #region IDisposable methods

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The receiver is unregistered before it is disposed, each manager is disposed
                    // and nulled, and disposedValue turns later calls into no-ops.
                    UnregisterReceiver();
                    WifiConnectionsRefreshed = null;
                    wifiReceiver?.Dispose();
                    wifiReceiver = null;
                    wifiManager?.Dispose();
                    wifiManager = null;
                    connectivityManager?.Dispose();
                    connectivityManager = null;
                    nfcManager?.Dispose();
                    nfcManager = null;
                    WiFiNetworks?.Clear();
                    mainActivity = null;
                }
                disposedValue = true;
            }
        }

        internal IList<ScanResult> GetWifiScanResults()
        {
            // Without a WifiManager, an empty list is returned instead of null.
            return (wifiManager != null ? wifiManager.ScanResults : new List<ScanResult>());
        }
        #endregion

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
