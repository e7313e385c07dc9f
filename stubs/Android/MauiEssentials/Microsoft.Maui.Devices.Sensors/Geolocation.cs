// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.Devices.Sensors.Geolocation. The position comes
// from the device folder: device.json {"location": {"latitude": .., "longitude": .., "altitude": .. (optional)}};
// without it the device has no known location (null).
using System.Threading.Tasks;
using Android.Stub;

namespace Microsoft.Maui.Devices.Sensors
{
    public partial interface IGeolocation
    {
        Task<Location> GetLastKnownLocationAsync();
    }

    public static partial class Geolocation
    {
        public static IGeolocation Default { get; } = new DeviceGeolocation();

        sealed class DeviceGeolocation : IGeolocation
        {
            public Task<Location> GetLastKnownLocationAsync()
            {
                var node = Device.Setting("location");
                var latitude = node?["latitude"];
                var longitude = node?["longitude"];
                if (latitude == null || longitude == null)
                    return Task.FromResult<Location>(null);
                var location = new Location((double)latitude, (double)longitude);
                var altitude = node["altitude"];
                if (altitude != null)
                    location.Altitude = (double)altitude;
                return Task.FromResult(location);
            }
        }
    }
}
