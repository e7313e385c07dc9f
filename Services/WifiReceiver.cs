/*
 * Builds the Wi-Fi network list from the latest scan whenever a broadcast arrives. It reads scan
 * results through the launcher's Wi-Fi service and merges entries that share an SSID. It then
 * ranks the networks and hands the sorted list back to the same service. If reading scan results
 * throws, it asks for location permission instead, and any other exception is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net.Wifi;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Wifi;
using Com.TalmeRex.Launcher.WinX.Utility;
using ScanResult = Android.Net.Wifi.ScanResult;
using Resource = global::_Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    class WifiReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Resolved through the static main activity on every access, so an unset instance throws
        /// and lands in the outer catch.
        /// </summary>
        LauncherWifiService WifiService => MainActivityBase.MainActivityInstance.LauncherWifiService;


        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var savedNetworks = new List<WifiNetwork>();
                var networkConnected = WifiService.GetCurrentNetWork();
                // Starts empty so that a failed scan read leaves the loop with nothing to do and
                // an empty list is stored.
                IList<ScanResult> scanResults = new List<ScanResult>();
                List<WifiNetwork> filteredResult;

                try
                {
                    scanResults = WifiService.GetWifiScanResults();
                }
                catch (Exception)
                {
                    // The toast and permission request happen only when the receiver's context is
                    // the main activity.
                    if (context is MainActivityBase mainActivity)
                    {
                        BaseUtilities.ShowToast(context, Resource.String.Permission_justification_location_from_wifiView, ToastLength.Long);
                        mainActivity.PermissionsManager.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromWifiView);
                    }
                }

                foreach (var scanResult in scanResults)
                {
                    // Entries with an empty SSID are skipped.
                    if (!string.IsNullOrEmpty(scanResult.Ssid))
                    {
                        var signalStrength = BaseUtilities.GetSignalStrength(scanResult.Level);
                        // When no network is connected, the comparison is against null and yields
                        // false.
                        var isConnected = scanResult.Ssid.Equals(networkConnected?.Ssid);

                        var foundNetwork =
                            savedNetworks.Find(t => t.Ssid == scanResult.Ssid);

                        // Several access points can share one SSID. The merged entry takes the
                        // connected flag of the latest one and keeps the strongest level, while
                        // Rank stays as first set.
                        if (foundNetwork != null)
                        {
                            foundNetwork.WifiConnected = isConnected;
                            if (foundNetwork.SignalLevel < scanResult.Level)
                            {
                                foundNetwork.SignalLevel = scanResult.Level;
                                foundNetwork.SignalStrength = signalStrength;
                            }
                        }
                        else
                        {
                            // Levels are dBm and usually negative, so Rank 0 puts the connected
                            // network first. For example, 0 sorts above -40, which sorts above
                            // -70.
                            savedNetworks.Add(
                                new WifiNetwork
                                {
                                    Ssid = scanResult.Ssid,
                                    Rank = isConnected ? 0 : scanResult.Level,
                                    SignalLevel = scanResult.Level,
                                    WifiConnected = isConnected,
                                    SignalStrength = signalStrength,
                                    Security = BaseUtilities.IsSecure(scanResult.Capabilities)
                                });
                        }
                    }
                }

                filteredResult =
                    savedNetworks.OrderByDescending(t => t.Rank)
                        .ToList();
                WifiService.SetWifiNetworks(filteredResult);
            }
            catch
            {
                // ignored
            }
        }
    }
}
