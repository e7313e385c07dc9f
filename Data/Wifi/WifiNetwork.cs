/*
 * A mutable record for one wifi network: SSID, security type, signal level and strength category,
 * rank, and separate flags for wifi and internet connection.
 */
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data.Wifi;
public class WifiNetwork
{
    public string Ssid { get; set; }
    public WifiSecurity Security { get; set; }
    public int SignalLevel { get; set; }
    public int Rank { get; set; }
    public WifiSignalStrength SignalStrength { get; set; }
    public bool WifiConnected { get; set; }
    public bool InternetConnected { get; set; }
}
