// Stand-in of AndroidX: AndroidX.Window.Layout.IDisplayFeature, a feature of the display (such as a fold) and its bounds.
namespace AndroidX.Window.Layout
{
    public partial interface IDisplayFeature : Android.Runtime.IJavaObject
    {
        Android.Graphics.Rect Bounds { get; }
    }
}
