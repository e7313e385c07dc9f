/*
 * Icon button with a rounded colored background. The layout is inflated in the constructor, and
 * the glyph goes into a custom-font text view. The color is applied by mutating the container's
 * GradientDrawable. XML attributes are read in the constructor and applied in OnFinishInflate.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{

    public class RoundedIcon : LinearLayout
    {
        private string buttonIconValueFromAttr;
        private Color buttonColorValueFromAttr;

        public RoundedIcon(Context context) : base(context)
        {
            DrawViews(context);
        }

        public RoundedIcon(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public RoundedIcon(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        protected RoundedIcon(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string ButtonIcon
        {
            set
            {
                // Looked up on every set; this view id must exist in the RoundedIcon layout.
                var customFontTextView = FindViewById<CustomFontTextView>(Resource.Id.iconTextViewId4);
                customFontTextView.Text = value;
            }
        }

        public Color ButtonColor
        {
            set
            {
                SetRoundedBackgroundColor(value);
            }
        }


        private void DrawViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.RoundedIcon, this);
            Focusable = true;
        }

        public void SetRoundedBackgroundColor(Color color)
        {
            var linearView = FindViewById<LinearLayout>(Resource.Id.buttonContainer);
            // Mutate gives this view its own drawable, so recoloring does not affect other views
            // using the same background resource. The cast requires the container's background to
            // be a GradientDrawable.
            var gradDrawable = (GradientDrawable)linearView.Background.Mutate();
            gradDrawable.SetColor(color);
            linearView.Background = gradDrawable;
        }

        private void ReadAttributeValues(IAttributeSet attrs)
        {
            var ta = Context.ObtainStyledAttributes(attrs, Resource.Styleable.rounded_icon, 0, 0);
            try
            {
                buttonIconValueFromAttr = ta.GetString(Resource.Styleable.rounded_icon_button_icon);
                // When the color attribute is absent, the -1 default is used as the color.
                buttonColorValueFromAttr = ta.GetColor(Resource.Styleable.rounded_icon_button_color, -1);
            }
            finally
            {
                ta.Recycle();
            }
        }

        protected override void OnFinishInflate()
        {
            if (!string.IsNullOrEmpty(buttonIconValueFromAttr))
            {
                ButtonIcon = buttonIconValueFromAttr;
            }

            // Applied whether or not the attribute was set, so the attribute or its default
            // replaces the layout's own color.
            SetRoundedBackgroundColor(buttonColorValueFromAttr);
        }
    }
}
