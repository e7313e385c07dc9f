// Stand-in of Mono.Android: Android.OS.Vibrator; a vibration is only counted.
namespace Android.OS
{
    public abstract partial class Vibrator : Java.Lang.Object
    {
        public virtual bool HasVibrator => true;
    }

    sealed class DeviceVibrator : Vibrator
    {
    }
}
