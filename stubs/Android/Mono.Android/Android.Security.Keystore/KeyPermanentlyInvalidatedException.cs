// Stand-in of Mono.Android: Android.Security.Keystore.KeyPermanentlyInvalidatedException.
using System;

namespace Android.Security.Keystore
{
    /// <summary>Using a key that became invalid (e.g. the device's secure lock screen was removed).</summary>
    public partial class KeyPermanentlyInvalidatedException : Exception
    {
        public KeyPermanentlyInvalidatedException(string message) : base(message)
        {
        }
    }
}
