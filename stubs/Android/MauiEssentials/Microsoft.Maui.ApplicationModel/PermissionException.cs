// Stand-in of MAUI Essentials: Microsoft.Maui.ApplicationModel.PermissionException.
using System;

namespace Microsoft.Maui.ApplicationModel
{
    public partial class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
