// Part of the Android stand-in, not of Android: the user folds or unfolds a foldable device. The state is
// kept in device.json ("fold": {"state": "flat"|"half_opened"|"closed", ...}) and the window layout listeners
// hear of it; "closed" reports no folding feature, as the cover screen of a folded device does.
using System.IO;
using System.Text.Json.Nodes;

namespace Android.Stub
{
    public static partial class Device
    {
        /// <summary>Sets the fold state of device.json's fold (creating a plain vertical fold if it has none) and tells the listeners.</summary>
        public static void Fold(string state)
        {
            var device = ReadJson("device.json") as JsonObject ?? new JsonObject();
            if (device["fold"] is not JsonObject fold)
                device["fold"] = fold = new JsonObject();
            fold["state"] = state;
            File.WriteAllText(Path.Combine(Folder, "device.json"), device.ToJsonString());
            AndroidX.Window.Java.Layout.WindowInfoTrackerCallbackAdapter.LayoutChanged();
        }
    }
}
