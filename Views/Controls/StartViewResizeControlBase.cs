/*
 * Provides a LinearLayout of arrow buttons that resize launcher settings. Each button's touch and
 * click events are turned into a fixed button id and passed to the virtual OnButtonClicked; this
 * base acts only on the taskbar ids, and subclasses override it for the rest. Holding a button
 * repeats the step: a Down touch applies one step and starts a 100 ms cycle through WeakHandler
 * and RecurringCallback, which stops once Up or Cancel sets NoButton. Initialize must run after
 * construction because it looks up every child view and subscribes the handlers. The close button
 * raises DialogClosed and then disposes the control, which unsubscribes everything.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// StartViewResizeControl base
    /// </summary>
    /// <seealso cref="LinearLayout" />
    /// <seealso cref="IDialogInnerControl" />
    public abstract class StartViewResizeControlBase : LinearLayout, IDialogInnerControl {
        #region  Public Events 

        /// <summary>
        /// Raised from OnDialogDismiss just before the control disposes itself, so subscribers
        /// still see a live control.
        /// </summary>
        public event EventHandler? DialogClosed;

        #endregion Public Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewResizeControlBase" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public StartViewResizeControlBase(Context context)
            : base(context) {
            // The constructors only inflate the layout; child lookup and event wiring wait for
            // Initialize.
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewResizeControlBase" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public StartViewResizeControlBase(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewResizeControlBase" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public StartViewResizeControlBase(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewResizeControlBase" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected StartViewResizeControlBase(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the main activity.
        /// </summary>
        /// <value>
        /// The main activity.
        /// </value>
        protected MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        /// <summary>
        /// Holds the id of the button that is currently held, or NoButton once it is released;
        /// RecurringCallback reads it on every tick.
        /// </summary>
        private int CurrentButtonPressed {
            get; set;
        }

        #endregion Properties

        #region Private Constants

        /// <summary>
        /// The protected ids are the ones subclasses switch on; the taskbar ids are private because
        /// only this class handles them.
        /// </summary>
        private const int NoButton = -1;
        private const int CloseButtonId = 0;
        protected const int UpButtonId = 1;
        protected const int DownButtonId = 2;
        private const int TaskBarUpButtonId = 3;
        private const int TaskBarDownButtonId = 4;
        protected const int LeftButtonId = 5;
        protected const int RightButtonId = 6;
        protected const int TileLeftButtonId = 7;
        protected const int TileRightButtonId = 8;

        /// <summary>
        /// Delay between repeated steps while a button is held, so a held button applies about ten
        /// steps per second.
        /// </summary>
        private const int RecurringCallBackTimerInMS = 100;

        #endregion Private Constants

        #region Private methods

        /// <summary>
        /// Inflating with this as the root attaches the layout's views as children of this control,
        /// so FindViewById in Initialize can reach them. The JNI handle constructor skips this
        /// step.
        /// </summary>
        private void DrawViews(Context context) {
            var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)!;
            layoutInflater.Inflate(Resource.Layout.StartViewResizeControl, this);
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize() {
            Log.Info(TAG, "Inside Initialize");

            // configure Close button handlers
            closeDialogButton = FindViewById<RoundedIcon>(Resource.Id.closeDialog1);
            // The close button is wired through the async handler pair rather than Touch/Click, so
            // it never takes part in the hold-to-repeat cycle.
            closeDialogButton.ConfigureAsyncButtonHandlers(OnCloseButtonClicked);

            // depending right or left to left set the correct string
            int left = MainActivity.DeviceConstants.IsRtl ? Resource.String.icon_rightArrow : Resource.String.icon_leftArrow;
            int right = MainActivity.DeviceConstants.IsRtl ? Resource.String.icon_leftArrow : Resource.String.icon_rightArrow;

            // configure Left button handlers
            leftButton = FindViewById<RoundedIcon>(Resource.Id.leftButton1);
            // Only the arrow glyph follows the layout direction; the button still reports
            // LeftButtonId, so the step it applies does not change in RTL.
            leftButton.ButtonIcon = MainActivity.GetString(left);

            // configure Right button handlers
            rightButton = FindViewById<RoundedIcon>(Resource.Id.rightButton1);
            rightButton.ButtonIcon = MainActivity.GetString(right);

            // configure Up button handlers
            upButton = FindViewById<RoundedIcon>(Resource.Id.upButton1);

            // configure Down button handlers
            downButton = FindViewById<RoundedIcon>(Resource.Id.downButton1);

            // configure TaskBarUp button handlers
            taskBarUpButton = FindViewById<RoundedIcon>(Resource.Id.upButton3);

            // configure TaskBarDown button handlers
            taskbarDownButton = FindViewById<RoundedIcon>(Resource.Id.downButton3);

            //Tiles
            tileLeftButton = FindViewById<RoundedIcon>(Resource.Id.tileLeftButton);
            tileLeftButton.ButtonIcon = MainActivity.GetString(left);

            tileRightButton = FindViewById<RoundedIcon>(Resource.Id.tileRightButton);
            tileRightButton.ButtonIcon = MainActivity.GetString(right);

            // add button handler
            tileRightButton.Touch += TileRightButton_Touch;
            tileRightButton.Click += TileRightButton_Click;

            tileLeftButton.Touch += TileLeftButton_Touch;
            tileLeftButton.Click += TileLeftButton_Click;

            taskbarDownButton.Touch += TaskbarDownButton_Touch;
            taskbarDownButton.Click += TaskbarDownButton_Click;

            taskBarUpButton.Touch += TaskBarUpButton_Touch;
            taskBarUpButton.Click += TaskBarUpButton_Click;

            leftButton.Touch += LeftButton_Touch;
            leftButton.Click += LeftButton_Click;

            rightButton.Touch += RightButton_Touch;
            rightButton.Click += RightButton_Click;

            upButton.Touch += UpButton_Touch;
            upButton.Click += UpButton_Click;

            downButton.Touch += DownButton_Touch;
            downButton.Click += DownButton_Click;

            resetToDefaultButton = FindViewById<TextView>(Resource.Id.resetToDefaultButton2);
            resetToDefaultButton.Click += ResetToDefaultButton_Click;

            Action callbackFunc = () => {
                RecurringCallback();
            };
            // The lambda captures this, and RecurringCallback runs each time the handler's posted
            // delay elapses. It is created last, after every button is wired.
            handler = new WeakHandler(callbackFunc);
        }

        #region Handlers

        private void TileRightButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(TileRightButtonId, e);
        }

        /// <summary>
        /// The click handlers send the same ids to OnButtonClicked as the touch handlers, so a tap
        /// reaches it both from the Down event and from the click.
        /// </summary>
        private void TileRightButton_Click(object? sender, EventArgs e) {            
            OnButtonClicked(MainActivity, TileRightButtonId);
        }

        private void TileLeftButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(TileLeftButtonId, e);
        }

        private void TileLeftButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, TileLeftButtonId);
        }

        private void TaskbarDownButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(TaskBarDownButtonId, e);
        }

        private void TaskbarDownButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, TaskBarDownButtonId);
        }

        private void TaskBarUpButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(TaskBarUpButtonId, e);
        }

        private void TaskBarUpButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, TaskBarUpButtonId);
        }

        private void DownButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(DownButtonId, e);
        }

        private void DownButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, DownButtonId);
        }

        private void UpButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(UpButtonId, e);
        }

        private void UpButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, UpButtonId);
        }

        private void RightButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, RightButtonId);
        }

        private void RightButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(RightButtonId, e);
        }

        private void LeftButton_Touch(object? sender, View.TouchEventArgs e) {
            OnTouch(LeftButtonId, e);
        }

        private void LeftButton_Click(object? sender, EventArgs e) {
            OnButtonClicked(MainActivity, LeftButtonId);
        }

        private async void OnCloseButtonClicked(object? sender, EventArgs e) {
            // The press effect is awaited before dismissing, so it plays before the control is
            // torn down.
            View button = (View)sender!;
            await BaseUtilities.ShowPressEffectAsync(button);

            //close button clicked
            OnDialogDismiss();
        }

        #endregion Handlers

        /// <summary>
        /// on touch event
        /// </summary>
        /// <param name="buttonId"></param>
        /// <param name="e"></param>
        protected void OnTouch(int buttonId, View.TouchEventArgs e) {
            // On press, one step is applied at once and RecurringCallback keeps posting ticks
            // while the button stays held.
            if (e.Event!.Action == MotionEventActions.Down) {
                // The id is stored before the first step and before posting, because the first
                // tick reads CurrentButtonPressed. Example: press at 0 ms applies a step, ticks at
                // 100 and 200 ms apply more, and a release at 250 ms leaves the 300 ms tick to
                // stop the cycle.
                CurrentButtonPressed = buttonId;
                OnButtonClicked(MainActivity, buttonId);
                // The null-conditional call means nothing repeats once Dispose has cleared the
                // handler.
                handler?.PostDelayed(RecurringCallBackTimerInMS);
            }
            else if (e.Event.Action == MotionEventActions.Up || e.Event.Action == MotionEventActions.Cancel) {
                // Up or Cancel ends the repeat.
                CurrentButtonPressed = NoButton;
            }
        }

        private void RecurringCallback() {
            // A tick that was already posted can still arrive after disposal; this guard drops it.
            if (isDisposed || handler == null)
                return;

            // After a release this call receives NoButton, which no switch case matches, so the
            // final tick applies nothing.
            OnButtonClicked(MainActivity, CurrentButtonPressed);

            // Reposting only while a button is held ends the chain after one tick that does
            // nothing.
            if (CurrentButtonPressed != NoButton) {
                handler.PostDelayed(RecurringCallBackTimerInMS);
            }
        }

        /// <summary>
        /// Reset to Default Button Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ResetToDefaultButton_Click(object? sender, EventArgs e) {
            // Resets only the taskbar thickness to the button size; subclass overrides call this
            // first and then reset their own sizes.
            MainActivity.LauncherSettings.SetTaskBarThickness(MainActivity.DeviceConstants.ButtonSize);
        }

        /// <summary>
        /// Button clicked event
        /// </summary>
        /// <param name="buttonId"></param>
        /// <remarks>May be called multiple times for a same click</remarks>
        protected virtual void OnButtonClicked(MainActivityBase mainActivity, int buttonId) {
            // Settings and limits are read through the MainActivity property, not through the
            // mainActivity parameter.
            var settings = MainActivity.LauncherSettings;

            // The six start-view and tile ids fall through to break and do nothing here, so
            // subclasses must handle them. NoButton and any other unknown id also do nothing.
            switch (buttonId) {
                case UpButtonId:
                case DownButtonId:
                case LeftButtonId:
                case RightButtonId:
                case TileLeftButtonId:
                case TileRightButtonId:
                    break;
                case TaskBarUpButtonId:
                    // The thickness grows by one step but is capped at the maximum. For example,
                    // thickness 40, step 8 and maximum 44 give Math.Min(48, 44) = 44.
                    settings.SetTaskBarThickness(Math.Min(settings.TaskbarThickness + MainActivity.DeviceConstants.ResizeStep, MainActivity.DeviceConstants.TaskBarMaxSize));
                    break;
                case TaskBarDownButtonId:
                    // The thickness shrinks by one step but is floored at the minimum. For
                    // example, thickness 20, step 8 and minimum 16 give Math.Max(12, 16) = 16.
                    settings.SetTaskBarThickness(Math.Max(settings.TaskbarThickness - MainActivity.DeviceConstants.ResizeStep, MainActivity.DeviceConstants.TaskBarMinSize));
                    break;
            }
        }

        /// <summary>
        /// Called when dialog is dismissed.
        /// </summary>
        public void OnDialogDismiss() {
            // Any exception thrown by a DialogClosed subscriber or by Dispose is caught and
            // discarded, so dismissing never throws back to the caller.
            try {
                // The event is raised before Dispose so listeners can still use the control.
                DialogClosed?.Invoke(this, EventArgs.Empty);

                Dispose();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            // Once isDisposed is set, any later call returns at once and skips base.Dispose as
            // well.
            if (isDisposed) return;
            if (disposing) {
                Log.Debug(TAG, "Disposing");

                // Disposing the handler first stops further ticks. The button fields are assigned
                // only in Initialize, so the unsubscription below depends on Initialize having
                // run.
                handler?.Dispose();
                handler = null;

                // remove button handlers
                leftButton.Touch -= LeftButton_Touch;
                leftButton.Click -= LeftButton_Click;

                rightButton.Touch -= RightButton_Touch;
                rightButton.Click -= RightButton_Click;

                upButton.Touch -= UpButton_Touch;
                upButton.Click -= UpButton_Click;

                downButton.Touch -= DownButton_Touch;
                downButton.Click -= DownButton_Click;

                resetToDefaultButton.Click -= ResetToDefaultButton_Click;
                tileRightButton.Touch -= TileRightButton_Touch;
                tileRightButton.Click -= TileRightButton_Click;
                tileLeftButton.Touch -= TileLeftButton_Touch;
                tileLeftButton.Click -= TileLeftButton_Click;
                taskbarDownButton.Touch -= TaskbarDownButton_Touch;
                taskbarDownButton.Click -= TaskbarDownButton_Click;
                taskBarUpButton.Touch -= TaskBarUpButton_Touch;
                taskBarUpButton.Click -= TaskBarUpButton_Click;

                // This is the counterpart of ConfigureAsyncButtonHandlers, since the close button
                // was never attached through Touch or Click.
                closeDialogButton.RemoveButtonHandlers(OnCloseButtonClicked);

                //dispose managed resources
                leftButton?.Dispose();
                // The views are disposed only after all their handlers are removed.
                rightButton?.Dispose();
                upButton?.Dispose();
                downButton?.Dispose();
                closeDialogButton?.Dispose();
                resetToDefaultButton?.Dispose();
                tileLeftButton?.Dispose();
                tileRightButton?.Dispose();
                taskbarDownButton?.Dispose();
                taskBarUpButton?.Dispose();

                Log.Debug(TAG, "Disposed");
            }

            //free native resources
            isDisposed = true;

            // The flag is set before calling the base class, so a second call on either path is a
            // no-op.
            base.Dispose(disposing);
        }

        #endregion Public methods

        #region Fields

        /// <summary>
        /// This is the log tag used by Initialize and Dispose.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + typeof(StartViewResizeControlBase).Name;

        private RoundedIcon closeDialogButton;
        /// <summary>
        /// Nullable because Dispose sets it to null; RecurringCallback and OnTouch check it before
        /// posting.
        /// </summary>
        private WeakHandler? handler;
        private RoundedIcon upButton;
        private RoundedIcon downButton;
        private RoundedIcon taskBarUpButton;
        private RoundedIcon taskbarDownButton;
        private RoundedIcon leftButton;
        private RoundedIcon rightButton;
        private TextView resetToDefaultButton;
        private RoundedIcon tileLeftButton;
        private RoundedIcon tileRightButton;

        /// <summary>
        /// Guards Dispose against running twice and stops pending ticks in RecurringCallback.
        /// </summary>
        private bool isDisposed;

        #endregion Fields
    }
}
