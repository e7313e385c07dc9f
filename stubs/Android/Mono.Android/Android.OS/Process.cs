// Stand-in of Mono.Android: Android.OS.Process, UserHandle and UserManager (the device has one user).
using System.Collections.Generic;

namespace Android.OS
{
    public partial class Process : Java.Lang.Object
    {
        public static UserHandle MyUserHandle() => UserHandle.Owner;
    }

    public sealed partial class UserHandle : Java.Lang.Object, IParcelable
    {
        internal UserHandle(int id)
        {
            Identifier = id;
        }

        /// <summary>The device's one user.</summary>
        public static UserHandle Owner { get; } = new UserHandle(0);

        /// <summary>Stand-in: the user number.</summary>
        public int Identifier { get; }

        public override bool Equals(object obj) => obj is UserHandle other && other.Identifier == Identifier;

        public override int GetHashCode() => Identifier;

        public override string ToString() => "UserHandle{" + Identifier + "}";
    }

    public partial class UserManager : Java.Lang.Object
    {
        public IList<UserHandle> UserProfiles => new List<UserHandle> { UserHandle.Owner };

        /// <summary>
        /// A null user gives -1 here, while Android throws on a null user.
        /// </summary>
        public long GetSerialNumberForUser(UserHandle user) => user?.Identifier ?? -1;
    }
}
