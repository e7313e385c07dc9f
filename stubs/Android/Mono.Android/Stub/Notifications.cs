// Part of the Android stand-in, not of Android: the device's notification list. The host (command
// `notify PACKAGE "title" "text" [uri]`) or a test posts notifications here; each running
// NotificationListenerService instance (they register when created) gets OnNotificationPosted /
// OnNotificationRemoved, and GetActiveNotifications lists what is posted and not removed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Service.Notification;

namespace Android.Stub
{
    public static partial class Notifications
    {
        static readonly List<NotificationListenerService> listeners = new List<NotificationListenerService>();
        static readonly List<StatusBarNotification> active = new List<StatusBarNotification>();
        static int nextId = 1;

        /// <summary>The listener service instances that receive notifications.</summary>
        public static IReadOnlyList<NotificationListenerService> Listeners
        {
            get { lock (listeners) return listeners.ToArray(); }
        }

        internal static void Register(NotificationListenerService service)
        {
            lock (listeners)
                if (!listeners.Contains(service))
                    listeners.Add(service);
        }

        /// <summary>Stops an instance receiving notifications (e.g. when the host destroys the service).</summary>
        public static void Unregister(NotificationListenerService service)
        {
            lock (listeners)
                listeners.Remove(service);
        }

        /// <summary>Tells every registered listener that it is connected (as the system does after binding).</summary>
        public static void Connect()
        {
            foreach (var listener in Listeners)
                listener.OnListenerConnected();
        }

        public static StatusBarNotification[] Active()
        {
            lock (active)
                return active.ToArray();
        }

        public static StatusBarNotification[] Active(string[] keys)
        {
            lock (active)
                return keys == null ? active.ToArray() : active.Where(n => keys.Contains(n.Key)).ToArray();
        }

        /// <summary>Posts a notification of another app with a title and a text (the extras "android.title" and
        /// "android.text"), and calls OnNotificationPosted on the listeners. Returns the posted notification.</summary>
        public static StatusBarNotification Post(string package, string title, string text)
        {
            return Post(package, NewNotification(title, text), null, 0);
        }

        /// <summary>Posts a notification whose tap opens the uri (its content intent: ACTION_VIEW of the uri in the package).</summary>
        public static StatusBarNotification Post(string package, string title, string text, string uri)
        {
            var notification = NewNotification(title, text);
            var open = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri)).SetPackage(package);
            notification.ContentIntent = Android.App.PendingIntent.GetActivity(null, 0, open, Android.App.PendingIntentFlags.Immutable);
            return Post(package, notification, null, 0);
        }

        /// <summary>Posts a ready notification (e.g. one the app built with Notification.Builder); id 0 picks a new id.
        /// A notification with the same package, id and tag replaces the earlier one.</summary>
        public static StatusBarNotification Post(string package, Android.App.Notification notification, string tag, int id)
        {
            if (id == 0)
                id = nextId++;
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var sbn = new StatusBarNotification(package, package, id, tag, 10000 + Math.Abs((package ?? "").GetHashCode() % 10000), 0, notification, null, null, now);
            lock (active)
            {
                active.RemoveAll(n => n.Key == sbn.Key);
                active.Add(sbn);
            }
            foreach (var listener in Listeners)
                listener.OnNotificationPosted(sbn);
            return sbn;
        }

        /// <summary>Removes a posted notification by its key and calls OnNotificationRemoved on the listeners.</summary>
        public static bool Remove(string key)
        {
            StatusBarNotification sbn;
            lock (active)
            {
                sbn = active.FirstOrDefault(n => n.Key == key);
                if (sbn == null)
                    return false;
                active.Remove(sbn);
            }
            foreach (var listener in Listeners)
                listener.OnNotificationRemoved(sbn);
            return true;
        }

        /// <summary>Removes every notification of a package (as when the app is uninstalled or cancels all).</summary>
        public static int RemovePackage(string package)
        {
            int count = 0;
            foreach (var sbn in Active().Where(n => n.PackageName == package))
                if (Remove(sbn.Key))
                    count++;
            return count;
        }

        /// <summary>A Notification with the title and text in its extras.</summary>
        static Android.App.Notification NewNotification(string title, string text) =>
            new Android.App.Notification.Builder(null, null).SetContentTitle(title).SetContentText(text).Build();
    }
}
