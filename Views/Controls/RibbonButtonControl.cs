/*
 * Base ribbon button: an inflated layout with an icon text view. Its background follows Latched
 * and its icon color follows Disabled. XML attributes are read in the constructor and applied in
 * OnFinishInflate, once the children exist. While attached, it listens for theme and style changes
 * and repaints by reassigning Latched. Detaching and Dispose remove those subscriptions.
 * Subclasses swap the layout, the attribute set, the icon view and the color hooks through the
 * virtual members.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using AlertDialog = Android.App.AlertDialog;
using Android.Content.Res;
using Android.Graphics;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class RibbonButtonControl : LinearLayout
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(RibbonButtonControl).Name;

        protected float buttonTextSizeValueFromAttr;
        protected bool buttonLatchedValueFromAttr;
        protected string buttonIconValueFromAttr;
        protected bool isDisposed;

        public int TagId { get; set; }

        public RibbonButtonControl(Context context) : base(context)
        {
            // DrawViews and ReadAttributeValues are virtual and run from this base constructor.
            // Subclass overrides therefore execute before the subclass's own constructor body or
            // field initializers.
            DrawViews(context);
        }

        public RibbonButtonControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public RibbonButtonControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        protected RibbonButtonControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Looked up on every access, not cached. Subclasses override it to point at a different
        /// view id.
        /// </summary>
        protected virtual CustomFontTextView CustomFontTextView
        {
            get
            {
                return FindViewById<CustomFontTextView>(Resource.Id.iconTextViewId3);
            }
        }

        /// <summary>
        /// Set-only. A null or empty value hides the icon view, and failures are swallowed so a bad
        /// value cannot stop the view from loading.
        /// </summary>
        public virtual string ButtonIcon
        {
            set
            {
                try
                {
                    CustomFontTextView.Text = value;
                    CustomFontTextView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
                }
                catch
                {
                    //continue to let the app load
                }
            }
        }

        /// <summary>
        /// Last color passed to SetBackgroundColor, exposed through BackgroundColor.
        /// </summary>
        private Android.Graphics.Color backgroundColor;
        public Android.Graphics.Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
        }

        private bool latched;
        public bool Latched
        {
            get
            {
                return latched;
            }
            set
            {
                // Repaints even when the value is unchanged, which WinXSettingsChanged relies on
                // to pick up new theme colors.
                latched = value;
                SetBackgroundColor(BackGroundColorToSet(latched));
            }
        }

        private bool disabled;
        public bool Disabled
        {
            get
            {
                return disabled;
            }
            set
            {
                disabled = value;
                // Only recolors the icon; this setter does not change Enabled or any click
                // handling.
                SetButtonColor(ButtonColorToSet(disabled));
            }
        }

        public string Tooltip
        {
            set
            {
                try
                {
                    this.TooltipText = value;
                }
                catch
                {
                    //continue to let the app load
                }
            }
        }

        /// <summary>
        /// Theme text color when enabled, the mediumGray resource when disabled.
        /// </summary>
        private Android.Graphics.Color ButtonColorToSet(bool disabled)
        {
            var myTextColor = ThemeUtilities.MyTextColor;
            var disabledButtonColor = BaseUtilities.ConvertColorResourceToColor(Context, Resource.Color.mediumGray);

            return disabled ? disabledButtonColor : myTextColor;
        }

        protected virtual void SetButtonColor(Android.Graphics.Color color)
        {
            CustomFontTextView?.SetTextColor(color);
        }

        /// <summary>
        /// An outline is drawn only while latched; null means no outline.
        /// </summary>
        protected virtual Android.Graphics.Color? GetOutlineColor()
        {
            return latched ? ThemeUtilities.OutlineColor1 : (Android.Graphics.Color?)null;
        }

        /// <summary>
        /// Zero radius by default, giving square corners; subclasses can return a larger radius.
        /// </summary>
        protected virtual int GetBoundaryRadius()
        {
            return 0;
        }

        protected virtual Android.Graphics.Color BackGroundColorToSet(bool latched)
        {
            return latched ? ThemeUtilities.PressedButtonColor : Android.Graphics.Color.Transparent;
        }

        /// <summary>
        /// Every background color change, including those from Latched, goes through the rounded
        /// drawing with the current radius and outline. GetOutlineColor reads the latched field, so
        /// Latched assigns the field before calling here.
        /// </summary>
        public override void SetBackgroundColor(Android.Graphics.Color color)
        {
            backgroundColor = color;
            BaseUtilities.SetRoundedViewColorAndRadius(this, color, GetBoundaryRadius(), GetOutlineColor());
        }

        protected virtual void DrawViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.RibbonButtonControl, this);
            Focusable = true;

            SetBackgroundResource(Resource.Drawable.rounded_rectangle);
            Latched = false;
        }

        /// <summary>
        /// The text size defaults to -1 when absent, and OnFinishInflate applies it only when it is
        /// greater than 0. With the Context-only constructor these fields keep their defaults.
        /// </summary>
        protected virtual void ReadAttributeValues(IAttributeSet attrs)
        {
            TypedArray a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.ribbon_button, 0, 0);
            try
            {
                buttonIconValueFromAttr = a.GetString(Resource.Styleable.ribbon_button_button_icon);
                buttonTextSizeValueFromAttr = a.GetDimension(Resource.Styleable.ribbon_button_button_text_size, -1);
                buttonLatchedValueFromAttr = a.GetBoolean(Resource.Styleable.ribbon_button_button_latched, false);
            }
            finally
            {
                a.Recycle();
            }
        }

        /// <summary>
        /// Applies the values read in the constructor after XML inflation has added the children. A
        /// null or empty icon leaves the icon view as inflated.
        /// </summary>
        protected override void OnFinishInflate()
        {
            if (!string.IsNullOrEmpty(buttonIconValueFromAttr))
            {
                ButtonIcon = buttonIconValueFromAttr;
            }

            if (buttonTextSizeValueFromAttr > 0)
            {
                CustomFontTextView?.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
            }

            Latched = buttonLatchedValueFromAttr;
        }

        /// <summary>
        /// Reassigning Latched to itself repaints the background with the current theme's pressed
        /// and outline colors.
        /// </summary>
        protected virtual void WinXSettingsChanged(object sender, EventArgs e)
        {
            Latched = latched;
        }

        protected override void OnAttachedToWindow()
        {
            try
            {
                // Repaints on attach so a theme change made while detached shows at once.
                base.OnAttachedToWindow();      
                WinXSettingsChanged(null, null);
                var activity = MainActivityBase.MainActivityInstance;
                // Balanced by UnsubscribeFromSettingsChanges in OnDetachedFromWindow, so each
                // attach adds one subscription that the matching detach removes. If anything here
                // throws, the error is logged and the view carries on unsubscribed.
                activity.LauncherSettings.ThemeColorChanged += WinXSettingsChanged;
                activity.LauncherSettings.LauncherStyleChanged += WinXSettingsChanged;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnAttachedToWindow. Exception: {ex}");
                //Continue.
            }
        }

        protected override void OnDetachedFromWindow()
        {
            UnsubscribeFromSettingsChanges();
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Null-checked because the static activity or its settings may already be gone at detach
        /// or dispose time.
        /// </summary>
        private void UnsubscribeFromSettingsChanges()
        {
            var activity = MainActivityBase.MainActivityInstance;
            if (activity != null && activity.LauncherSettings != null)
            {
                activity.LauncherSettings.ThemeColorChanged -= WinXSettingsChanged;
                activity.LauncherSettings.LauncherStyleChanged -= WinXSettingsChanged;
            }
        }

        /// <summary>
        /// The isDisposed flag makes repeated calls a no-op; settings subscriptions are removed
        /// before the icon view is disposed.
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
                // Dispose managed resources.
                UnsubscribeFromSettingsChanges();

                CustomFontTextView?.Dispose();

                Log.Debug(TAG, "Disposed");
            }

            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
