/*
 * Builds a horizontal, non-latched button on top of RibbonHorizontalButtonControl: it inflates its
 * own layout and exposes the label and icon text views through overridden properties, and supplies
 * the theme colours and corner radius the base class asks for. It adds a second, mirrored icon
 * text view whose text, visibility and the label's end padding are driven together by the
 * MirroredIcon setter. The Enabled setter greys or restores all three text views before passing
 * the value on. The numbered subclasses only forward constructors, so they behave exactly like
 * IconizedButton.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    /// <summary>
    /// Provides a non-latched button.
    /// </summary>
    public class IconizedButton : RibbonHorizontalButtonControl
    {
        /// <summary>
        /// Looked up on every access rather than cached, so it is null until the layout has been
        /// inflated into this view.
        /// </summary>
        protected override CustomFontTextView CustomFontTextView
        {
            get { return this.FindViewById<CustomFontTextView>(Resource.Id.iconTextViewId5); }
        }

        /// <summary>
        /// Shown only while MirroredIcon holds a non-empty string.
        /// </summary>
        private CustomFontTextView MirroredIconTextView
        {
            get { return this.FindViewById<CustomFontTextView>(Resource.Id.mirroredIconTextView); }
        }

        protected override TextView TextView
        {
            get { return this.FindViewById<TextView>(Resource.Id.textViewId5); }
        }

        #region Constructor creation functions

        public IconizedButton(Context context) : base(context)
        {

        }

        public IconizedButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public IconizedButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        /// <summary>
        /// Wraps an existing Java peer; no setup runs here beyond the base constructor.
        /// </summary>
        protected IconizedButton(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion

        /// <summary>
        /// Rounded corners use NarrowRadius unless legacy Windows 10 mode is on; a missing activity
        /// or settings, or any exception, gives square corners (0).
        /// </summary>
        protected override int GetBoundaryRadius()
        {
            try
            {
                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
                if (mainActivity != null && mainActivity.LauncherSettings != null && !mainActivity.LauncherSettings.IsLegacyWindows10Mode)
                {
                    return mainActivity.DeviceConstants.NarrowRadius;
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        protected override Android.Graphics.Color? GetOutlineColor()
        {
            // Always the theme outline colour; the nullable return type lets other overrides
            // return none.
            return ThemeUtilities.OutlineColor1;
        }

        protected override Android.Graphics.Color BackGroundColorToSet(bool latched)
        {
            // Latched shows the pressed colour; DrawViews sets Latched to false, so the button
            // starts unpressed.
            return latched ? ThemeUtilities.PressedButtonColor : ThemeUtilities.UnpressedButtonColor;
        }

        protected override void DrawViews(Context context)
        {
            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflated with this view as root, so the text-view properties above resolve against
            // these children.
            layoutInflater.Inflate(Resource.Layout.IconizedButton, this);

            this.Focusable = true;
            this.Clickable = true;

            this.Orientation = Orientation.Horizontal;
            this.SetBackgroundResource(Resource.Drawable.rounded_rectangle);

            // Keeps the button in its unpressed state, as the summary's non-latched behaviour
            // requires.
            this.Latched = false;
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            // Enabled uses MyTextColor and disabled uses MyDullTextContrastColor on label, icon
            // and mirrored icon alike; it dereferences all three views, so it must be set only
            // after inflation.
            set
            {
                Color color = value ? ThemeUtilities.MyTextColor : ThemeUtilities.MyDullTextContrastColor;
                this.TextView.SetTextColor(color);
                this.CustomFontTextView.SetTextColor(color);
                this.MirroredIconTextView.SetTextColor(color);

                base.Enabled = value;
            }
        }

        public string MirroredIcon
        {
            // Write-only. An empty or null value hides the mirrored icon and gives the label
            // ControlMargin end padding; a non-empty value shows it and removes that padding so
            // the icon sits right after the label. Failures, such as no main activity instance,
            // are swallowed.
            set
            {
                try
                {
                    this.MirroredIconTextView.Text = value;
                    int padding = string.IsNullOrEmpty(value) ? MainActivityBase.MainActivityInstance.DeviceConstants.ControlMargin : 0;
                    this.TextView.SetPaddingRelative(0, 0, padding, 0);
                    this.MirroredIconTextView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
                }
                catch
                {
                }
            }
        }

        protected override void OnFinishInflate()
        {
            try
            {
                base.OnFinishInflate();

                // A text size from the XML attributes is applied in pixels to the mirrored icon as
                // well, but only when it is positive.
                if (this.buttonTextSizeValueFromAttr > 0)
                {
                    this.MirroredIconTextView?.SetTextSize(ComplexUnitType.Px, this.buttonTextSizeValueFromAttr);
                }

                // Starts the label with the same end padding an empty MirroredIcon gives, so a
                // button with no mirrored icon looks the same whether or not the setter was
                // called.
                int rightPadding = MainActivityBase.MainActivityInstance.DeviceConstants.ControlMargin;
                this.TextView.SetPaddingRelative(0, 0, rightPadding, 0);
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Stops a second dispose from touching views already released.
            if (this.isDisposed) return;

            if (disposing)
            {
                // Disposes the mirrored icon view this class adds, then lets the base class
                // release the rest.
                this.MirroredIconTextView?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// IconizedButton1 to IconizedButton5 each declare only the four forwarding constructors and
    /// inherit all behaviour unchanged.
    /// </summary>
    public class IconizedButton1 : IconizedButton
    {
        #region Constructor creation functions

        public IconizedButton1(Context context) : base(context)
        {

        }

        public IconizedButton1(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public IconizedButton1(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        protected IconizedButton1(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion
    }

    public class IconizedButton2 : IconizedButton
    {
        #region Constructor creation functions

        public IconizedButton2(Context context) : base(context)
        {

        }

        public IconizedButton2(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public IconizedButton2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        protected IconizedButton2(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion
    }

    public class IconizedButton3 : IconizedButton
    {
        #region Constructor creation functions

        public IconizedButton3(Context context) : base(context)
        {

        }

        public IconizedButton3(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public IconizedButton3(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        protected IconizedButton3(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion
    }

    public class IconizedButton4 : IconizedButton
    {
        #region Constructor creation functions

        public IconizedButton4(Context context) : base(context)
        {

        }

        public IconizedButton4(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public IconizedButton4(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        protected IconizedButton4(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion
    }

    public class IconizedButton5 : IconizedButton
    {
        #region Constructor creation functions

        public IconizedButton5(Context context) : base(context)
        {

        }

        public IconizedButton5(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public IconizedButton5(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        protected IconizedButton5(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion
    }
}
