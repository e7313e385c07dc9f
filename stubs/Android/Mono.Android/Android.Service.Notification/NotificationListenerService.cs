// Stand-in of Mono.Android: Android.Service.Notification.NotificationListenerService, the base of a service that
// receives the device's notifications. Every created instance registers itself with Android.Stub.Notifications,
// which keeps the active notifications and calls OnNotificationPosted/OnNotificationRemoved on the listeners.
// (At merge: override Service.OnBind here, returning a binder, if core's Service declares it abstract.)
using System;

namespace Android.Service.Notification
{
    public abstract partial class NotificationListenerService : Android.App.Service
    {
        protected NotificationListenerService()
        {
            Stub.Notifications.Register(this);
        }

        public virtual void OnListenerConnected()
        {
        }

        public virtual void OnNotificationPosted(StatusBarNotification sbn)
        {
        }

        public virtual void OnNotificationRemoved(StatusBarNotification sbn)
        {
        }

        public StatusBarNotification[] GetActiveNotifications() => Stub.Notifications.Active();

        /// <summary>Removes every clearable (not ongoing) notification.</summary>
        public void CancelAllNotifications()
        {
            foreach (var sbn in Stub.Notifications.Active())
                if (!sbn.IsOngoing)
                    Stub.Notifications.Remove(sbn.Key);
        }

        public void CancelNotifications(string[] keys)
        {
            if (keys == null)
                return;
            foreach (string key in keys)
                Stub.Notifications.Remove(key);
        }
    }
}
