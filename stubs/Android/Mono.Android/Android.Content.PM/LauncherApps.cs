// Stand-in of Mono.Android: Android.Content.PM.LauncherApps, LauncherActivityInfo and ShortcutInfo, answered
// from apps.json (one user; shortcuts only where an app lists "shortcuts").
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content.PM
{
    public partial class LauncherApps : Java.Lang.Object
    {
        public const string ActionConfirmPinShortcut = "android.content.pm.action.CONFIRM_PIN_SHORTCUT";
        public const string ExtraPinItemRequest = "android.content.pm.extra.PIN_ITEM_REQUEST";

        public IList<UserHandle> Profiles => new List<UserHandle> { UserHandle.Owner };

        /// <summary>The launchable activities of a package (all packages when null) for the user.</summary>
        public IList<LauncherActivityInfo> GetActivityList(string packageName, UserHandle user) =>
            Android.Stub.Apps.Installed.Where(a => packageName == null || a.Package == packageName)
                .Select(a => new LauncherActivityInfo(a, user ?? UserHandle.Owner)).ToList();

        /// <summary>
        /// The user, source bounds and options are ignored; the launch intent is only sent to the
        /// device as text, where Android would start the activity for that user.
        /// </summary>
        public void StartMainActivity(ComponentName component, UserHandle user, Android.Graphics.Rect sourceBounds, Bundle opts)
        {
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(component).SetFlags(ActivityFlags.NewTask);
            Android.Stub.Device.Send("intent", intent.ToString());
        }

        /// <summary>
        /// The query's flags are never applied, so every shortcut listed in apps.json comes back,
        /// where Android returns only the kinds of shortcut the flags ask for.
        /// </summary>
        public IList<ShortcutInfo> GetShortcuts(ShortcutQuery query, UserHandle user)
        {
            var result = new List<ShortcutInfo>();
            foreach (var app in Android.Stub.Apps.Installed)
            {
                if (query?.Package != null && app.Package != query.Package)
                    continue;
                foreach (var (id, label) in app.Shortcuts)
                {
                    result.Add(new ShortcutInfo(id, app.Package, label, new ComponentName(app.Package, app.Activity), user ?? UserHandle.Owner));
                }
            }
            return result;
        }

        /// <summary>Records the shortcut started; ActivityNotFoundException when apps.json has no such shortcut.</summary>
        public void StartShortcut(string packageName, string shortcutId, Android.Graphics.Rect sourceBounds, Bundle startActivityOptions, UserHandle user)
        {
            var app = Android.Stub.Apps.Find(packageName);
            if (app == null || !app.Shortcuts.Any(s => s.Id == shortcutId))
                throw new ActivityNotFoundException("Shortcut could not be started: " + packageName + "/" + shortcutId);
            Android.Stub.Device.Send("intent", "shortcut " + packageName + "/" + shortcutId);
        }

        public Android.Graphics.Drawables.Drawable GetShortcutBadgedIconDrawable(ShortcutInfo shortcut, int density) => DevicePackageManager.PlaceholderIcon();

        public PinItemRequest GetPinItemRequest(Intent intent) => intent?.GetParcelableExtra(ExtraPinItemRequest) as PinItemRequest;

        public partial class ShortcutQuery : Java.Lang.Object
        {
            internal string Package { get; private set; }

            internal LauncherAppsShortcutQueryFlags Flags { get; private set; }

            public ShortcutQuery SetPackage(string packageName) { Package = packageName; return this; }

            public ShortcutQuery SetQueryFlags(LauncherAppsShortcutQueryFlags flags) { Flags = flags; return this; }
        }

        public sealed partial class PinItemRequest : Java.Lang.Object, IParcelable
        {
            public PinItemRequest(ShortcutInfo shortcutInfo)
            {
                ShortcutInfo = shortcutInfo;
            }

            /// <summary>
            /// Always Shortcut here; Android also gives AppWidget for widget pin requests.
            /// </summary>
            public PinItemRequestType RequestType => PinItemRequestType.Shortcut;

            public ShortcutInfo ShortcutInfo { get; }

            public bool IsValid => !Accepted;

            public bool Accepted { get; private set; }

            public bool Accept()
            {
                Accepted = true;
                return true;
            }
        }
    }

    public sealed partial class LauncherActivityInfo : Java.Lang.Object
    {
        readonly Android.Stub.Apps.App app;

        internal LauncherActivityInfo(Android.Stub.Apps.App app, UserHandle user)
        {
            this.app = app;
            User = user;
        }

        public ComponentName ComponentName => new ComponentName(app.Package, app.Activity);

        public string Label => app.Label;

        public UserHandle User { get; }

        public ApplicationInfo ApplicationInfo => new DevicePackageManager().GetApplicationInfo(app.Package, 0);

        public ActivityInfo ActivityInfo => new ActivityInfo { Name = app.Activity, PackageName = app.Package, NonLocalizedLabel = app.Label, ApplicationInfo = ApplicationInfo };

        public string Name => app.Activity;

        public Android.Graphics.Drawables.Drawable GetBadgedIcon(int density) => DevicePackageManager.PlaceholderIcon();
    }

    public sealed partial class ShortcutInfo : Java.Lang.Object, IParcelable
    {
        internal ShortcutInfo(string id, string package, string label, ComponentName activity, UserHandle user)
        {
            Id = id;
            Package = package;
            ShortLabel = label;
            LongLabel = label;
            Activity = activity;
            UserHandle = user;
        }

        public string Id { get; }

        public string Package { get; }

        public string ShortLabel { get; }

        public string LongLabel { get; }

        public ComponentName Activity { get; }

        public UserHandle UserHandle { get; }

        /// <summary>
        /// Fixed values: every shortcut is reported as enabled and dynamic, even where Android
        /// would report a pinned or manifest shortcut.
        /// </summary>
        public bool IsEnabled => true;

        public bool IsDynamic => true;

        public Intent Intent => new Intent(Intent.ActionMain).SetComponent(Activity);
    }
}
