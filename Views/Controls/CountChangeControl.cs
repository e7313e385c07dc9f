/*
 * Combines a title, a seek bar and a reset button to pick an integer between a minimum and a
 * maximum. The seek bar counts from zero, so its progress is the value minus MinValue. Every value
 * change rewrites the title from the title_format attribute and enables the reset button only when
 * the value differs from the default. Initialize must run before use, and seek bar changes report
 * the new value through the callback.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class CountChangeControl : LinearLayout, SeekBar.IOnSeekBarChangeListener
	{
		private string titleFormatFromAttr;

		private TextView titleTextView;
		private SeekBar valuesBar;
		private IconizedButton resetButton;

		private int currentValue;

		/// <summary>
		/// Receives each new value; its bool result is ignored here.
		/// </summary>
		Func<int, bool> CallbackOnChangeValue { get; set; }
		int CurrentValue { get => currentValue; set => SetCurrentValue(value); }
		int DefaultValue { get; set; }
		public int MinValue { get; private set; }

		private void SetCurrentValue(int value)
		{
			currentValue = value;
			// Example: a MinValue of 2 and a value of 5 give progress 3.
			valuesBar.Progress = value - MinValue;

			// Only the attribute constructors fill titleFormatFromAttr, and string.Format throws
			// on a null format.
			titleTextView.Text = string.Format(titleFormatFromAttr, value);

			SetButtonEnableState();
		}

		public CountChangeControl(Context context) : base(context)
		{
			DrawViews(context);
		}

		public CountChangeControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			DrawViews(context);
			ReadAttributeValues(attrs);
		}

		public CountChangeControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			DrawViews(context);
			ReadAttributeValues(attrs);
		}

		protected CountChangeControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{ }

		private void DrawViews(Context context)
		{
			LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.CountChangeControl, this);

			Orientation = Orientation.Vertical;

			Focusable = true;

			titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
			resetButton = FindViewById<IconizedButton>(Resource.Id.resetButton);
			valuesBar = FindViewById<SeekBar>(Resource.Id.valuesBar);

			valuesBar.SetOnSeekBarChangeListener(this);
			BaseUtilities.ConfigureAsyncButtonHandlers(resetButton, ResetButton_Click);

			titleTextView.Focusable = false;
			FocusChange += BaseUtilities.OnFocusChange;
		}

		public void Initialize(int minValue, int maxValue, int defaultValue, int currentValue, Func<int, bool> callbackOnChangeValue)
		{
			MinValue = minValue;
			// Max is set before the value so the progress is not clamped to an older maximum; with
			// minValue 2 and maxValue 10 the bar runs from 0 to 8.
			valuesBar.Max = maxValue - minValue;
			DefaultValue = defaultValue;
			CurrentValue = currentValue;
			CallbackOnChangeValue = callbackOnChangeValue;
		}

		private void ReadAttributeValues(IAttributeSet attrs)
		{
			Android.Content.Res.TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.count_change_control, 0, 0);
			try
			{
				titleFormatFromAttr = typedArray.GetString(Resource.Styleable.count_change_control_title_format);
			}
			finally
			{
				typedArray.Recycle();
			}
		}

		protected override void OnFinishInflate()
		{
			if (!string.IsNullOrEmpty(titleFormatFromAttr))
			{
				// Shows the raw format string until a value is set.
				titleTextView.Text = titleFormatFromAttr;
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

		private async void ResetButton_Click(object sender, EventArgs e)
		{
			View button = (View)sender;
			await BaseUtilities.ShowPressEffectAsync(button);

			// Nothing changes and no callback runs when the value already equals the default.
			if (CurrentValue != DefaultValue)
			{
				CurrentValue = DefaultValue;
				CallbackOnChangeValue?.Invoke(CurrentValue);
			}
		}

		private void SetButtonEnableState()
		{
			resetButton.Enabled = CurrentValue != DefaultValue;
		}

		void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
		{
			// Runs for user and programmatic changes alike, since fromUser is not checked;
			// progress 6 with a MinValue of 2 gives 8.
			CurrentValue = progress + MinValue;
			CallbackOnChangeValue?.Invoke(CurrentValue);
		}
		void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
		{ }
		void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
		{ }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches the handlers and listener attached in DrawViews and drops the callback
				// before the views are disposed.
				BaseUtilities.RemoveButtonHandlers(resetButton, ResetButton_Click);

				valuesBar.SetOnSeekBarChangeListener(null);
				FocusChange -= BaseUtilities.OnFocusChange;

				CallbackOnChangeValue = null;

				resetButton?.Dispose();
				valuesBar?.Dispose();
			}
			base.Dispose(disposing);
		}

		static readonly string TAG = "TalmeRexWinX_" + typeof(CountChangeControl).Name;
	}
}
