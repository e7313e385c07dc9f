/*
 * Two event argument types for wifi updates. One carries the list of networks found and the other
 * carries the current network, each fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Data.Wifi;

public class WifiNetworksPopulatedEventArgs : EventArgs
{
    public WifiNetworksPopulatedEventArgs(List<WifiNetwork> connections) =>
        WifiConnections = connections;
    public List<WifiNetwork> WifiConnections { get; private set; }
}

public class CurrentWifiNetworkRefreshedEventArgs : EventArgs
{
    public CurrentWifiNetworkRefreshedEventArgs(WifiNetwork currentWifiNetwork) =>
        CurrentWifiNetwork = currentWifiNetwork;
    public WifiNetwork CurrentWifiNetwork { get; private set; }
}
