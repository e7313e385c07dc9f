/*
 * Builds a composite button from an inflated layout with a text label, an icon text view and a
 * separate unselect icon, and uses the Windows 11 layout when that launcher setting is on. Latched
 * and SetBackgroundColor paint the rounded root with the pressed or unpressed theme color.
 * EditMode shows the unselect icon and dims both texts. The constructors read XML attribute
 * values, but OnFinishInflate applies them. When the view is attached to a window it applies the
 * corner radius and subscribes to launcher style changes, and Dispose removes that subscription.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Android.Media;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class CompoundButtonControl : LinearLayout
	{
		/// <summary>
		/// Raw attribute values are kept here between the constructor and OnFinishInflate; a text
		/// size of -1 means the attribute was absent.
		/// </summary>
		private string buttonTextValueFromAttr;
		private float buttonTextSizeValueFromAttr;
		private string buttonIconValueFromAttr;

		bool latched = false;
		bool editMode = false;
		Color backgroundColor;

		/// <summary>
		/// Resolved through the static instance on every access, not from this view's Context.
		/// </summary>
		MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;
		/// <summary>
		/// Each of these lookups calls FindViewById again and finds nothing until DrawViews has
		/// inflated the layout.
		/// </summary>
		CustomFontTextView ButtonIconView => this.FindViewById<CustomFontTextView>(Resource.Id.iconTextViewId1);
		CustomFontTextView UnselectButtonIconView => this.FindViewById<CustomFontTextView>(Resource.Id.unselectButton);

		public string ButtonIcon
		{
			set { ButtonIconView.Text = value; }
		}

		/// <summary>
		/// Returns the last color passed to SetBackgroundColor, not a color read back from the
		/// view.
		/// </summary>
		public Color BackgroundColor => backgroundColor;
		public LinearLayout Root => this.FindViewById<LinearLayout>(Resource.Id.rootLayout);
		TextView ButtonTextView => this.FindViewById<TextView>(Resource.Id.textViewId1);

		public string ButtonText
		{
			set { ButtonTextView.Text = value; }
		}

		public bool EditMode
		{
			get => editMode;

			// Exceptions are swallowed, so editMode can already hold the new value even if a view
			// update fails.
			set
			{
				try
				{
					editMode = value;
					UnselectButtonIconView.Visibility = editMode ? ViewStates.Visible : ViewStates.Gone;
					Color textColor = editMode ? ThemeUtilities.MyDullTextColor : ThemeUtilities.MyTextColor;
					ButtonTextView.SetTextColor(textColor);
					ButtonIconView.SetTextColor(textColor);
				}
				catch
				{ }
			}
		}

		public bool Latched
		{
			get { return latched; }

			// For example, true paints PressedButtonColor and false paints UnpressedButtonColor,
			// both through SetBackgroundColor.
			set
			{
				latched = value;
				Color color = latched ? ThemeUtilities.PressedButtonColor : ThemeUtilities.UnpressedButtonColor;
				SetBackgroundColor(color);
			}
		}

		/// <summary>
		/// The color goes to the rounded Root child and is remembered for BackgroundColor; this
		/// view's own background is not set here.
		/// </summary>
		public override void SetBackgroundColor(Color color)
		{
			backgroundColor = color;
			BaseUtilities.SetRoundedViewColorAndRadius(Root, color);
		}

		public CompoundButtonControl(Context context) : base(context)
		{
			DrawViews(context);
		}

		public CompoundButtonControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			DrawViews(context);
			ReadAttributeValues(attrs);
		}

		public CompoundButtonControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			DrawViews(context);
			ReadAttributeValues(attrs);
		}

		protected CompoundButtonControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{ }

		private void DrawViews(Context context)
		{
			LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            // The context must be a MainActivityBase; any other context makes this cast throw.
            MainActivityBase mainActivity = (MainActivityBase)context;
            int layoutID = mainActivity.LauncherSettings.IsWindows11Mode ? Resource.Layout.CompoundButtonControl11 : Resource.Layout.CompoundButtonControl;

            inflater.Inflate(layoutID, this);
			// Runs after inflation because the Latched setter needs Root to exist.
			Latched = false;
			
			this.Focusable = true;
		}

		/// <summary>
		/// LayoutParameters must already be set, as it is once the view sits in a parent; it is
		/// reassigned so the new width is applied.
		/// </summary>
		public void SetWidth(int width = ViewGroup.LayoutParams.MatchParent)
		{
			ViewGroup.LayoutParams layoutParams = LayoutParameters;
			layoutParams.Width = width;
			LayoutParameters = layoutParams;
		}

		private void ReadAttributeValues(IAttributeSet attrs)
		{
			Android.Content.Res.TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.compound_button, 0, 0);
			try
			{
				buttonIconValueFromAttr = typedArray.GetString(Resource.Styleable.compound_button_button_icon);
				buttonTextValueFromAttr = typedArray.GetString(Resource.Styleable.compound_button_button_text);
				buttonTextSizeValueFromAttr = typedArray.GetDimension(Resource.Styleable.compound_button_button_text_size, -1);
			}
			finally
			{
				typedArray.Recycle();
			}
		}

		/// <summary>
		/// Uses no corner radius in legacy Windows 10 mode and NarrowRadius otherwise, and passes
		/// null where a color would go. The default parameters let it be called directly as well as
		/// serve as the event handler.
		/// </summary>
		private void WinXSettingsChanged(object sender = null, EventArgs e = null)
		{
			int radius = MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.NarrowRadius;
			BaseUtilities.SetRoundedViewColorAndRadius(Root, null, radius);
		}

		protected override void OnFinishInflate()
		{
			if (!string.IsNullOrEmpty(buttonTextValueFromAttr))
			{
				ButtonText = buttonTextValueFromAttr;
			}

			if (!string.IsNullOrEmpty(buttonIconValueFromAttr))
			{
				ButtonIcon = buttonIconValueFromAttr;
			}

			if (buttonTextSizeValueFromAttr > 0)
			{
				// GetDimension yields pixels, so the size is applied in px units.
				ButtonTextView.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
			}

			Latched = false;
		}

		protected override void OnAttachedToWindow()
		{
			try
			{
				base.OnAttachedToWindow();

				// The radius is applied at once, and the subscription keeps it current when the
				// launcher style changes.
				WinXSettingsChanged(null, null);
				MainActivity.LauncherSettings.LauncherStyleChanged += WinXSettingsChanged;
			}
			catch (Exception ex)
			{
				Android.Util.Log.Error(TAG, $"OnAttachedToWindow. Exception: {ex}");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (MainActivity != null && MainActivity.LauncherSettings != null)
				{
					MainActivity.LauncherSettings.LauncherStyleChanged -= WinXSettingsChanged;
				}

				UnselectButtonIconView?.Dispose();
				ButtonIconView?.Dispose();
			}

			base.Dispose(disposing);
		}

        static readonly string TAG = "TalmeRexWinX_" + typeof(CompoundButtonControl).Name;
	}
}
