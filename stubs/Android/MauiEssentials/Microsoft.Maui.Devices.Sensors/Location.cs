// Stand-in of MAUI Essentials: Microsoft.Maui.Devices.Sensors.Location, a position.
using System;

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
}
