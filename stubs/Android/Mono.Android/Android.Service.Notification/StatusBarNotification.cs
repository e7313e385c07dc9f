// Stand-in of Mono.Android: Android.Service.Notification.StatusBarNotification, a posted notification with
// the package, id, tag, user and post time it came with.
namespace Android.Service.Notification
{
    public partial class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(string pkg, string opPkg, int id, string tag, int uid, int initialPid, Android.App.Notification notification, Android.OS.UserHandle user, string overrideGroupKey, long postTime)
        {
            PackageName = pkg;
            Id = id;
            Tag = tag;
            Uid = uid;
            Notification = notification;
            PostTime = postTime;
        }

        public string PackageName { get; }

        public int Id { get; }

        public string Tag { get; }

        public int Uid { get; }

        /// <summary>The user's id (0 for the owner; the stand-in device has one user).</summary>
        public int UserId { get; internal set; }

        public Android.App.Notification Notification { get; }

        public long PostTime { get; }

        /// <summary>Whether the notification is ongoing (FLAG_ONGOING_EVENT); set by the poster.</summary>
        public bool IsOngoing { get; internal set; }

        /// <summary>"userId|package|id|tag|uid", unique for a posted notification.</summary>
        public string Key => UserId + "|" + PackageName + "|" + Id + "|" + (Tag ?? "null") + "|" + Uid;

        public override string ToString() => "StatusBarNotification(pkg=" + PackageName + " id=" + Id + " tag=" + Tag + " key=" + Key + ")";
    }
}
