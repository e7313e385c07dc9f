// Stand-in of Mono.Android: Android.Views.ScaleGestureDetector. While two fingers move, each move reports the
// change of the distance between them as the scale factor.
using System;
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

        float previousSpan;

        public bool IsInProgress { get; private set; }

        public float ScaleFactor { get; private set; } = 1f;

        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.PointerCount < 2 || e.ActionMasked == MotionEventActions.PointerUp || e.ActionMasked == MotionEventActions.Cancel)
            {
                IsInProgress = false;
                return true;
            }
            float span = (float)Math.Sqrt(Math.Pow(e.GetX(1) - e.GetX(0), 2) + Math.Pow(e.GetY(1) - e.GetY(0), 2));
            if (e.ActionMasked == MotionEventActions.Move && previousSpan > 0)
            {
                IsInProgress = true;
                ScaleFactor = span / previousSpan;
                // Only OnScale is called, from the second move on; Android also calls OnScaleBegin
                // and OnScaleEnd, and OnScaleBegin's result decides whether scaling starts.
                listener.OnScale(this);
            }
            previousSpan = span;
            return true;
        }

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
