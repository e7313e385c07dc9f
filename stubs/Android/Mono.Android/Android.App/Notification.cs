// Stand-in of Mono.Android: Android.App.Notification, NotificationChannel, NotificationManager. A posted
// notification is recorded on the device as "notification: title | text".
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public partial class Notification : Java.Lang.Object, IParcelable
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public const string ExtraSubText = "android.subText";
        public const string ExtraBigText = "android.bigText";
        public const string ExtraProgress = "android.progress";
        public const string ExtraProgressMax = "android.progressMax";
        public const string ExtraProgressIndeterminate = "android.progressIndeterminate";
        public const string ExtraPicture = "android.picture";
        public const string ExtraMediaSession = "android.mediaSession";

        public Notification()
        {
        }

        public Bundle Extras { get; set; } = new Bundle();

        public long When { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public string TickerText { get; set; }

        public PendingIntent ContentIntent { get; set; }

        public string Category { get; set; }

        public string ChannelId { get; set; }

        public Action[] Actions { get; set; }

        public NotificationFlags Flags { get; set; }

        public int SmallIconId { get; set; }

        public Android.Graphics.Drawables.Icon SmallIcon { get; set; }

        public Android.Graphics.Drawables.Icon LargeIcon { get; set; }

        public Android.Widget.RemoteViews ContentView { get; set; }

        public Android.Graphics.Drawables.Icon GetLargeIcon() => LargeIcon;

        public override string ToString() => (Extras?.GetString(ExtraTitle) ?? "") + " | " + (Extras?.GetString(ExtraText) ?? "");

        public partial class Action : Java.Lang.Object, IParcelable
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                IconId = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int IconId { get; }

            public Android.Graphics.Drawables.Icon Icon { get; set; }

            public string Title { get; }

            public PendingIntent ActionIntent { get; }

            public Bundle Extras { get; } = new Bundle();
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) { notification.Extras.PutString(ExtraTitle, title); return this; }

            public Builder SetContentText(string text) { notification.Extras.PutString(ExtraText, text); return this; }

            public Builder SetSmallIcon(int icon) { notification.SmallIconId = icon; return this; }

            /// <summary>
            /// Passing false leaves AutoCancel set if it was already set; on Android, false clears
            /// the flag.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) { if (autoCancel) notification.Flags |= NotificationFlags.AutoCancel; return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Notification Build()
            {
                return notification;
            }
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        ShowLights = 1,
        OngoingEvent = 2,
        Insistent = 4,
        OnlyAlertOnce = 8,
        AutoCancel = 16,
        NoClear = 32,
        ForegroundService = 64,
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum InterruptionFilter
    {
        Unknown = 0,
        All = 1,
        Priority = 2,
        None = 3,
        Alarms = 4,
    }

    public sealed partial class NotificationChannel : Java.Lang.Object, IParcelable
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public NotificationImportance Importance { get; set; }

        public string Description { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        static readonly Dictionary<(string, int), Notification> active = new Dictionary<(string, int), Notification>();
        static InterruptionFilter filter = InterruptionFilter.All;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
                channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        /// <summary>
        /// A notification is stored and sent even when its ChannelId names no created channel; on
        /// Android 8 and later such a notification is not posted.
        /// </summary>
        public void Notify(string tag, int id, Notification notification)
        {
            lock (active)
                active[(tag, id)] = notification;
            Android.Stub.Device.Send("notification", notification.ToString());
        }

        /// <summary>Stand-in: the notifications the app posted and did not cancel.</summary>
        public IReadOnlyList<Notification> Posted
        {
            get { lock (active) return active.Values.ToList(); }
        }

        /// <summary>Granted unless device.json's "deniedPermissions" lists android.permission.ACCESS_NOTIFICATION_POLICY.</summary>
        public bool IsNotificationPolicyAccessGranted => !Android.Stub.ContextImpl.IsDenied("android.permission.ACCESS_NOTIFICATION_POLICY");

        public InterruptionFilter CurrentInterruptionFilter => filter;

        /// <summary>Sets the device's Do Not Disturb mode; recorded as "system: interruption filter VALUE".</summary>
        public void SetInterruptionFilter(InterruptionFilter interruptionFilter)
        {
            filter = interruptionFilter;
            Android.Stub.Device.Send("system", "interruption filter " + interruptionFilter);
        }
    }
}
