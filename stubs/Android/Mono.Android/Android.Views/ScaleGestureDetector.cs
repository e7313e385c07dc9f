// Stand-in of Mono.Android: Android.Views.ScaleGestureDetector. Only one pointer exists here, so no pinch is ever
// recognised: touch events are inspected and nothing is reported.
using Android.Content;

namespace Android.Views
{
    public partial class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            this.listener = listener;
        }

        public bool IsInProgress => false;

        public float ScaleFactor => 1f;

        public bool OnTouchEvent(MotionEvent e) => true;

        public partial interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
        }

        public partial class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
        }
    }
}
