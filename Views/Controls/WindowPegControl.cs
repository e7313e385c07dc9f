/*
 * A taskbar button that stands for one window. It shows an icon glyph and a tooltip, sizes itself
 * to the taskbar thickness, and on click asks the taskbar either to show its window or to minimize
 * it, depending on Active. The constructors only inflate the layout. Initialize must be called
 * afterwards: it stores the activity and taskbar, finds the icon view and sizes the control, and
 * ResizeWindowPegControl and UpdateIcon depend on that setup. Setting Active recolours the
 * background to match.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class WindowPegControl : LinearLayout
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(WindowPegControl)}";

        private CustomFontTextView? windowPegIcon;
        private MainActivityBase? mainActivity;
        private ITaskbar? taskbar;
        private bool isActive;

        /// <summary>
        /// The setter applies the background colour every time, even when the value is unchanged.
        /// </summary>
        public bool Active
        {
            get
            {
                return this.isActive;
            }

            set
            {
                this.isActive = value;

                if (this.isActive)
                {
                    this.ModifyBackgroundColor(ViewState.ViewMadeActive);
                }
                else
                {
                    this.ModifyBackgroundColor(ViewState.ViewMadeInactive);
                }
            }
        }

        public WindowPegControl(Context context) : base(context)
        {
            this.DrawViews(context);
        }

        public WindowPegControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.DrawViews(context);
        }

        public WindowPegControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.DrawViews(context);
        }

        protected WindowPegControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Height matches the parent here; ResizeWindowPegControl later sets a fixed width and
        /// height.
        /// </summary>
        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.WindowPegControl, this);
            this.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            base.Focusable = true;
        }

        public void Initialize(ITaskbar taskbar, string icon, string title)
        {
            Log.Info(TAG, "Inside Initialize");
            // The context is cast to the activity type, so the control must be created with that
            // activity as its context.
            this.mainActivity = (MainActivityBase)this.Context!;
            this.taskbar = taskbar;
            windowPegIcon = FindViewById<CustomFontTextView>(Resource.Id.windowPegIcon);
            this.UpdateIcon(icon, title);
            this.SetGravity(GravityFlags.Center);
            this.ConfigureAsyncButtonHandlers(this.Button_ClickAsync);
            this.ResizeWindowPegControl();
        }

        /// <summary>
        /// An async void event handler: the press animation is awaited before the click logic runs.
        /// </summary>
        private async void Button_ClickAsync(object? sender, EventArgs e)
        {
            var button = (View)sender!;
            await button.ShowPressEffectAsync();
            this.OnWindowPegClick();
        }

        /// <summary>
        /// Scales the icon text by the thickness relative to the device button size. For example,
        /// thickness 48 with button size 40 and large text size 20 gives 1.2 × 20 = 24. Width and
        /// height both become the thickness, so the peg is square.
        /// </summary>
        public void ResizeWindowPegControl()
        {
            var thickness = this.mainActivity!.LauncherSettings.TaskbarThickness;

            var thicknessRatio = (float)thickness / this.mainActivity.DeviceConstants.ButtonSize;
            var size = thicknessRatio * this.mainActivity.DeviceConstants.LargeTextSize;

            this.LayoutParameters!.Width = thickness;
            this.LayoutParameters.Height = thickness;
            this.windowPegIcon!.TextSize = size;
        }

        public void UpdateIcon(string iconText, string title)
        {
            // A null or empty icon keeps the current glyph; the tooltip is still updated.
            if (!string.IsNullOrEmpty(iconText))
            {
                this.windowPegIcon!.Text = iconText;
            }

            try
            {
                this.TooltipText = title;
            }
            catch
            { }
        }

        /// <summary>
        /// An inactive peg brings its window forward and an active one minimizes it, so repeated
        /// clicks toggle the window.
        /// </summary>
        private void OnWindowPegClick()
        {
            if (!this.Active)
            {
                this.taskbar?.MakeCorrespondingWindowViewVisible(this);
            }
            else
            {
                this.taskbar?.MinimizeView(this);
            }
        }

        /// <summary>
        /// Removes the click handler added in Initialize and drops the taskbar reference before the
        /// base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                this.RemoveButtonHandlers(this.Button_ClickAsync);
                this.taskbar = null;
                windowPegIcon?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            
            base.Dispose(disposing);
        }
    }
}
