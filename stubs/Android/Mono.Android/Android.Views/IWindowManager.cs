// Stand-in of Mono.Android: Android.Views.IWindowManager (Activity.WindowManager) and Display.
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

        public int DisplayId => 0;

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            outMetrics.Density = metrics.Density;
            outMetrics.ScaledDensity = metrics.ScaledDensity;
            outMetrics.DensityDpi = metrics.DensityDpi;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.Xdpi = metrics.Xdpi;
            outMetrics.Ydpi = metrics.Ydpi;
        }
    }
}
