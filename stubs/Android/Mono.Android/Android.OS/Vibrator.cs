// Stand-in of Mono.Android: Android.OS.Vibrator; a vibration is only counted.
namespace Android.OS
{
    public abstract partial class Vibrator : Java.Lang.Object
    {
        public virtual bool HasVibrator => true;

        /// <summary>Stand-in: how many milliseconds were asked for in total.</summary>
        public long VibratedMillis { get; protected set; }

        public virtual void Vibrate(long milliseconds)
        {
            VibratedMillis += milliseconds;
        }

        public virtual void Cancel()
        {
        }
    }

    sealed class DeviceVibrator : Vibrator
    {
    }
}
