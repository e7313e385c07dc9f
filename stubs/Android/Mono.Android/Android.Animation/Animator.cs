// Stand-in of Mono.Android: Android.Animation.Animator. The app imports Android.Animation in several files but uses
// none of its members; this base type makes the namespace exist.
namespace Android.Animation
{
    public abstract partial class Animator : Java.Lang.Object
    {
        protected Animator()
        {
        }
    }
}
