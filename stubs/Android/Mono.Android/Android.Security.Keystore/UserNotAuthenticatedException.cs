// Stand-in of Mono.Android: Android.Security.Keystore.UserNotAuthenticatedException.
using System;

namespace Android.Security.Keystore
{
    /// <summary>Using a key that needs a recent user authentication, without one.</summary>
    public partial class UserNotAuthenticatedException : Exception
    {
        public UserNotAuthenticatedException(string message) : base(message)
        {
        }
    }
}
