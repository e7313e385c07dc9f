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

        public const string ServiceInterface = "android.service.notification.NotificationListenerService";

        public virtual void OnListenerConnected()
        {
        }

        public virtual void OnListenerDisconnected()
        {
        }

        public virtual void OnNotificationPosted(StatusBarNotification sbn)
        {
        }

        public virtual void OnNotificationRemoved(StatusBarNotification sbn)
        {
        }

        public StatusBarNotification[] GetActiveNotifications() => Stub.Notifications.Active();

        public StatusBarNotification[] GetActiveNotifications(string[] keys) => Stub.Notifications.Active(keys);

        public void CancelNotification(string key) => Stub.Notifications.Remove(key);

        public void CancelNotifications(string[] keys)
        {
            if (keys == null)
                return;
            foreach (string key in keys)
                Stub.Notifications.Remove(key);
        }

        public void CancelAllNotifications()
        {
            foreach (var sbn in Stub.Notifications.Active())
                if (sbn.IsClearable)
                    Stub.Notifications.Remove(sbn.Key);
        }

        /// <summary>Stops this instance receiving notifications (the stand-in's counterpart of unbinding).</summary>
        public void RequestUnbind()
        {
            Stub.Notifications.Unregister(this);
            OnListenerDisconnected();
        }
    }
}
