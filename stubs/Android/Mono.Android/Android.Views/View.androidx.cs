// Stand-in of Mono.Android: Android.Views.View (View.IOnClickListener, OnTouchEvent) — minimal partial
// declaration added by the androidx helper so that the AndroidX stand-in compiles before the owner's
// version is merged; the owner's file replaces it.
namespace Android.Views
{
    public partial class View
    {
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public partial interface IOnClickListener
        {
        }
    }
}
