// Part of the Android stand-in, not of Android: what the app's AndroidManifest.xml (beside the assembly) says:
// package name, permissions, activities with their intent filters.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Stub
{
    public static partial class AppManifest
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static XDocument document;
        static bool loaded;

        static XDocument Document
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    if (File.Exists(Device.ManifestFile))
                        document = XDocument.Load(Device.ManifestFile);
                }
                return document;
            }
        }

        public const string DefaultPackage = "com.talmerex.launcher.winx";

        public static string PackageName
        {
            get
            {
                string name = (string)Document?.Root?.Attribute("package");
                return string.IsNullOrEmpty(name) ? DefaultPackage : name;
            }
        }

        public static IReadOnlyList<string> Permissions =>
            Document?.Root?.Elements().Where(e => e.Name.LocalName.StartsWith("uses-permission"))
                .Select(e => (string)e.Attribute(android + "name")).Where(n => n != null).ToList() ?? new List<string>();

        /// <summary>The names of the activities whose intent filter has the action and the category.</summary>
        public static IReadOnlyList<string> ActivitiesWith(string action, string category)
        {
            var result = new List<string>();
            var app = Document?.Root?.Element("application");
            if (app == null)
                return result;
            foreach (var activity in app.Elements().Where(e => e.Name.LocalName == "activity" || e.Name.LocalName == "activity-alias"))
            {
                foreach (var filter in activity.Elements("intent-filter"))
                {
                    bool hasAction = filter.Elements("action").Any(a => (string)a.Attribute(android + "name") == action);
                    bool hasCategory = category == null || filter.Elements("category").Any(a => (string)a.Attribute(android + "name") == category);
                    if (hasAction && hasCategory)
                    {
                        result.Add((string)activity.Attribute(android + "name"));
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>The app's label (android:label of the application), if the manifest gives a plain one.</summary>
        public static string Label => (string)Document?.Root?.Element("application")?.Attribute(android + "label");

        /// <summary>The app's version name (android:versionName of the manifest), if given.</summary>
        public static string VersionName => (string)Document?.Root?.Attribute(android + "versionName");
    }
}
