// Part of the Android stand-in, not of Android: the device that the stand-in runs on. Its state comes
// from a device folder (DESIGN.md): apps.json, device.json, sdcard/ and data/. What leaves the app
// (intents started, toasts, notifications, dialogs) is recorded here, and the host prints it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace Android.Stub
{
    public static partial class Device
    {
        static string folder;

        /// <summary>The device folder; a temporary empty one until the host or a test sets it.</summary>
        public static string Folder
        {
            get => folder ??= Directory.CreateTempSubdirectory("device").FullName;
            set => folder = value;
        }

        /// <summary>The app's resources and manifest, shipped beside the assembly by the resource step.</summary>
        public static string ResourcesDir => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string ManifestFile => Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

        /// <summary>A path inside the device folder; its directory is created.</summary>
        public static string PathOf(params string[] parts)
        {
            string path = Path.Combine(Folder, Path.Combine(parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>A JSON file of the device folder, or null when it is missing (an empty device).</summary>
        public static JsonNode ReadJson(string name)
        {
            string path = Path.Combine(Folder, name);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        /// <summary>A value of device.json by a path of keys, e.g. ("battery", "level").</summary>
        public static JsonNode Setting(params string[] keys)
        {
            JsonNode node = ReadJson("device.json");
            foreach (var key in keys)
                node = node?[key];
            return node;
        }

        static readonly List<string> sent = new List<string>();

        /// <summary>Raised with each line of what leaves the app.</summary>
        public static event Action<string> Sent;

        public static IReadOnlyList<string> SentLog
        {
            get { lock (sent) return sent.ToArray(); }
        }

        /// <summary>Records what leaves the app, e.g. Send("intent", "android.intent.action.VIEW https://...").</summary>
        public static void Send(string kind, string text)
        {
            string line = kind + ": " + text;
            lock (sent)
                sent.Add(line);
            Sent?.Invoke(line);
        }
    }
}
