// Stand-in of Mono.Android: Android.Content.Context and ContextWrapper. The device's work is done by
// Android.Stub.ContextImpl; wrappers (Activity, Service, Application) hand every call to their base context.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string AppWidgetService = "appwidget";
        public const string AudioService = "audio";
        public const string BatteryService = "batterymanager";
        public const string BluetoothService = "bluetooth";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string DevicePolicyService = "device_policy";
        public const string DisplayService = "display";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LauncherAppsService = "launcherapps";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string MediaSessionService = "media_session";
        public const string NfcService = "nfc";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string ShortcutService = "shortcut";
        public const string StatusBarService = "statusbar";
        public const string StorageService = "storage";
        public const string TelephonyService = "phone";
        public const string UserService = "user";
        public const string VibratorService = "vibrator";
        public const string WallpaperService = "wallpaper";
        public const string WifiService = "wifi";
        public const string WindowService = "window";
        public const string FingerprintService = "fingerprint";

        protected Context()
        {
        }

        protected Context(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract Context ApplicationContext { get; }

        public abstract string PackageName { get; }

        public abstract Android.Content.PM.PackageManager PackageManager { get; }

        public abstract Android.Content.PM.ApplicationInfo ApplicationInfo { get; }

        public abstract Android.Content.Res.Resources Resources { get; }

        public abstract ContentResolver ContentResolver { get; }

        public abstract Android.OS.Looper MainLooper { get; }

        public abstract Java.IO.File FilesDir { get; }

        public abstract Java.IO.File CacheDir { get; }

        public abstract Java.IO.File DataDir { get; }

        public abstract Java.IO.File GetExternalFilesDir(string type);

        public abstract Java.IO.File[] GetExternalFilesDirs(string type);

        public abstract Java.IO.File ExternalCacheDir { get; }

        public abstract Java.IO.File GetDir(string name, FileCreationMode mode);

        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);

        public abstract Java.Lang.Object GetSystemService(string name);

        public abstract void StartActivity(Intent intent);

        public abstract void StartActivity(Intent intent, Android.OS.Bundle options);

        public abstract ComponentName StartService(Intent service);

        public abstract ComponentName StartForegroundService(Intent service);

        public abstract bool StopService(Intent service);

        public abstract void SendBroadcast(Intent intent);

        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);

        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags);

        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags);

        public abstract void UnregisterReceiver(BroadcastReceiver receiver);

        public abstract Android.Content.PM.Permission CheckSelfPermission(string permission);

        public abstract Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission);

        int themeResId;
        Android.Content.Res.Resources.Theme theme;

        /// <summary>Sets the context's theme (a style resource); the Theme is made from it on first use.</summary>
        public virtual void SetTheme(int resid)
        {
            themeResId = resid;
            theme = null;
        }

        public virtual Android.Content.Res.Resources.Theme Theme
        {
            get
            {
                if (theme == null)
                {
                    theme = Resources.NewTheme();
                    if (themeResId != 0)
                        theme.ApplyStyle(themeResId, true);
                }
                return theme;
            }
        }

        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        /// <summary>A context for another package: this device's context with that package name (NameNotFoundException when it is not installed).</summary>
        public virtual Context CreatePackageContext(string packageName, PackageContextFlags flags)
        {
            if (packageName != PackageName && Android.Stub.Apps.Find(packageName) == null)
                throw new Android.Content.PM.PackageManager.NameNotFoundException(packageName);
            return new Android.Stub.PackageContext(this, packageName);
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        protected ContextWrapper(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context BaseContext { get; private set; }

        /// <summary>Attaches the context that does the work (done once, by the stand-in's ActivityThread).</summary>
        protected virtual void AttachBaseContext(Context @base)
        {
            BaseContext = @base;
        }

        /// <summary>Stand-in: attaches the base context from outside (ActivityThread, Service creation).</summary>
        internal void Attach(Context @base) => AttachBaseContext(@base);

        Context Base => BaseContext ?? Android.Stub.ContextImpl.Instance;

        public override Context ApplicationContext => Base.ApplicationContext;

        public override string PackageName => Base.PackageName;

        public override Android.Content.PM.PackageManager PackageManager => Base.PackageManager;

        public override Android.Content.PM.ApplicationInfo ApplicationInfo => Base.ApplicationInfo;

        public override Android.Content.Res.Resources Resources => Base.Resources;

        public override ContentResolver ContentResolver => Base.ContentResolver;

        public override Android.OS.Looper MainLooper => Base.MainLooper;

        public override Java.IO.File FilesDir => Base.FilesDir;

        public override Java.IO.File CacheDir => Base.CacheDir;

        public override Java.IO.File DataDir => Base.DataDir;

        public override Java.IO.File GetExternalFilesDir(string type) => Base.GetExternalFilesDir(type);

        public override Java.IO.File[] GetExternalFilesDirs(string type) => Base.GetExternalFilesDirs(type);

        public override Java.IO.File ExternalCacheDir => Base.ExternalCacheDir;

        public override Java.IO.File GetDir(string name, FileCreationMode mode) => Base.GetDir(name, mode);

        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Base.GetSharedPreferences(name, mode);

        public override Java.Lang.Object GetSystemService(string name) => Base.GetSystemService(name);

        public override void StartActivity(Intent intent) => Base.StartActivity(intent);

        public override void StartActivity(Intent intent, Android.OS.Bundle options) => Base.StartActivity(intent, options);

        public override ComponentName StartService(Intent service) => Base.StartService(service);

        public override ComponentName StartForegroundService(Intent service) => Base.StartForegroundService(service);

        public override bool StopService(Intent service) => Base.StopService(service);

        public override void SendBroadcast(Intent intent) => Base.SendBroadcast(intent);

        // A receiver gets the context it was registered with (this activity or service) in OnReceive.
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) =>
            Base is Android.Stub.ContextImpl impl ? impl.Register(receiver, filter, this) : Base.RegisterReceiver(receiver, filter);

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) =>
            Base is Android.Stub.ContextImpl impl ? impl.Register(receiver, filter, this) : Base.RegisterReceiver(receiver, filter, flags);

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) =>
            Base is Android.Stub.ContextImpl impl ? impl.Register(receiver, filter, this) : Base.RegisterReceiver(receiver, filter, flags);

        public override void UnregisterReceiver(BroadcastReceiver receiver) => Base.UnregisterReceiver(receiver);

        public override Android.Content.PM.Permission CheckSelfPermission(string permission) => Base.CheckSelfPermission(permission);

        public override Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) => Base.CheckCallingOrSelfPermission(permission);
    }

    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
        MultiProcess = 4,
    }

    [Flags]
    public enum PackageContextFlags
    {
        IncludeCode = 1,
        IgnoreSecurity = 2,
        Restricted = 4,
    }

    [Flags]
    public enum ReceiverFlags
    {
        VisibleToInstantApps = 1,
        Exported = 2,
        NotExported = 4,
    }
}
