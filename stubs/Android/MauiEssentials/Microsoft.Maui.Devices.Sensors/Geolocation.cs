// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.Devices.Sensors.Geolocation and Location.
// The position comes from the device folder: device.json {"location": {"latitude": .., "longitude": ..,
// "altitude": .. (optional)}}; without it the device has no known location (null).
using System;
using System.Threading.Tasks;
using Android.Stub;

namespace Microsoft.Maui.Devices.Sensors
{
    public partial class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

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
