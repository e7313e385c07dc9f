// Stand-in of Mono.Android: Android.Util.DisplayMetrics, the size and density of the display. The values come from
// device.json ("display": {"density", "widthPixels", "heightPixels"}); density 1.0 and 1080x1920 when not given.
namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public const int DensityDefault = 160;

        public DisplayMetrics()
        {
        }

        public float Density { get; set; } = 1f;

        public float ScaledDensity { get; set; } = 1f;

        public int DensityDpi { get; set; } = DensityDefault;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        public float Xdpi { get; set; } = DensityDefault;

        public float Ydpi { get; set; } = DensityDefault;

        /// <summary>The metrics of the device: device.json's "display" object over the defaults.</summary>
        internal static DisplayMetrics FromDevice()
        {
            var metrics = new DisplayMetrics();
            var display = Android.Stub.Device.Setting("display");
            if (display == null)
                return metrics;
            float? density = (float?)display["density"];
            if (density.HasValue && density.Value > 0)
            {
                metrics.Density = density.Value;
                metrics.ScaledDensity = (float?)display["scaledDensity"] ?? density.Value;
                metrics.DensityDpi = (int)(density.Value * DensityDefault);
                metrics.Xdpi = metrics.Ydpi = metrics.DensityDpi;
            }
            metrics.WidthPixels = (int?)display["widthPixels"] ?? metrics.WidthPixels;
            metrics.HeightPixels = (int?)display["heightPixels"] ?? metrics.HeightPixels;
            return metrics;
        }
    }
}
