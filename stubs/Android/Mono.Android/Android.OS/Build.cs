// Stand-in of Mono.Android: Android.OS.Build and BuildVersionCodes. The device is SDK 34; maker and
// model come from device.json ("build": {"manufacturer", "model", "brand", "device"}) or plain values.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        VanillaIceCream = 35,
    }

    public partial class Build : Java.Lang.Object
    {
        static string Value(string key, string fallback) =>
            Android.Stub.Device.Setting("build", key)?.ToString() ?? fallback;

        public static string Manufacturer => Value("manufacturer", "Generic");

        public static string Model => Value("model", "Stand-in Device");

        public partial class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }
}
