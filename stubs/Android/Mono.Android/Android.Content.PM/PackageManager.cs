// Stand-in of Mono.Android: Android.Content.PM.PackageManager. The device's one (DevicePackageManager) answers
// from apps.json and from the app itself.
using System.Collections.Generic;
using System.Linq;

namespace Android.Content.PM
{
    public abstract partial class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";
        public const string FeatureCameraFlash = "android.hardware.camera.flash";
        public const string FeatureBluetooth = "android.hardware.bluetooth";
        public const string FeatureWifi = "android.hardware.wifi";

        public abstract bool HasSystemFeature(string name);

        public abstract IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags);

        public abstract ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags);

        public abstract Intent GetLaunchIntentForPackage(string packageName);

        public abstract ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags);

        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);

        public abstract string GetApplicationLabel(ApplicationInfo info);

        public abstract Android.Graphics.Drawables.Drawable GetApplicationIcon(string packageName);

        public abstract Android.Content.Res.Resources GetResourcesForApplication(string packageName);

        public partial class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    /// <summary>Stand-in: the device's package manager.</summary>
    public sealed partial class DevicePackageManager : PackageManager
    {
        /// <summary>Features from device.json "features": [...]; telephony, wifi and bluetooth when the list is missing.</summary>
        public override bool HasSystemFeature(string name)
        {
            if (Android.Stub.Device.Setting("features") is System.Text.Json.Nodes.JsonArray features)
                return features.Any(f => f?.ToString() == name);
            return name == FeatureTelephony || name == FeatureWifi || name == FeatureBluetooth;
        }

        static string OwnPackage => Android.Stub.ContextImpl.Instance.PackageName;

        static ActivityInfo ActivityOf(Android.Stub.Apps.App app) => new ActivityInfo
        {
            Name = app.Activity,
            PackageName = app.Package,
            NonLocalizedLabel = app.Label,
            ApplicationInfo = AppInfoOf(app),
            ProcessName = app.Package,
        };

        static ApplicationInfo AppInfoOf(Android.Stub.Apps.App app) => new ApplicationInfo
        {
            Name = app.Package,
            PackageName = app.Package,
            NonLocalizedLabel = app.Label,
            DataDir = "/data/data/" + app.Package,
            SourceDir = "/data/app/" + app.Package + "/base.apk",
            ProcessName = app.Package,
        };

        static ApplicationInfo OwnInfo() => new ApplicationInfo
        {
            Name = OwnPackage,
            PackageName = OwnPackage,
            NonLocalizedLabel = Android.Stub.AppManifest.Label ?? "Launcher",
            DataDir = Android.Stub.Device.PathOf("data", "x").TrimEnd('x').TrimEnd('/', '\\'),
            SourceDir = System.AppContext.BaseDirectory,
            ProcessName = OwnPackage,
        };

        /// <summary>MAIN/LAUNCHER: one ResolveInfo per app of apps.json; MAIN/HOME: this launcher; PICK_ACTIVITY and
        /// APPWIDGET_PICK: the system's picker. An intent's package narrows the list.</summary>
        public override IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            // The flags are ignored, so MatchDefaultOnly narrows nothing; Android limits the list
            // to activities with the DEFAULT category when that flag is set.
            var result = new List<ResolveInfo>();
            if (intent == null)
                return result;
            if (intent.Action == Intent.ActionMain && intent.HasCategory(Intent.CategoryHome))
            {
                foreach (var name in Android.Stub.AppManifest.ActivitiesWith(Intent.ActionMain, Intent.CategoryHome))
                    result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = name, PackageName = OwnPackage, ApplicationInfo = OwnInfo() } });
                return result;
            }
            // The device's clock app answers the alarms (the settings screens are SystemActivities').
            if (intent.Component == null && intent.Package == null && intent.Action == "android.intent.action.SHOW_ALARMS")
            {
                result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = "com.android.deskclock.DeskClock", PackageName = "com.android.deskclock" }, IsDefault = true });
                return result;
            }
            // The system's own pickers (activity picker, widget picker), unless device.json's missingActivities takes them away.
            if (intent.Component == null && (intent.Action == Intent.ActionPickActivity || intent.Action == Android.Appwidget.AppWidgetManager.ActionAppwidgetPick)
                && !Android.Stub.SystemActivities.IsMissing(intent.Action))
            {
                result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = "com.android.settings.ActivityPicker", PackageName = "com.android.settings" }, IsDefault = true });
                return result;
            }
            if (intent.Action == Intent.ActionMain || intent.Component != null || intent.Package != null)
            {
                foreach (var app in Android.Stub.Apps.Installed)
                {
                    if (intent.Package != null && app.Package != intent.Package)
                        continue;
                    if (intent.Component != null && (app.Package != intent.Component.PackageName || app.Activity != intent.Component.ClassName))
                        continue;
                    // A category other than LAUNCHER/DEFAULT (e.g. an icon pack's theme category) only matches apps that list it.
                    if (intent.Categories?.Any(c => c != Intent.CategoryLauncher && c != Intent.CategoryDefault && !app.Categories.Contains(c)) == true)
                        continue;
                    result.Add(new ResolveInfo { ActivityInfo = ActivityOf(app), IsDefault = true });
                }
            }
            else
            {
                foreach (var app in Android.Stub.Apps.Installed.Where(a => a.Actions.Contains(intent.Action)))
                    result.Add(new ResolveInfo { ActivityInfo = ActivityOf(app), IsDefault = true });
            }
            string system = result.Count == 0 && intent.Component == null ? Android.Stub.SystemActivities.PackageFor(intent.Action, intent.Data?.Scheme) : null;
            if (system != null)
                result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = system + ".Main", PackageName = system }, IsDefault = true });
            return result;
        }

        /// <summary>
        /// Takes the first match, whereas Android returns its resolver (chooser) activity when
        /// several activities match and none is preferred.
        /// </summary>
        public override ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, flags).FirstOrDefault();

        public override Intent GetLaunchIntentForPackage(string packageName)
        {
            var app = Android.Stub.Apps.Find(packageName);
            if (app == null)
                return null;
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.SetClassName(app.Package, app.Activity);
            intent.SetFlags(ActivityFlags.NewTask);
            return intent;
        }

        /// <summary>
        /// The flags are ignored and ApplicationInfo.Flags is never set, so System and Debuggable
        /// always read as clear.
        /// </summary>
        public override ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == OwnPackage)
                return OwnInfo();
            var app = Android.Stub.Apps.Find(packageName) ?? throw new NameNotFoundException(packageName);
            return AppInfoOf(app);
        }

        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var info = GetApplicationInfo(packageName, flags);
            // Versions are fixed here: other packages get VersionName "1.0", and every package
            // gets VersionCode and LongVersionCode 1, where Android reports each package's own
            // versions.
            string version = packageName == OwnPackage ? (typeof(DevicePackageManager).Assembly.GetName().Version?.ToString() ?? "1.0") : "1.0";
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = packageName == OwnPackage ? Android.Stub.Device.Setting("appVersion")?.ToString() ?? Android.Stub.AppManifest.VersionName ?? "1.0.0" : version,
                VersionCode = 1,
                LongVersionCode = 1,
                ApplicationInfo = info,
            };
        }

        public override string GetApplicationLabel(ApplicationInfo info) => info?.NonLocalizedLabel ?? info?.PackageName;

        /// <summary>A placeholder icon (missing art), after checking that the package exists.</summary>
        public override Android.Graphics.Drawables.Drawable GetApplicationIcon(string packageName)
        {
            if (packageName != OwnPackage && Android.Stub.Apps.Find(packageName) == null)
                throw new NameNotFoundException(packageName);
            return PlaceholderIcon();
        }

        /// <summary>A blank 48x48 bitmap icon: app icons are bitmaps (or adaptive icons) on a device.</summary>
        internal static Android.Graphics.Drawables.Drawable PlaceholderIcon() =>
            new Android.Graphics.Drawables.BitmapDrawable(null, Android.Graphics.Bitmap.CreateBitmap(48, 48, Android.Graphics.Bitmap.Config.Argb8888));

        public override Android.Content.Res.Resources GetResourcesForApplication(string packageName)
        {
            if (packageName != OwnPackage && Android.Stub.Apps.Find(packageName) == null)
                throw new NameNotFoundException(packageName);
            return (Android.Content.Res.Resources)Android.Stub.PackageResources.Of(packageName) ?? Android.Stub.ContextImpl.Instance.Resources;
        }
    }
}
