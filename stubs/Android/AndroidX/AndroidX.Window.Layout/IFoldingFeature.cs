// Stand-in of AndroidX: AndroidX.Window.Layout.IFoldingFeature and the folding feature's state,
// occlusion type and orientation values.
namespace AndroidX.Window.Layout
{
    public partial interface IFoldingFeature : IDisplayFeature
    {
        /// <summary>
        /// Unlike AndroidX's FoldingFeature, which also has IsSeparating, this interface has no
        /// such property.
        /// </summary>
        FoldingFeatureState State { get; }

        FoldingFeatureOcclusionType OcclusionType { get; }

        FoldingFeatureOrientation Orientation { get; }
    }

    public sealed partial class FoldingFeatureState : global::Java.Lang.Object
    {
        public static readonly FoldingFeatureState Flat = new FoldingFeatureState("FLAT");
        public static readonly FoldingFeatureState HalfOpened = new FoldingFeatureState("HALF_OPENED");

        readonly string name;

        FoldingFeatureState(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public sealed partial class FoldingFeatureOcclusionType : global::Java.Lang.Object
    {
        public static readonly FoldingFeatureOcclusionType None = new FoldingFeatureOcclusionType("NONE");
        public static readonly FoldingFeatureOcclusionType Full = new FoldingFeatureOcclusionType("FULL");

        readonly string name;

        FoldingFeatureOcclusionType(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public sealed partial class FoldingFeatureOrientation : global::Java.Lang.Object
    {
        public static readonly FoldingFeatureOrientation Vertical = new FoldingFeatureOrientation("VERTICAL");
        public static readonly FoldingFeatureOrientation Horizontal = new FoldingFeatureOrientation("HORIZONTAL");

        readonly string name;

        FoldingFeatureOrientation(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }
}
