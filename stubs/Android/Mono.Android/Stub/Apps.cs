// Part of the Android stand-in, not of Android: the apps installed on the device, from the device folder's
// apps.json: [{"package":"com.x","activity":"com.x.Main","label":"X","shortcuts":[{"id","label"}],
// "actions":["android.intent.action.VOICE_COMMAND"],"categories":[...]}, ...] (actions: other intent actions its activity
// handles; categories: other intent categories it is in, e.g. an icon pack's theme category)
// (missing = no apps). Install/Uninstall edit the file and broadcast PACKAGE_ADDED/REMOVED like the system.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Android.Stub
{
    public static partial class Apps
    {
        public sealed partial class App
        {
            public string Package;
            public string Activity;
            public string Label;
            public List<(string Id, string Label)> Shortcuts = new List<(string, string)>();
            public List<string> Actions = new List<string>();
            public List<string> Categories = new List<string>();
        }

        /// <summary>The installed launchable apps, as apps.json lists them now.</summary>
        public static IReadOnlyList<App> Installed
        {
            get
            {
                var list = new List<App>();
                if (Device.ReadJson("apps.json") is not JsonArray array)
                    return list;
                foreach (var node in array)
                {
                    string package = node?["package"]?.ToString();
                    if (string.IsNullOrEmpty(package))
                        continue;
                    var app = new App
                    {
                        Package = package,
                        Activity = node["activity"]?.ToString() ?? package + ".MainActivity",
                        Label = node["label"]?.ToString() ?? package,
                    };
                    if (node["shortcuts"] is JsonArray shortcuts)
                        foreach (var s in shortcuts)
                            app.Shortcuts.Add((s?["id"]?.ToString(), s?["label"]?.ToString() ?? s?["id"]?.ToString()));
                    if (node["actions"] is JsonArray actions)
                        app.Actions.AddRange(actions.Select(a => a?.ToString()));
                    if (node["categories"] is JsonArray categories)
                        app.Categories.AddRange(categories.Select(c => c?.ToString()));
                    if (app.Activity.StartsWith("."))
                        app.Activity = package + app.Activity;
                    list.Add(app);
                }
                return list;
            }
        }

        public static App Find(string package) => Installed.FirstOrDefault(a => a.Package == package);

        static void Write(JsonArray array)
        {
            File.WriteAllText(Path.Combine(Device.Folder, "apps.json"), array.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>Installs an app (adds it to apps.json) and broadcasts PACKAGE_ADDED with data "package:PKG".</summary>
        public static void Install(string package, string label, string activity = null)
        {
            var array = Device.ReadJson("apps.json") as JsonArray ?? new JsonArray();
            bool replacing = false;
            for (int i = array.Count - 1; i >= 0; i--)
                if (array[i]?["package"]?.ToString() == package)
                {
                    array.RemoveAt(i);
                    replacing = true;
                }
            array.Add(new JsonObject
            {
                ["package"] = package,
                ["activity"] = activity ?? package + ".MainActivity",
                ["label"] = label ?? package,
            });
            Write(array);
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionPackageAdded, Android.Net.Uri.Parse("package:" + package));
            if (replacing)
                intent.PutExtra(Android.Content.Intent.ExtraReplacing, true);
            ActivityThread.Broadcast(intent);
        }

        /// <summary>Uninstalls an app (removes it from apps.json) and broadcasts PACKAGE_REMOVED with data "package:PKG".</summary>
        public static void Uninstall(string package)
        {
            var array = Device.ReadJson("apps.json") as JsonArray ?? new JsonArray();
            for (int i = array.Count - 1; i >= 0; i--)
                if (array[i]?["package"]?.ToString() == package)
                    array.RemoveAt(i);
            Write(array);
            ActivityThread.Broadcast(new Android.Content.Intent(Android.Content.Intent.ActionPackageRemoved, Android.Net.Uri.Parse("package:" + package)));
        }
    }
}
