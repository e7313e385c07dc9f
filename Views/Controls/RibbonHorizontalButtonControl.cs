/*
 * Horizontal ribbon button that adds a text label beside the icon. It uses its own layout and
 * attribute set. After the base applies the icon, size and latch state, it sets the label's text,
 * padding and size. Color changes go to both the icon and the label.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using AlertDialog = Android.App.AlertDialog;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class RibbonHorizontalButtonControl : RibbonButtonControl
    {
        private string buttonTextValueFromAttr;

        public RibbonHorizontalButtonControl(Context context) : base(context)
        {
        }

        /// <summary>
        /// The base constructor calls this class's DrawViews and ReadAttributeValues overrides, so
        /// the horizontal layout and attribute set are used without any code here.
        /// </summary>
        public RibbonHorizontalButtonControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RibbonHorizontalButtonControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void ReadAttributeValues(IAttributeSet attrs)
        {
            // Replaces the base read entirely, filling the base's protected fields from the
            // horizontal styleable and adding the label text.
            TypedArray a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.ribbon_button_horizontal, 0, 0);
            try
            {
                buttonIconValueFromAttr = a.GetString(Resource.Styleable.ribbon_button_horizontal_button_icon);
                buttonTextValueFromAttr = a.GetString(Resource.Styleable.ribbon_button_horizontal_button_text);
                buttonTextSizeValueFromAttr = a.GetDimension(Resource.Styleable.ribbon_button_horizontal_button_text_size, -1);
                buttonLatchedValueFromAttr = a.GetBoolean(Resource.Styleable.ribbon_button_horizontal_button_latched, false);
            }
            finally
            {
                a.Recycle();
            }
        }

        /// <summary>
        /// Sets both the visible label and the content description. A null or empty value hides the
        /// label, and errors are swallowed.
        /// </summary>
        public string ButtonText
        {
            set
            {
                try
                {
                    var buttonText = TextView;
                    if (buttonText != null)
                    {
                        buttonText.Text = value;
                        buttonText.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
                    }

                    BaseUtilities.SetContentDescription(this, value);
                }
                catch
                {
                    //continue to let the app load
                }
            }
        }

        /// <summary>
        /// The start padding depends on whether an icon precedes the label. Example: with
        /// ControlMargin 8 px, an empty icon gives padding (8, 0, 8, 0) and a set icon gives (0, 0,
        /// 8, 0).
        /// </summary>
        public override string ButtonIcon
        {
            set
            {
                try
                {
                    base.ButtonIcon = value;
                    var defaultMargin = MainActivityBase.MainActivityInstance.DeviceConstants.ControlMargin;
                    var startMargin = string.IsNullOrEmpty(value) ? defaultMargin : 0;
                    TextView.SetPaddingRelative(startMargin, 0, defaultMargin, 0);
                }
                catch
                {
                    //continue to let the app load
                }
            }
        }


        protected RibbonHorizontalButtonControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }


        protected override CustomFontTextView CustomFontTextView
        {
            get
            {
                return FindViewById<CustomFontTextView>(Resource.Id.iconTextViewId4);
            }
        }

        /// <summary>
        /// Looked up on every access; subclasses may override it.
        /// </summary>
        protected virtual TextView TextView
        {
            get
            {
                return FindViewById<TextView>(Resource.Id.textViewId4);
            }
        }


        protected override void DrawViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.RibbonHorizontalButtonControl, this);
            Focusable = true;

            Orientation = Android.Widget.Orientation.Horizontal;
            SetBackgroundResource(Resource.Drawable.rounded_rectangle);
            Latched = false;
        }

        /// <summary>
        /// Recolors the icon through the base and then the label, so Disabled dims both.
        /// </summary>
        protected override void SetButtonColor(Android.Graphics.Color color)
        {
            base.SetButtonColor(color);
            TextView?.SetTextColor(color);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // The base only sets ButtonIcon when an icon attribute exists, so this branch sets the
            // icon-less padding. Here the end padding is 0, unlike the ButtonIcon setter, which
            // uses ControlMargin.
            if (string.IsNullOrEmpty(buttonIconValueFromAttr))
            {
                var startMargin = MainActivityBase.MainActivityInstance.DeviceConstants.ControlMargin;
                TextView.SetPaddingRelative(startMargin, 0, 0, 0);
            }
            if (!string.IsNullOrEmpty(buttonTextValueFromAttr))
            {
                ButtonText = buttonTextValueFromAttr;
            }

            if (buttonTextSizeValueFromAttr > 0)
            {
                // The base already applied this size to the icon; here it goes to the label as
                // well.
                TextView?.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
            }
        }

        /// <summary>
        /// Disposes the label, then lets the base dispose the icon, unsubscribe from settings and
        /// set isDisposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose managed resources.
                TextView?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
