// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.Devices.Flashlight. It keeps whether the
// torch is on.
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
            return Task.CompletedTask;
        }

        public static Task TurnOffAsync()
        {
            IsOn = false;
            return Task.CompletedTask;
        }
    }
}
