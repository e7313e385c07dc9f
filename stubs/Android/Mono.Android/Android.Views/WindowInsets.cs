// Stand-in of Mono.Android: Android.Views.WindowInsets.Type and IWindowInsetsController (hiding the system bars).
namespace Android.Views
{
    public sealed partial class WindowInsets : Java.Lang.Object
    {
        WindowInsets()
        {
        }

        public static partial class Type
        {
            public static int StatusBars() => 1;

            public static int NavigationBars() => 2;
        }
    }

    public partial interface IWindowInsetsController
    {
        int SystemBarsBehavior { get; set; }

        void Hide(int types);

        void Show(int types);
    }

    /// <summary>Stand-in: keeps which system bars are hidden.</summary>
    internal sealed class WindowInsetsController : Java.Lang.Object, IWindowInsetsController
    {
        public int SystemBarsBehavior { get; set; }

        int HiddenTypes { get; set; }

        public void Hide(int types) => HiddenTypes |= types;

        public void Show(int types) => HiddenTypes &= ~types;
    }

    public partial class View
    {
        IWindowInsetsController insetsController;

        /// <summary>The controller of the system bars (only for a view in a window, as on a device).</summary>
        public IWindowInsetsController WindowInsetsController => IsAttachedToWindow ? (RootView.insetsController ??= new WindowInsetsController()) : null;
    }
}
