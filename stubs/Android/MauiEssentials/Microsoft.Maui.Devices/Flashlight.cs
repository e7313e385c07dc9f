// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.Devices.Flashlight. It keeps whether the
// torch is on; switching it is recorded as what leaves the app ("torch: on" / "torch: off").
using System.Threading.Tasks;

namespace Microsoft.Maui.Devices
{
    public static partial class Flashlight
    {
        /// <summary>Whether the torch is on.</summary>
        internal static bool IsOn { get; private set; }

        public static Task TurnOnAsync()
        {
            IsOn = true;
            Android.Stub.Device.Send("torch", "on");
            return Task.CompletedTask;
        }

        public static Task TurnOffAsync()
        {
            IsOn = false;
            Android.Stub.Device.Send("torch", "off");
            return Task.CompletedTask;
        }
    }
}
