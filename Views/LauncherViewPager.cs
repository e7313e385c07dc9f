/*
 * Desktop pager that adds long-press, tap, double-tap, vertical-swipe and right-click handling on
 * top of normal ViewPager paging. Initialize must run first: it stores the activity and desktop
 * view, builds the long-press handler and subscribes to right-click and hover. On Down,
 * OnTouchEvent records the point and time and posts OnTouchCallback after 500 ms; that callback
 * fires a long click if the finger is still down and has not moved far. On Up,
 * EvaluateSwipeUpOrDownOrClick runs click handling and then classifies the gesture as a tap or a
 * vertical swipe. While the shared drag flag on DesktopAppControlBase is set, the pager neither
 * intercepts nor pages.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class LauncherViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        /// <summary>
        /// How long after Down the long-press check runs.
        /// </summary>
        private const int longClickTimeoutInMilliseconds = 500;
        private static readonly string TAG = "TalmeRexWinX_" + typeof(LauncherViewPager).Name;

        private MainActivityBase mainActivity;
        private IDesktopView desktopView;
        protected WeakHandler handler;
        /// <summary>
        /// Raw screen coordinates taken at Down. Moves are measured from this point, and it is the
        /// point passed to a long click.
        /// </summary>
        private Point locationBeforeMove;
        private DateTime timeOfClickingDown;
        private bool moveHappened;
        private bool touchDownHappened;
        /// <summary>
        /// The last raw position seen on Move or Up.
        /// </summary>
        private Point locationDuringMove;
        /// <summary>
        /// The time of the previous single tap. A double tap resets it to DateTime.MinValue.
        /// </summary>
        private DateTime tapTime;

        public LauncherViewPager(Context context) : base(context)
        {
        }

        public LauncherViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected LauncherViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void Initialize(MainActivityBase context, IDesktopView desktopView)
        {
            try
            {
                Log.Info(TAG, $"Inside Initialize");

                this.mainActivity = context;
                this.desktopView = desktopView;
                locationBeforeMove = new Point(0, 0);
                // The long-press handler runs OnTouchCallback, which judges the touch state at the
                // moment it fires.
                Action runnable = new(() => OnTouchCallback());
                handler = new WeakHandler(runnable);
                mainActivity.KeyboardService.MouseRightClicked += MainActivity_MouseRightClicked;
                Hover += BaseUtilities.OnViewHoverNoColorChange;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"Initialize. Exception: {ex}");
            }
        }

        /// <summary>
        /// This acts only when the pager holds focus. It hides the dynamic views and opens the
        /// desktop long-click menu at a quarter of the desktop size. Example: width 1080 and height
        /// 1920 give the point (270, 480).
        /// </summary>
        private void MainActivity_MouseRightClicked(object sender, EventArgs e)
        {
            try
            {
                var touchedView = BaseUtilities.InFocusView;
                if (touchedView != null && touchedView == this)
                {
                    BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out _, false);
                    var touchedPoint = new Point(desktopView.GetDesktopWidth(true) / 4, desktopView.GetDesktopHeight() / 4);
                    desktopView.OnLongClick(touchedPoint);
                }
            }
            catch { }
        }

        /// <summary>
        /// While an app control is being dragged, the method returns false so the pager never
        /// claims the gesture for paging. An exception from the base also gives false.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (!DesktopAppControlBase.CanAppBeMovedWithTouch)
            {
                try
                {
                    return base.OnInterceptTouchEvent(ev);
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e == null) return false;

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Each new touch starts with the shared drag flag cleared, so the check below
                    // lets this Down reach the base pager.
                    DesktopAppControlBase.CanAppBeMovedWithTouch = false;
                    locationBeforeMove = new Point((int)e.RawX, (int)e.RawY);
                    timeOfClickingDown = DateTime.Now;
                    moveHappened = false;
                    touchDownHappened = true;
                    desktopView?.UpdateWhereUserTouchedLast((int)e.RawX);

                    // The post is never removed. A finger lifted or moved before it fires is
                    // caught by touchDownHappened and movePassed inside the callback.
                    handler?.PostDelayed(longClickTimeoutInMilliseconds);
                    break;

                case MotionEventActions.Move:
                    moveHappened = true;
                    locationDuringMove = new Point((int)e.RawX, (int)e.RawY);
                    break;

                case MotionEventActions.Up:
                    touchDownHappened = false;
                    locationDuringMove = new Point((int)e.RawX, (int)e.RawY);
                    break;
            }

            // On Up, the gesture is classified before the base pager handles the event. An
            // exception falls through to return false.
            if (!DesktopAppControlBase.CanAppBeMovedWithTouch)
            {
                try
                {
                    if (e.Action == MotionEventActions.Up)
                    {
                        EvaluateSwipeUpOrDownOrClick();
                    }
                    return base.OnTouchEvent(e);
                }
                catch
                {
                }
            }
            return false;
        }

        public void OnClick()
        {
            try
            {
                // This reads the activity from Context rather than the stored field, so Context
                // must be a MainActivityBase.
                var mainActivity = (MainActivityBase)Context;
                BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out _, false);
                if (desktopView != null &&
                    desktopView.MovingAppControl != null)
                {
                    desktopView.MovingAppControl.CompleteUnfinishedMove();
                }
            }
            catch { }
        }

        private void OnTouchCallback()
        {
            try
            {
                if (Adapter == null) return;

                // deltaTimePassed becomes true once the threshold time since Down has elapsed.
                var deltaTimePassed = !BaseUtilities.IsTimeWithinThreshold(timeOfClickingDown);
                // A move counts only if one happened and it went further than
                // DistanceThresholdForAppMotion from the Down point.
                var movePassed = moveHappened && BaseUtilities.IsQualifiedForMotion(locationBeforeMove,
                                                                                    locationDuringMove,
                                                                                    mainActivity.DeviceConstants.DistanceThresholdForAppMotion);

                if (touchDownHappened && deltaTimePassed && !movePassed)
                {
                    desktopView.OnLongClick(locationBeforeMove);
                }
            }
            catch { }
        }

        /// <summary>
        /// A second tap inside the time threshold triggers a double tap. It resets tapTime so that
        /// a third tap starts a new pair instead of firing again.
        /// </summary>
        private void OnTap()
        {
            if (BaseUtilities.IsTimeWithinThreshold(tapTime))
            {
                tapTime = DateTime.MinValue;
                ExecuteOnDoubleClick();
            }
            else
            {
                tapTime = DateTime.Now;
            }
        }

        private void ExecuteOnDoubleClick()
        {
            mainActivity.KeyboardService.OnDoubleTap();
        }

        private void EvaluateSwipeUpOrDownOrClick()
        {
            try
            {
                // Click handling runs on every Up, even when gestures are disabled or the touch
                // turns out to be a swipe.
                OnClick();
                if (locationDuringMove == null ||
                    locationBeforeMove == null ||
                    !mainActivity.LauncherSettings.EnableGestures ||
                    Adapter == null)
                {
                    return;
                }

                if (desktopView == null) return;

                var desktopWidth = desktopView.GetDesktopWidth(true);
                var horizontalDistance = locationDuringMove.X - locationBeforeMove.X;
                var startX = locationBeforeMove.X;
                // With a split desktop and desktop affinity, a touch on the second desktop is
                // shifted back by one width. The left/right half is then judged within that
                // desktop. Example: width 1000 and startX 1300 give 300, which counts as the left
                // side.
                if (mainActivity.LauncherSettings.SplitDesktopView &&
                    mainActivity.LauncherSettings.UseDesktopAffinityForNativeWindows &&
                    startX > desktopWidth)
                {
                    startX -= desktopWidth;
                }

                var startedFromLeft = startX < desktopWidth / 2;
                var verticalDistance = locationDuringMove.Y - locationBeforeMove.Y;
                var thresholdForMovement = mainActivity.DeviceConstants.MinDistanceToTriggerMove;
                // When both distances are under the threshold the touch is a tap. Example with
                // threshold 20: dx 5 and dy 10 give a tap.
                if (Math.Abs(horizontalDistance) < thresholdForMovement &&
                    Math.Abs(verticalDistance) < thresholdForMovement)
                {
                    OnTap();
                    return;
                }

                // A vertical swipe needs |dy| greater than 3·|dx| while |dx| stays under the
                // threshold. Example with threshold 20: dx 10 and dy -200 is a swipe up, because
                // screen Y grows downward. Mostly horizontal movement triggers nothing here.
                if (Math.Abs(verticalDistance) > 3 * Math.Abs(horizontalDistance) &&
                    Math.Abs(horizontalDistance) < thresholdForMovement)
                {
                    if (verticalDistance < 0)
                    {
                        if (startedFromLeft)
                        {
                            mainActivity.KeyboardService.OnSwipeUpFromLeft();
                        }
                        else
                        {
                            mainActivity.KeyboardService.OnSwipeUpFromRight();
                        }
                    }
                    else
                    {
                        if (startedFromLeft)
                        {
                            mainActivity.KeyboardService.OnSwipeDownFromLeft();
                        }
                        else
                        {
                            mainActivity.KeyboardService.OnSwipeDownFromRight();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// This undoes the subscriptions made in Initialize, drops the references and disposes the
        /// long-press handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                mainActivity.KeyboardService.MouseRightClicked -= MainActivity_MouseRightClicked;
                Hover -= BaseUtilities.OnViewHoverNoColorChange;
                desktopView = null;
                mainActivity = null;
                handler?.Dispose();
                handler = null;

                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }
    }
}
