// Stand-in of Mono.Android: Android.Views.ViewGroup (OnInterceptTouchEvent) — minimal partial
// declaration added by the androidx helper so that the AndroidX stand-in compiles before the owner's
// version is merged; the owner's file replaces it.
namespace Android.Views
{
    public abstract partial class ViewGroup
    {
        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }
    }
}
