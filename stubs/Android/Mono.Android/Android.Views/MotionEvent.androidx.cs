// Stand-in of Mono.Android: Android.Views.MotionEvent and MotionEventActions — minimal declarations
// added by the androidx helper so that the AndroidX stand-in compiles before the owner's version is
// merged; the owner's file replaces it.
namespace Android.Views
{
    public partial class MotionEvent
    {
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }
}
