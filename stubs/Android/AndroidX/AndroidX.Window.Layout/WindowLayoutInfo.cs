// Stand-in of AndroidX: AndroidX.Window.Layout.WindowLayoutInfo, the display features of a window.
using System.Collections.Generic;

namespace AndroidX.Window.Layout
{
    public sealed partial class WindowLayoutInfo : global::Java.Lang.Object
    {
        public WindowLayoutInfo(IList<IDisplayFeature> displayFeatures)
        {
            DisplayFeatures = new List<IDisplayFeature>(displayFeatures).AsReadOnly();
        }

        public IList<IDisplayFeature> DisplayFeatures { get; }
    }
}
