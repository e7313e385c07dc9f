// Part of the Android stand-in, not of Android: the context that does the device's work for every
// ContextWrapper (Activity, Service, Application): files under the device folder, preferences, system
// services, receivers and broadcasts, starting activities and services, permissions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Stub
{
    public sealed partial class ContextImpl : Context
    {
        static ContextImpl instance;
        static readonly object gate = new object();

        /// <summary>The system service names and the types of their managers (made on first use).</summary>
        public static readonly Dictionary<string, Type> ServiceTypes = new Dictionary<string, Type>
        {
            [ActivityService] = typeof(Android.App.ActivityManager),
            [AppWidgetService] = typeof(Android.Appwidget.AppWidgetManager),
            [AudioService] = typeof(Android.Media.AudioManager),
            [ClipboardService] = typeof(Android.Content.ClipboardManager),
            [ConnectivityService] = typeof(Android.Net.ConnectivityManager),
            [DevicePolicyService] = typeof(Android.App.Admin.DevicePolicyManager),
            [InputMethodService] = typeof(Android.Views.InputMethods.InputMethodManager),
            [KeyguardService] = typeof(Android.App.KeyguardManager),
            [LauncherAppsService] = typeof(Android.Content.PM.LauncherApps),
            [LayoutInflaterService] = typeof(Android.Views.LayoutInflater),
            [NfcService] = typeof(Android.Nfc.NfcManager),
            [NotificationService] = typeof(Android.App.NotificationManager),
            [StatusBarService] = typeof(Android.App.StatusBarManager),
            [StorageService] = typeof(Android.OS.Storage.StorageManager),
            [TelephonyService] = typeof(Android.Telephony.TelephonyManager),
            [UserService] = typeof(Android.OS.UserManager),
            [VibratorService] = typeof(Android.OS.Vibrator),
            [WallpaperService] = typeof(Android.App.WallpaperManager),
            [WifiService] = typeof(Android.Net.Wifi.WifiManager),
            [WindowService] = typeof(Android.Views.WindowManager),
        };

        readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Owner)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        readonly Dictionary<string, Android.App.Service> runningServices = new Dictionary<string, Android.App.Service>();
        Android.Content.Res.Resources resources;
        ContentResolver contentResolver;
        Android.App.Application application;
        Android.Content.PM.PackageManager packageManager;
        bool creatingInflater;

        static bool listening;

        ContextImpl()
        {
            // A stand-in service may ask the device for a system broadcast (Device.BroadcastRequested, when the
            // device has that event): it is delivered to the registered receivers like SendBroadcast.
            if (listening)
                return;
            listening = true;
            var requested = typeof(Device).GetEvent("BroadcastRequested");
            requested?.AddEventHandler(null, new Action<string>(action => Instance.Deliver(new Intent(action))));
        }

        /// <summary>The device's one base context.</summary>
        public static ContextImpl Instance
        {
            get
            {
                lock (gate)
                    return instance ??= new ContextImpl();
            }
        }

        /// <summary>Forgets everything kept (the device restarts the app), e.g. between tests.</summary>
        public static void Reset()
        {
            lock (gate)
                instance = null;
            SharedPreferences.Reset();
        }

        public override Context ApplicationContext
        {
            get
            {
                lock (gate)
                {
                    if (application == null)
                    {
                        application = new Android.App.Application();
                        application.Attach(this);
                    }
                    return application;
                }
            }
        }

        public override string PackageName => AppManifest.PackageName;

        public override Android.Content.PM.PackageManager PackageManager => packageManager ??= new Android.Content.PM.DevicePackageManager();

        public override Android.Content.PM.ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, 0);

        public override Android.Content.Res.Resources Resources
        {
            get
            {
                lock (gate)
                    return resources ??= (Android.Content.Res.Resources)Instances.Create(typeof(Android.Content.Res.Resources), this);
            }
        }

        public override ContentResolver ContentResolver
        {
            get
            {
                lock (gate)
                    return contentResolver ??= (ContentResolver)Instances.Create(typeof(ContentResolver), this);
            }
        }

        public override Android.OS.Looper MainLooper => Android.OS.Looper.MainLooper;

        static Java.IO.File Folder(params string[] parts)
        {
            string path = Device.PathOf(parts);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public override Java.IO.File FilesDir => Folder("data", "files");

        public override Java.IO.File CacheDir => Folder("data", "cache");

        public override Java.IO.File DataDir => Folder("data");

        /// <summary>On Android this folder lies under the path of the primary volume (/storage/emulated/0, also
        /// /storage/self/primary), which code tells from a removable card by that path; here it is the same folder
        /// of the device's sdcard/, reached through this process's own view of the file system (/proc/self/root).</summary>
        public override Java.IO.File GetExternalFilesDir(string type)
        {
            var folder = type == null ? Folder("sdcard", "Android", "data", PackageName, "files") : Folder("sdcard", "Android", "data", PackageName, "files", type);
            return new Java.IO.File("/proc/self/root" + System.IO.Path.GetFullPath(folder.Path));
        }

        public override Java.IO.File[] GetExternalFilesDirs(string type) => new[] { GetExternalFilesDir(type) };

        public override Java.IO.File ExternalCacheDir => Folder("sdcard", "Android", "data", PackageName, "cache");

        public override Java.IO.File GetDir(string name, FileCreationMode mode) => Folder("data", "app_" + name);

        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == null)
                return null;
            lock (gate)
            {
                if (services.TryGetValue(name, out var service))
                    return service;
                service = ViewTree.SystemService(this, name) as Java.Lang.Object;
                if (service != null)
                {
                    services[name] = service;
                    return service;
                }
                if (!ServiceTypes.TryGetValue(name, out var type))
                    return null;
                if (name == LayoutInflaterService)
                {
                    if (creatingInflater)
                        return null;
                    creatingInflater = true;
                    try
                    {
                        service = Android.Views.LayoutInflater.From(this);
                    }
                    finally
                    {
                        creatingInflater = false;
                    }
                }
                else if (name == VibratorService)
                {
                    service = new Android.OS.DeviceVibrator();
                }
                else if (!type.IsInterface)
                {
                    service = Instances.Create(type, this) as Java.Lang.Object;
                }
                if (service != null)
                    services[name] = service;
                return service;
            }
        }

        public override void StartActivity(Intent intent) => StartActivity(intent, null);

        /// <summary>
        /// The options bundle is ignored here, so launch options that Android would apply have no
        /// effect.
        /// </summary>
        public override void StartActivity(Intent intent, Android.OS.Bundle options) => ActivityThread.StartActivityFromApp(intent, -1, null);

        public override ComponentName StartService(Intent service)
        {
            Device.Send("intent", "startService " + service);
            var type = ActivityThread.FindAppType(service?.Component?.ClassName);
            // Where the class is missing or is not a Service, this stub returns the intent's
            // component; Android returns null when no such service exists.
            if (type == null || !typeof(Android.App.Service).IsAssignableFrom(type))
                return service?.Component;
            string key = type.FullName;
            ActivityThread.OnMain(() =>
            {
                if (!runningServices.TryGetValue(key, out var running))
                {
                    running = (Android.App.Service)Instances.Create(type, this);
                    running.Attach(this);
                    runningServices[key] = running;
                    running.OnCreate();
                }
                // Every start passes start ID 1 here, while Android gives each start of a service
                // a new, increasing ID.
                running.OnStartCommand(service, Android.App.StartCommandFlags.None, 1);
            });
            return service.Component;
        }

        /// <summary>
        /// Unlike Android, the stub does not require the started service to call StartForeground
        /// soon afterward.
        /// </summary>
        public override ComponentName StartForegroundService(Intent service) => StartService(service);

        public override bool StopService(Intent service)
        {
            Device.Send("intent", "stopService " + service);
            var type = ActivityThread.FindAppType(service?.Component?.ClassName);
            if (type == null)
                return false;
            bool found = runningServices.TryGetValue(type.FullName, out var running);
            if (found)
            {
                runningServices.Remove(type.FullName);
                ActivityThread.OnMain(running.OnDestroy);
            }
            return found;
        }

        /// <summary>Stand-in: the services started and not stopped.</summary>
        public IReadOnlyCollection<Android.App.Service> RunningServices => runningServices.Values.ToList();

        public override void SendBroadcast(Intent intent) => Deliver(intent);

        /// <summary>Delivers an intent, on the main thread, to every registered receiver whose filter matches it.</summary>
        public void Deliver(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Owner)> matching;
            lock (gate)
                matching = receivers.Where(r => r.Filter != null && r.Filter.Matches(intent)).ToList();
            foreach (var (receiver, _, owner) in matching)
                ActivityThread.OnMain(() => receiver.OnReceive(owner, intent));
        }

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Register(receiver, filter, this);

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) => Register(receiver, filter, this);

        /// <summary>
        /// The flags are ignored in this stub; on Android they decide whether other apps'
        /// broadcasts may reach the receiver.
        /// </summary>
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => Register(receiver, filter, this);

        /// <summary>Keeps a receiver; the sticky battery intent is answered from device.json.</summary>
        public Intent Register(BroadcastReceiver receiver, IntentFilter filter, Context owner)
        {
            if (receiver != null)
                lock (gate)
                    receivers.Add((receiver, filter, owner));
            // Only the battery action gets a sticky reply here; Android returns the last sticky
            // broadcast for any action the filter matches.
            if (filter != null && filter.HasAction(Intent.ActionBatteryChanged))
                return StickyBattery();
            return null;
        }

        static Intent StickyBattery()
        {
            var intent = new Intent(Intent.ActionBatteryChanged);
            var level = Device.Setting("battery", "level");
            // Without a level setting, the intent carries no extras, unlike Android's battery
            // broadcast, which always has them.
            if (level == null)
                return intent;
            intent.PutExtra("level", (int)level.GetValue<double>());
            intent.PutExtra("scale", 100);
            var charging = Device.Setting("battery", "charging");
            bool isCharging = charging != null && charging.GetValue<bool>();
            // Status is only charging (2) or discharging (3), and plugged is only AC (1) or none;
            // Android also reports full, not charging, USB and wireless.
            intent.PutExtra("status", isCharging ? 2 : 3);
            intent.PutExtra("plugged", isCharging ? 1 : 0);
            return intent;
        }

        public override void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (gate)
            {
                int removed = receivers.RemoveAll(r => r.Receiver == receiver);
                if (removed == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Stand-in: the receivers registered now.</summary>
        public IReadOnlyList<BroadcastReceiver> Receivers
        {
            get { lock (gate) return receivers.Select(r => r.Receiver).ToList(); }
        }

        /// <summary>True when device.json's "deniedPermissions" names the permission.</summary>
        public static bool IsDenied(string permission)
        {
            var denied = Device.Setting("deniedPermissions") as System.Text.Json.Nodes.JsonArray;
            return denied != null && denied.Any(n => n?.ToString() == permission);
        }

        /// <summary>Granted when the manifest lists the permission, unless device.json's "deniedPermissions" names it.</summary>
        public static bool IsGranted(string permission)
        {
            // A null permission gives false here, whereas Android throws IllegalArgumentException.
            if (permission == null)
                return false;
            if (IsDenied(permission))
                return false;
            // Any permission the manifest lists counts as granted; on Android, dangerous
            // permissions also need the user's grant at run time.
            return AppManifest.Permissions.Contains(permission);
        }

        public override Android.Content.PM.Permission CheckSelfPermission(string permission) =>
            IsGranted(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;

        public override Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) => CheckSelfPermission(permission);
    }
}
