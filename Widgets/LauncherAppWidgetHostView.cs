/*
 * Adds one touch hook to the standard widget host view, so the desktop sees each touch before the
 * widget's own views do.
 */
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Com.TalmeRex.Launcher.WinX.Widgets
{
    public class LauncherAppWidgetHostView : AppWidgetHostView
    {
        public IOnTouchListener DesktopAppControl { get; set; }
        public LauncherAppWidgetHostView(Context context) : base(context)
        {
        }

        protected LauncherAppWidgetHostView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // DesktopAppControl must be set before any touch arrives; when it returns true the
            // event is intercepted and the widget's child views stop receiving it.
            if (DesktopAppControl.OnTouch(this, ev))
                return true;
            else
            {
                try
                {
                    return base.OnInterceptTouchEvent(ev);
                }
                catch
                {
                    // If the base check throws, returning false lets the event carry on to the
                    // child views.
                    return false;
                }
            }
        }

        protected override View ErrorView => base.ErrorView;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DesktopAppControl = null;
            }
            base.Dispose(disposing);
        }
    }
}
