// Stand-in of Mono.Android: Android.App.Admin.DevicePolicyManager and DeviceAdminReceiver. An admin becomes
// active when the host answers the ADD_DEVICE_ADMIN request with OK (or device.json "deviceAdminActive": true).
using System.Collections.Generic;
using Android.Content;

namespace Android.App.Admin
{
    public partial class DevicePolicyManager : Java.Lang.Object
    {
        public const string ActionAddDeviceAdmin = "android.app.action.ADD_DEVICE_ADMIN";
        public const string ExtraDeviceAdmin = "android.app.extra.DEVICE_ADMIN";
        public const string ExtraAddExplanation = "android.app.extra.ADD_EXPLANATION";

        static readonly HashSet<string> active = new HashSet<string>();

        public bool IsAdminActive(ComponentName admin)
        {
            if (Android.Stub.Device.Setting("deviceAdminActive")?.GetValue<bool>() == true)
                return true;
            lock (active)
                return admin != null && active.Contains(admin.FlattenToString());
        }

        /// <summary>Stand-in: makes an admin active (what the system does when the user agrees).</summary>
        public static void Activate(ComponentName admin)
        {
            lock (active)
                active.Add(admin.FlattenToString());
        }

        public void RemoveActiveAdmin(ComponentName admin)
        {
            // Any component is removed here; Android throws SecurityException unless the caller
            // owns that admin.
            lock (active)
                active.Remove(admin.FlattenToString());
        }

        /// <summary>
        /// Only recorded; Android locks the device, and throws SecurityException unless the caller
        /// is an active admin with the force-lock policy.
        /// </summary>
        public void LockNow() => Android.Stub.Device.Send("intent", "lock screen");
    }

    public partial class DeviceAdminReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent?.Action == "android.app.action.DEVICE_ADMIN_ENABLED")
                OnEnabled(context, intent);
            else if (intent?.Action == "android.app.action.DEVICE_ADMIN_DISABLED")
                OnDisabled(context, intent);
        }

        public virtual void OnEnabled(Context context, Intent intent)
        {
        }

        public virtual void OnDisabled(Context context, Intent intent)
        {
        }
    }
}
