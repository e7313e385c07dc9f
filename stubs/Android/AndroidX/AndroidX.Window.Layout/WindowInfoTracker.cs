// Stand-in of AndroidX: AndroidX.Window.Layout.WindowInfoTracker and IWindowInfoTracker. The window
// layout comes from the device folder: device.json {"fold": {"state": "flat"|"half_opened"|"closed" (no feature),
// "occlusion": "none"|"full", "orientation": "vertical"|"horizontal", "bounds": [l, t, r, b]}} gives
// one folding feature; without it the device has no display feature (a plain phone).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Stub;

namespace AndroidX.Window.Layout
{
    public partial interface IWindowInfoTracker : IDisposable
    {
    }

    public static partial class WindowInfoTracker
    {
        public static CompanionObject Companion { get; } = new CompanionObject();

        public sealed partial class CompanionObject : global::Java.Lang.Object
        {
            internal CompanionObject()
            {
            }

            public IWindowInfoTracker GetOrCreate(Context context)
            {
                return new DeviceWindowInfoTracker();
            }
        }

        sealed class DeviceWindowInfoTracker : global::Java.Lang.Object, IWindowInfoTracker
        {
        }

        /// <summary>The window layout of the device folder's device.</summary>
        internal static WindowLayoutInfo CurrentWindowLayoutInfo()
        {
            var features = new List<IDisplayFeature>();
            var fold = Device.Setting("fold");
            if (fold != null && !string.Equals((string)fold["state"], "closed", StringComparison.OrdinalIgnoreCase))
            {
                string state = (string)fold["state"] ?? "flat";
                string occlusion = (string)fold["occlusion"] ?? "none";
                string orientation = (string)fold["orientation"] ?? "vertical";
                var b = fold["bounds"]?.AsArray();
                int Bound(int i) => b != null && b.Count > i ? (int)b[i] : 0;
                bool halfOpened = state.Replace("_", string.Empty).Equals("halfopened", StringComparison.OrdinalIgnoreCase);
                features.Add(new FoldingFeature(
                    new Android.Graphics.Rect(Bound(0), Bound(1), Bound(2), Bound(3)),
                    halfOpened ? FoldingFeatureState.HalfOpened : FoldingFeatureState.Flat,
                    occlusion.Equals("full", StringComparison.OrdinalIgnoreCase) ? FoldingFeatureOcclusionType.Full : FoldingFeatureOcclusionType.None,
                    orientation.Equals("horizontal", StringComparison.OrdinalIgnoreCase) ? FoldingFeatureOrientation.Horizontal : FoldingFeatureOrientation.Vertical));
            }
            return new WindowLayoutInfo(features);
        }
    }
}
