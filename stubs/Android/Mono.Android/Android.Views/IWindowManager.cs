// Stand-in of Mono.Android: Android.Views.IWindowManager (Activity.WindowManager) and Display (its rotation).
namespace Android.Views
{
    public partial interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>Stand-in: the window manager of the one display.</summary>
    public partial class WindowManager : Java.Lang.Object, IWindowManager
    {
        public static readonly WindowManager Instance = new WindowManager();

        public Display DefaultDisplay => Display.Default;
    }

    /// <summary>The device's display: its size comes from DisplayMetrics, its rotation from device.json
    /// ("display": {"rotation": 0|90|180|270}).</summary>
    public partial class Display : Java.Lang.Object
    {
        internal static readonly Display Default = new Display();

        public SurfaceOrientation Rotation
        {
            get
            {
                int degrees = (int?)Android.Stub.Device.Setting("display", "rotation") ?? 0;
                return (SurfaceOrientation)((degrees / 90) & 3);
            }
        }
    }
}
