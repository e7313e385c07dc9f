// Stand-in of Mono.Android: Android.Content.Res.Configuration, the device configuration: orientation (from the
// display size), night mode (device.json "display": {"night": true}) and locale.
namespace Android.Content.Res
{
    public partial class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// Android's empty constructor leaves the ui mode undefined (0). Here it starts as normal
        /// with night off.
        /// </summary>
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public Android.OS.LocaleList Locales => new Android.OS.LocaleList(Locale);

        internal static Configuration FromDevice(Android.Util.DisplayMetrics metrics)
        {
            var configuration = new Configuration
            {
                Orientation = metrics.WidthPixels > metrics.HeightPixels ? Orientation.Landscape : Orientation.Portrait,
            };
            if ((bool?)Android.Stub.Device.Setting("display", "night") == true)
                configuration.UiMode = UiMode.TypeNormal | UiMode.NightYes;
            return configuration;
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }

    [System.Flags]
    public enum UiMode
    {
        TypeUndefined = 0,
        TypeNormal = 1,
        TypeDesk = 2,
        TypeCar = 3,
        TypeTelevision = 4,
        TypeAppliance = 5,
        TypeWatch = 6,
        TypeVrHeadset = 7,
        TypeMask = 15,
        NightUndefined = 0,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }
}
