// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.Devices.Battery. It reads the device
// folder: device.json {"battery": {"level": 0.8, "state": "Charging", "source": "AC", "saver": false}};
// a device without that entry reports an unknown battery (level 1, state Unknown, saver Unknown).
using System;
using Android.Stub;

namespace Microsoft.Maui.Devices
{
    public enum BatteryState
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        Full = 3,
        NotCharging = 4,
        NotPresent = 5,
    }

    public enum EnergySaverStatus
    {
        Unknown = 0,
        On = 1,
        Off = 2,
    }

    public static partial class Battery
    {
        /// <summary>From 0 to 1.</summary>
        public static double ChargeLevel
        {
            get
            {
                var level = Device.Setting("battery", "level");
                return level == null ? 1.0 : Math.Clamp((double)level, 0.0, 1.0);
            }
        }

        public static BatteryState State
        {
            get
            {
                string state = (string)Device.Setting("battery", "state");
                return state != null && Enum.TryParse(state, true, out BatteryState value) ? value : BatteryState.Unknown;
            }
        }

        public static EnergySaverStatus EnergySaverStatus
        {
            get
            {
                var saver = Device.Setting("battery", "saver");
                if (saver == null)
                    return EnergySaverStatus.Unknown;
                return (bool)saver ? EnergySaverStatus.On : EnergySaverStatus.Off;
            }
        }
    }
}
