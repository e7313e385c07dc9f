// Stand-in of AndroidX: AndroidX.Window.Layout, the IFoldingFeature that the device folder describes
// (see WindowInfoTracker).
namespace AndroidX.Window.Layout
{
    /// <summary>The folding feature that the device folder describes.</summary>
    internal sealed class FoldingFeature : global::Java.Lang.Object, IFoldingFeature
    {
        internal FoldingFeature(Android.Graphics.Rect bounds, FoldingFeatureState state, FoldingFeatureOcclusionType occlusionType, FoldingFeatureOrientation orientation)
        {
            Bounds = bounds;
            State = state;
            OcclusionType = occlusionType;
            Orientation = orientation;
        }

        public Android.Graphics.Rect Bounds { get; }

        public FoldingFeatureState State { get; }

        public FoldingFeatureOcclusionType OcclusionType { get; }

        public FoldingFeatureOrientation Orientation { get; }
    }
}
