/*
 * Dialog content with arrow buttons that send resize steps to the IResizableControl given to
 * Initialize. Each button maps to an id, and OnButtonClicked turns that id into the matching
 * OnPress*Arrow call. When the target supports smooth resize, pressing a button also steps at
 * once. A WeakHandler then repeats the step every 100 ms while CurrentButtonPressed stays set, and
 * release or cancel stops it. OnDialogDismiss tells the target, drops the reference and disposes
 * this control.
 */
using System;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Utility;
using Android.Widget;
namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class ResizeControl : LinearLayout, IDialogInnerControl
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(ResizeControl).Name;

        private IResizableControl resizableControl;

        /// <summary>
        /// -1 matches no case in OnButtonClicked, so a repeat that fires after release does
        /// nothing.
        /// </summary>
        private const int NoButton = -1;
        private const int UpButtonId = 1;
        private const int DownButtonId = 2;
        private const int LeftButtonId = 3;
        private const int RightButtonId = 4;

        /// <summary>
        /// Delay between repeated steps while a button is held.
        /// </summary>
        private const int RecurringCallBackTimerInMS = 100;

        private WeakHandler handler;
        private RoundedIcon leftButton;
        private RoundedIcon rightButton;
        private RoundedIcon upButton;
        private RoundedIcon downButton;
        private RoundedIcon closeDialogButton;
        private View resetToDefaultButton;

        private bool isDisposed;

        /// <summary>
        /// Read from the static activity instance on every access, not from the constructor's
        /// context.
        /// </summary>
        private MainActivityBase MainActivity
        {
            get
            {
                return MainActivityBase.MainActivityInstance;
            }
        }

        /// <summary>
        /// Shared state between OnTouch, which sets and clears it, and RecurringCallback, which
        /// reads it to decide whether to step and reschedule.
        /// </summary>
        private int CurrentButtonPressed
        {
            get;
            set;
        }

        public ResizeControl(Context context) : base(context)
        {
            DrawViews(context);
        }

        public ResizeControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public ResizeControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        protected ResizeControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void DrawViews(Context context)
        {
            // The inflater comes from the static activity instance; the context parameter is not
            // used here.
            var inflater = (LayoutInflater)MainActivityBase.MainActivityInstance.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.ResizeControl, this);
        }

        public void Initialize(IResizableControl resizableControl)
        {
            Log.Info(TAG, "Inside Initialize");
            this.resizableControl = resizableControl;
            // The target is told the dialog has opened before any button is wired, so no step can
            // reach it earlier.
            resizableControl.OnDialogLaunch();

            closeDialogButton = FindViewById<RoundedIcon>(Resource.Id.closeDialog2);
            BaseUtilities.ConfigureAsyncButtonHandlers(closeDialogButton, OnCloseButtonClicked);

            leftButton = FindViewById<RoundedIcon>(Resource.Id.leftButton2);
            // In right-to-left layouts the left button shows the right-arrow glyph and the right
            // button the left-arrow glyph. Their ids still map to OnPressLeftArrow and
            // OnPressRightArrow.
            var icon_id = MainActivity.DeviceConstants.IsRtl ? Resource.String.icon_rightArrow : Resource.String.icon_leftArrow;
            leftButton.ButtonIcon = MainActivity.GetString(icon_id);

            rightButton = FindViewById<RoundedIcon>(Resource.Id.rightButton2);
            icon_id = MainActivity.DeviceConstants.IsRtl ? Resource.String.icon_leftArrow : Resource.String.icon_rightArrow;
            rightButton.ButtonIcon = MainActivity.GetString(icon_id);

            upButton = FindViewById<RoundedIcon>(Resource.Id.upButton2);
            downButton = FindViewById<RoundedIcon>(Resource.Id.downButton2);

            if (!resizableControl.IsWidthChangeable)
            {
                leftButton.Visibility = ViewStates.Gone;
                rightButton.Visibility = ViewStates.Gone;
            }

            // Without smooth resize the handler stays null, so OnTouch's PostDelayed and
            // RecurringCallback never run.
            if (resizableControl.SupportSmoothResize)
            {
                leftButton.Touch += LeftButton_Touch;
                rightButton.Touch += RightButton_Touch;
                upButton.Touch += UpButton_Touch;
                downButton.Touch += DownButton_Touch;
                // PostDelayed is later called with only a delay, so this delegate is what runs
                // each time a post fires.
                handler = new WeakHandler(delegate
                {
                    RecurringCallback();
                });
            }

            leftButton.Click += LeftButton_Click;
            rightButton.Click += RightButton_Click;
            upButton.Click += UpButton_Click;
            downButton.Click += DownButton_Click;

            resetToDefaultButton = FindViewById<View>(Resource.Id.resetToDefaultButton1);
            // The reset button is only shown and hooked up when the target can reset its size;
            // otherwise it is Gone and has no click handler.
            if (resizableControl.SupportsResettingSize)
            {
                resetToDefaultButton.Visibility = ViewStates.Visible;
                resetToDefaultButton.Click += ResetToDefaultButton_Click;
            }
            else
            {
                resetToDefaultButton.Visibility = ViewStates.Gone;
            }
        }

        private void DownButton_Click(object sender, EventArgs e)
        {
            OnButtonClicked(DownButtonId);
        }

        private void UpButton_Click(object sender, EventArgs e)
        {
            OnButtonClicked(UpButtonId);
        }

        private void RightButton_Click(object sender, EventArgs e)
        {
            OnButtonClicked(RightButtonId);
        }

        private void LeftButton_Click(object sender, EventArgs e)
        {
            OnButtonClicked(LeftButtonId);
        }

        private void DownButton_Touch(object sender, TouchEventArgs e)
        {
            OnTouch(DownButtonId, e);
        }

        private void UpButton_Touch(object sender, TouchEventArgs e)
        {
            OnTouch(UpButtonId, e);
        }

        private void RightButton_Touch(object sender, TouchEventArgs e)
        {
            OnTouch(RightButtonId, e);
        }

        private void LeftButton_Touch(object sender, TouchEventArgs e)
        {
            OnTouch(LeftButtonId, e);
        }

        /// <summary>
        /// Only Down, Up and Cancel are handled. Move events are ignored, so sliding a finger off
        /// the button keeps repeating until Up or Cancel arrives.
        /// </summary>
        private void OnTouch(int buttonId, TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                // The press triggers one step at once; RecurringCallback then schedules further
                // repeats until the button is released.
                CurrentButtonPressed = buttonId;
                OnButtonClicked(buttonId);
                handler?.PostDelayed(RecurringCallBackTimerInMS);
            }
            else if (e.Event.Action == MotionEventActions.Up || e.Event.Action == MotionEventActions.Cancel)
            {
                // Up or Cancel clears the pressed state, so repeats stop on release or
                // cancellation.
                CurrentButtonPressed = NoButton;
            }
        }

        /// <summary>
        /// Example: a 350 ms hold steps once on Down, then at about 100, 200 and 300 ms. The Up at
        /// 350 ms sets NoButton, so the callback at 400 ms does nothing and does not reschedule,
        /// for four steps in total. The guard stops pending posts after Dispose, which nulls the
        /// handler.
        /// </summary>
        private void RecurringCallback()
        {
            if (isDisposed || handler == null)
            {
                return;
            }

            // Runs before the NoButton check, so the last callback after release calls
            // OnButtonClicked(-1), which falls through the switch.
            OnButtonClicked(CurrentButtonPressed);
            if (CurrentButtonPressed != NoButton)
            {
                handler.PostDelayed(RecurringCallBackTimerInMS);
            }
        }

        /// <summary>
        /// The click handler is async void and waits for the press animation before dismissing, so
        /// the press effect is visible first.
        /// </summary>
        private async void OnCloseButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            OnDialogDismiss();
        }

        /// <summary>
        /// Writes the default height, width and tile width to the launcher settings, and only then
        /// calls OnResetSize.
        /// </summary>
        private void ResetToDefaultButton_Click(object sender, EventArgs e)
        {
            var settings = MainActivity.LauncherSettings;
            settings.SetStartViewHeight(MainActivity.DeviceConstants.StartViewDefaultHeight);
            settings.SetStartViewWidth(MainActivity.DeviceConstants.StartViewDefaultWidth);
            settings.SetTileWidth(MainActivity.DeviceConstants.TileControlTileWidth);
            resizableControl.OnResetSize();
        }

        /// <summary>
        /// Any id other than the four button ids, NoButton included, matches no case and does
        /// nothing.
        /// </summary>
        private void OnButtonClicked(int buttonId)
        {
            switch (buttonId)
            {
                case UpButtonId:
                    resizableControl.OnPressUpArrow();
                    break;
                case DownButtonId:
                    resizableControl.OnPressDownArrow();
                    break;
                case LeftButtonId:
                    resizableControl.OnPressLeftArrow();
                    break;
                case RightButtonId:
                    resizableControl.OnPressRightArrow();
                    break;
            }
        }

        /// <summary>
        /// The target is notified before its reference is cleared. Any exception from it or from
        /// Dispose is swallowed so the dismiss still goes ahead.
        /// </summary>
        public void OnDialogDismiss()
        {
            try
            {
                resizableControl?.OnDialogDismiss();
                resizableControl = null;
                Dispose();
            }
            catch
            {
                //continue to dismiss
            }
        }

        /// <summary>
        /// The handler is disposed first so no repeat callback runs during teardown. The button
        /// fields are used without null checks, so disposing with disposing true expects Initialize
        /// to have run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                handler?.Dispose();
                handler = null;

                leftButton.Touch -= LeftButton_Touch;
                rightButton.Touch -= RightButton_Touch;
                upButton.Touch -= UpButton_Touch;
                downButton.Touch -= DownButton_Touch;

                leftButton.Click -= LeftButton_Click;
                rightButton.Click -= RightButton_Click;
                upButton.Click -= UpButton_Click;
                downButton.Click -= DownButton_Click;

                resetToDefaultButton.Click -= ResetToDefaultButton_Click;

                BaseUtilities.RemoveButtonHandlers(closeDialogButton, OnCloseButtonClicked);

                leftButton?.Dispose();
                rightButton?.Dispose();
                upButton?.Dispose();
                downButton?.Dispose();
                closeDialogButton?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
