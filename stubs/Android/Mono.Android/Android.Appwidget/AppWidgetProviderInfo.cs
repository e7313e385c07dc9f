// Stand-in of Mono.Android: Android.Appwidget.AppWidgetProviderInfo (and AppWidgetCategory), the description of
// an installed widget provider, made from one entry of device.json "widgets" (see AppWidgetManager).
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Android.Appwidget
{
    [Flags]
    public enum AppWidgetCategory
    {
        HomeScreen = 1,
        Keyguard = 2,
        Searchbox = 4,
    }

    public partial class AppWidgetProviderInfo : Java.Lang.Object
    {
        public AppWidgetProviderInfo()
        {
        }

        internal static AppWidgetProviderInfo FromJson(JsonNode entry)
        {
            string package = entry?["package"]?.ToString();
            string cls = entry?["class"]?.ToString() ?? package + ".Widget";
            string configure = entry?["configure"]?.ToString();
            var info = new AppWidgetProviderInfo
            {
                Provider = NewComponent(package, cls),
                Configure = configure == null ? null : NewComponent(package, configure),
                Label = entry?["label"]?.ToString() ?? cls,
                MinWidth = Int(entry, "minWidth", 40),
                MinHeight = Int(entry, "minHeight", 40),
                WidgetCategory = (entry?["category"]?.ToString() ?? "home_screen") switch
                {
                    "keyguard" => AppWidgetCategory.Keyguard,
                    "searchbox" => AppWidgetCategory.Searchbox,
                    _ => AppWidgetCategory.HomeScreen,
                },
                PreviewImageFile = File(entry?["previewImage"]?.ToString()),
                IconFile = File(entry?["icon"]?.ToString()),
            };
            info.PackageName = package;
            info.ClassName = cls;
            info.BindAllowed = entry?["bindAllowed"] is JsonValue v && v.TryGetValue(out bool allowed) && allowed;
            return info;
        }

        static int Int(JsonNode entry, string key, int def) => entry?[key] is JsonValue v && v.TryGetValue(out int i) ? i : def;

        static string File(string path) => path == null ? null : Path.IsPathRooted(path) ? path : Path.Combine(Stub.Device.Folder, path);

        /// <summary>A ComponentName (another part of the stand-in) through its (package, class) constructor.</summary>
        static Android.Content.ComponentName NewComponent(string package, string cls)
        {
            return package == null ? null : new Android.Content.ComponentName(package, cls);
        }

        internal string PackageName { get; private set; }

        internal string ClassName { get; private set; }

        internal bool BindAllowed { get; private set; }

        /// <summary>Whether a ComponentName names this provider.</summary>
        internal bool Matches(Android.Content.ComponentName component)
        {
            if (component == null)
                return false;
            if (ReferenceEquals(component, Provider) || (Provider != null && Provider.Equals(component)))
                return true;
            return component.PackageName == PackageName && component.ClassName == ClassName;
        }

        internal string PreviewImageFile { get; private set; }

        internal string IconFile { get; private set; }

        public Android.Content.ComponentName Provider { get; set; }

        public Android.Content.ComponentName Configure { get; set; }

        public string Label { get; set; }

        public int MinWidth { get; set; }

        public int MinHeight { get; set; }

        public AppWidgetCategory WidgetCategory { get; set; }

        /// <summary>The user the provider belongs to (the device has one user; null when core's UserHandle is not set).</summary>
        public Android.OS.UserHandle Profile { get; set; }

        /// <summary>
        /// The package manager is not used: the label comes straight from device.json, or the class
        /// name when it has none, whereas Android loads it through the package manager from the
        /// provider's resources.
        /// </summary>
        public string LoadLabel(Android.Content.PM.PackageManager packageManager) => Label;

        /// <summary>The preview image file of device.json ("previewImage"), or null.</summary>
        public Android.Graphics.Drawables.Drawable LoadPreviewImage(Android.Content.Context context, int density)
            => PreviewImageFile == null ? null : Android.Graphics.Drawables.Drawable.CreateFromPath(PreviewImageFile);

        /// <summary>The icon file of device.json ("icon"), or null.</summary>
        public Android.Graphics.Drawables.Drawable LoadIcon(Android.Content.Context context, int density)
            => IconFile == null ? null : Android.Graphics.Drawables.Drawable.CreateFromPath(IconFile);

        public override string ToString() => "AppWidgetProviderInfo(" + PackageName + "/" + Label + ")";
    }
}
