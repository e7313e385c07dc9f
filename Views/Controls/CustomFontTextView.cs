/*
 * Provides a TextView whose Text setter reads a font spec. The first space-separated word names a
 * font that CustomFontService turns into the display text and a typeface. Later words holding '#'
 * set the text color, and other words are appended. OnFinishInflate applies a text attribute from
 * XML the same way. Invalidate and OnAttachedToWindow log exceptions instead of letting them
 * escape, and the battery subclasses also shift vertical padding with the text size.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class CustomFontTextView : TextView
	{
		private string ttfTextFromAttr;
		MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

		public CustomFontTextView(Context context) : base(context)
		{ }

		public CustomFontTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			ReadAttributeValues(attrs);
		}

		public CustomFontTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			ReadAttributeValues(attrs);
		}

		protected CustomFontTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{ }

        public override void Invalidate()
        {
			try
			{
				base.Invalidate();
			} 
			catch(Exception ex)
			{
				Android.Util.Log.Error(TAG, $"Invalidate. Exception: {ex}");
			}
        }

        protected override void OnAttachedToWindow()
		{
			try
			{
				base.OnAttachedToWindow();
			}
			catch (Exception ex)
			{
				Android.Util.Log.Error(TAG, $"OnAttachedToWindow. Exception: {ex}");
			}
		}

		private void ReadAttributeValues(IAttributeSet attrs)
		{
			Android.Content.Res.TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.custom_font_text_view, 0, 0);
			try
			{
				ttfTextFromAttr = typedArray.GetString(Resource.Styleable.custom_font_text_view_text);
			}
			finally
			{
				typedArray.Recycle();
			}
		}

		protected override void OnFinishInflate()
		{
			if (!string.IsNullOrEmpty(ttfTextFromAttr))
			{
				// Goes through the parsing Text setter below, not the plain TextView one.
				Text = ttfTextFromAttr;
			}
		}

		/// <summary>
		/// Declared with new, so only assignments through a CustomFontTextView reference are
		/// parsed; through a TextView reference the text is set unchanged.
		/// </summary>
		public new string Text
		{
			get => base.Text;
            set
            {
				// value must not be null. For "name one #RRGGBB two", the font name is "name", the
				// color comes from the third word, and " one two" is appended to the service's
				// text. Repeated spaces produce empty words that each still append a space.
				string[] text = value.Split(' ');
				string fontName = text[0];
				string finalText;
				MainActivity.CustomFontService.GetFontInfo(fontName, out finalText, out Typeface customTypeface);
				// A null typeface keeps the current one.
				if(customTypeface != null)
					this.Typeface = customTypeface;
				if(text.Length > 1)
				{
					for(int i = 1; i < text.Length; i++)
                    {
						string token = text[i];
						if (token.Contains('#'))
						{
							try
							{
								// A word containing '#' that fails to parse is dropped and the
								// color stays the same.
								SetTextColor(Color.ParseColor(token));
							}
							catch
							{ }
						}
						else
							finalText += (" " + token);
					}
				}
				base.Text = finalText;
            }
		}

		static readonly string TAG = "TalmeRexWinX_" + typeof(CustomFontTextView).Name;

		protected override void Dispose(bool disposing)
        {
			if (disposing)
            {
				Typeface = null;
            }
			base.Dispose(disposing);
        }
	}

    public class CustomFontTextView_batteryIcon : CustomFontTextView
    {
        public CustomFontTextView_batteryIcon(Context context) : base(context)
        { }

        public CustomFontTextView_batteryIcon(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public CustomFontTextView_batteryIcon(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        { }

        protected CustomFontTextView_batteryIcon(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

		public override float TextSize 
		{ 
			get => base.TextSize;
			set
			{
				// The padding is minus one fifth of value times density; a value of 10 at density
				// 2 gives -4 at top and bottom.
				int verticalPadding = (int)(value * ((MainActivityBase)Context).DeviceConstants.Density * (-0.2));
				SetPadding(0, verticalPadding, 0, verticalPadding);
				base.TextSize = value;
			}
		}
    }

    public class CustomFontTextView_batteryPercentage : CustomFontTextView_batteryIcon
    {
		public CustomFontTextView_batteryPercentage(Context context) : base(context)
		{ }

		public CustomFontTextView_batteryPercentage(Context context, IAttributeSet attrs) : base(context, attrs)
		{ }

		public CustomFontTextView_batteryPercentage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{ }

		protected CustomFontTextView_batteryPercentage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{ }
	}
}
