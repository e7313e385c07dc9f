using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// Swipable EditText
    /// </summary>
    /// <seealso cref="EditText" />
    public class SwipableEditText : EditText {
        /// <summary>
        /// Raised on finger lift when the horizontal movement dominates and passes the threshold;
        /// never raised for vertical drags.
        /// </summary>
        public event EventHandler? OnSwipeLeft;

        public event EventHandler? OnSwipeRight;

        #region Private Fields

        private static readonly string TAG = "TalmeRexWinX_" + typeof(SwipableEditText).Name;

        private MainActivityBase mainActivity;

        /// <summary>
        /// Five times the device's move threshold, so text selection drags are less likely to count
        /// as swipes.
        /// </summary>
        private readonly int minDistanceToTriggerMove;

        // 'first' touch coordinates
        private float firstTouchX;
        private float firstTouchY;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SwipableEditText" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public SwipableEditText(Context context)
            : this(context, null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwipableEditText" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public SwipableEditText(Context context, IAttributeSet attrs)
            : this(context, attrs, 0) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwipableEditText" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public SwipableEditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
            // The context must be a MainActivityBase or construction throws an invalid cast.
            mainActivity = (MainActivityBase)context;
            // Example: a device threshold of 10 gives a 50-pixel swipe minimum.
            minDistanceToTriggerMove = mainActivity.DeviceConstants.MinDistanceToTriggerMove * 5;

            Focusable = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwipableEditText" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected SwipableEditText(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Called when a touch event is dispatched to a view.
        /// </summary>
        /// <param name="ev">The ev.</param>
        /// <returns></returns>
        public override bool OnTouchEvent(MotionEvent? ev) {
            // The base handler always runs first so normal editing, focus and cursor behaviour are
            // kept; its result is returned unchanged.
            var defReturnValue = base.OnTouchEvent(ev);

            // Masking strips the pointer index bits so multi-touch actions still match.
            switch (ev!.Action & MotionEventActions.Mask) {
                case MotionEventActions.Down:
                    // Every press updates the activity's dynamic view visibility before the swipe
                    // start is recorded.
                    mainActivity.UpdateDynamicViewsVisibility(null, out _, false);

                    firstTouchX = ev.GetX();
                    firstTouchY = ev.GetY();
                    break;

                // will block the calls made as ACTION_MOVE will be passed to the dialogfragment
                case MotionEventActions.Move:
                    break;

                case MotionEventActions.Up:
                    float currentX = ev.GetX();
                    float currentY = ev.GetY();
                    float diffX = currentX - firstTouchX;
                    float diffY = currentY - firstTouchY;
                    // Horizontal must exceed vertical and the threshold; a diagonal move of 60
                    // across and 70 down raises nothing.
                    if (Math.Abs(diffX) > Math.Abs(diffY) && Math.Abs(diffX) > minDistanceToTriggerMove) {
                        //tap left
                        if (diffX < 0) {
                            OnSwipeLeft?.Invoke(this, new EventArgs());
                        }
                        //tap right
                        else {
                            OnSwipeRight?.Invoke(this, new EventArgs());
                        }
                    }
                    break;
            }
            return defReturnValue;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                Log.Debug(TAG, "Disposing");
                // Clearing the events drops subscriber references so the launcher screens are not
                // held alive by this view.
                OnSwipeRight = null;
                OnSwipeLeft = null;

                mainActivity = null;

                Log.Debug(TAG, "Disposed");
            }

            //free native resources
            base.Dispose(disposing);
        }

        #endregion Public methods
    }
}
