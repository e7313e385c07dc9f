// Part of the Android stand-in, not of Android: the device's notification list. The host (command
// `notify PACKAGE "title" "text" [uri]`) or a test posts notifications here; each running
// NotificationListenerService instance (they register when created) gets OnNotificationPosted /
// OnNotificationRemoved, and GetActiveNotifications lists what is posted and not removed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

        /// <summary>A Notification with the title and text in its extras. Notification and Bundle belong to another
        /// part of the stand-in, so they are built through their public members by name: a parameterless
        /// constructor with the Extras property (a Bundle) and Bundle.PutString, or else Notification.Builder
        /// (constructed with a null context) with SetContentTitle/SetContentText/Build.</summary>
        static Android.App.Notification NewNotification(string title, string text)
        {
            var notificationType = typeof(Android.App.Notification);
            var constructor = notificationType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (constructor == null)
                return Build(title, text) ?? throw new InvalidOperationException("Android.App.Notification can be made neither directly nor by its Builder");
            var notification = (Android.App.Notification)constructor.Invoke(null);
            var extrasProperty = notificationType.GetProperty("Extras", BindingFlags.Public | BindingFlags.Instance);
            object extras = extrasProperty?.GetValue(notification);
            if (extras == null && extrasProperty != null && extrasProperty.CanWrite)
            {
                extras = Activator.CreateInstance(extrasProperty.PropertyType, true);
                extrasProperty.SetValue(notification, extras);
            }
            var putString = extras?.GetType().GetMethod("PutString", new[] { typeof(string), typeof(string) });
            putString?.Invoke(extras, new object[] { Constant("ExtraTitle", "android.title"), title });
            putString?.Invoke(extras, new object[] { Constant("ExtraText", "android.text"), text });
            var when = notificationType.GetProperty("When", BindingFlags.Public | BindingFlags.Instance);
            if (when != null && when.CanWrite && when.PropertyType == typeof(long))
                when.SetValue(notification, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            return notification;
        }

        static Android.App.Notification Build(string title, string text)
        {
            var builderType = typeof(Android.App.Notification).GetNestedType("Builder");
            if (builderType == null)
                return null;
            object builder = null;
            foreach (var ctor in builderType.GetConstructors())
            {
                var parameters = ctor.GetParameters();
                if (parameters.Length >= 1 && parameters.Length <= 2 && parameters[0].ParameterType == typeof(Android.Content.Context)
                    && (parameters.Length == 1 || parameters[1].ParameterType == typeof(string)))
                {
                    builder = ctor.Invoke(parameters.Length == 1 ? new object[] { null } : new object[] { null, "default" });
                    break;
                }
            }
            if (builder == null)
                return null;
            builderType.GetMethod("SetContentTitle", new[] { typeof(string) })?.Invoke(builder, new object[] { title });
            builderType.GetMethod("SetContentText", new[] { typeof(string) })?.Invoke(builder, new object[] { text });
            return builderType.GetMethod("Build", Type.EmptyTypes)?.Invoke(builder, null) as Android.App.Notification;
        }

        static string Constant(string name, string fallback)
        {
            var field = typeof(Android.App.Notification).GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field?.GetValue(null) as string ?? fallback;
        }
    }
}
