// Stand-in of Mono.Android: Android.Views.IViewParent, what a view's Parent is (a ViewGroup here).
namespace Android.Views
{
    public partial interface IViewParent
    {
        IViewParent Parent { get; }

        void RequestLayout();
    }
}
