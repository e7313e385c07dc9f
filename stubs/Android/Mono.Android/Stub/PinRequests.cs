// Part of the Android stand-in, not of Android: an installed app asks the launcher to pin one of its
// shortcuts (apps.json "shortcuts"), as the system does it: the launcher's CONFIRM_PIN_SHORTCUT activity gets
// an intent carrying the LauncherApps.PinItemRequest (as a new intent when it runs already).
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;

namespace Android.Stub
{
    public static partial class Apps
    {
        /// <summary>Sends the pin request of an app's shortcut to the running launcher activity; the request, for checks.</summary>
        public static LauncherApps.PinItemRequest RequestPin(string package, string shortcutId)
        {
            var app = Find(package) ?? throw new ArgumentException("no installed app " + package);
            var shortcut = app.Shortcuts.FirstOrDefault(s => s.Id == shortcutId);
            if (shortcut.Id == null)
                throw new ArgumentException(package + " has no shortcut " + shortcutId);
            var info = new ShortcutInfo(shortcut.Id, app.Package, shortcut.Label, new ComponentName(app.Package, app.Activity), Android.OS.UserHandle.Owner);
            var request = new LauncherApps.PinItemRequest(info);
            var activity = ActivityThread.Current ?? throw new InvalidOperationException("No activity runs.");
            var intent = new Intent(LauncherApps.ActionConfirmPinShortcut)
                .SetComponent(new ComponentName(ContextImpl.Instance.PackageName, ComponentName.JavaNameOf(activity.GetType())))
                .PutExtra(LauncherApps.ExtraPinItemRequest, request);
            activity.PerformPause();
            activity.PerformNewIntent(intent);
            activity.PerformResume();
            return request;
        }
    }
}
