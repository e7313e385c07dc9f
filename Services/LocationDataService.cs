using Microsoft.Maui.Devices.Sensors;

namespace Com.TalmeRex.Launcher.WinX.Services;

/// <summary>
/// Provides methods for accessing and caching device location data
/// </summary>
public class LocationDataService
{
    public Location? LocationData { get; private set; }

    public DateTime LastUpdated { get; private set; }

    private static readonly TimeSpan cacheExpiryDuration = TimeSpan.FromMinutes(2);
    private static bool isLoadingLocationData;
    /// <summary>
    /// Retrieves the last known device location and updates cache timestamp
    /// </summary>
    /// <returns>Current device location or null if unavailable</returns>
    public async Task<Location?> GetFreshLocationAsync()
    {
        // Only one fetch runs at a time; a second caller gets null rather than waiting, so null
        // can mean "busy" as well as "no location".
        if (isLoadingLocationData)
        {
            return null;
        }

        isLoadingLocationData = true;
        try
        {
            // The last known fix may be old or absent; a null result leaves LastUpdated unchanged
            // so the old timestamp still governs freshness.
            LocationData = await Geolocation.Default.GetLastKnownLocationAsync();

            if (LocationData != null)
            {
                LastUpdated = DateTime.Now;
            }

            return LocationData;
        }
        finally
        {
            isLoadingLocationData = false;
        }
    }

    /// <summary>
    /// Checks if cached location data is still valid within defined expiry duration
    /// </summary>
    /// <returns>True if cache is still fresh; otherwise false</returns>
    public bool IsLocationDataFresh() => DateTime.Now - LastUpdated < cacheExpiryDuration;
}
