/*
 * Builds a composite toggle: an icon text view beside an Android Switch, inflated into this
 * LinearLayout from a layout resource. The container takes focus and clicks, and each click while
 * enabled flips the inner switch. The inner switch's checked-change events are passed on through
 * this control's own CheckedChange event. Text values from XML attributes are read in the
 * constructors and applied in OnFinishInflate, once the child views exist. The relay handler is
 * attached when the view is attached to a window and removed in Dispose. IconizedSwitch2, 3 and 4
 * only forward their constructors, so they behave like the base class.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class IconizedSwitch : LinearLayout
    {
        /// <summary>
        /// Raised with the inner switch's sender and arguments, so handlers see the Switch, not
        /// this layout, as the sender.
        /// </summary>
        public event EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// Write-only; it sets the caption shown by the inner switch itself.
        /// </summary>
        public string SwitchText
        {
            set
            {
                SwitchView.Text = value;
            }
        }

        private string switchIconTextValueFromAttr;
        private string switchTextValueFromAttr;
        private static readonly string TAG = "TalmeRexWinX_" + nameof(IconizedSwitch);

        /// <summary>
        /// Looked up on every access rather than cached; both lookups depend on the inflated layout
        /// supplying these ids.
        /// </summary>
        private CustomFontTextView IconView => FindViewById<Controls.CustomFontTextView>(Resource.Id.iconView);

        private Switch SwitchView => FindViewById<Switch>(Resource.Id.switchView);

        public bool Checked
        {
            get => SwitchView.Checked;
            set => SwitchView.Checked = value;
        }

        /// <summary>
        /// Reads and writes the inner switch only; base is never called, so the container's own
        /// enabled flag stays as it was.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return SwitchView.Enabled;
            }
            set
            {
                SwitchView.Enabled = value;
            }
        }

        public string SwitchIconText
        {
            set
            {
                IconView.Text = value;
            }
        }

        /// <summary>
        /// Toggles before calling base, so click listeners run after the new state is set. For
        /// example, an enabled, unchecked control becomes checked, the inner switch raises
        /// CheckedChange, and then base click handling runs. When disabled, the state is kept, but
        /// base is still called and its result returned.
        /// </summary>
        public override bool CallOnClick()
        {
            if (Enabled)
            {
                SwitchView.Checked = !SwitchView.Checked;
            }

            return base.CallOnClick();
        }

        /// <summary>
        /// Applies the same toggle as CallOnClick, for clicks that arrive through PerformClick.
        /// </summary>
        public override bool PerformClick()
        {
            if (Enabled)
            {
                SwitchView.Checked = !SwitchView.Checked;
            }

            return base.PerformClick();
        }

        public IconizedSwitch(Context context)
            : base(context)
        {
            DrawViews(context);
        }

        public IconizedSwitch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public IconizedSwitch(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java object; it neither inflates the layout nor
        /// reads attributes.
        /// </summary>
        protected IconizedSwitch(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflating with this as root attaches the layout's views as children, which the id
            // lookups need.
            inflater.Inflate(Resource.Layout.IconizedSwitch, this);

            // The container is focusable and the switch is not, so focus lands on the whole row
            // instead of the switch alone.
            Focusable = true;
            SwitchView.Focusable = false;

            this.FocusChange += BaseUtilities.OnFocusChange;
        }

        private void ReadAttributeValues(IAttributeSet attrs)
        {
            // Default style attribute and resource are both 0, so the defStyleAttr given to the
            // three-argument constructor does not affect these reads.
            TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.iconized_switch, 0, 0);

            try
            {
                switchIconTextValueFromAttr = typedArray.GetString(Resource.Styleable.iconized_switch_icon_text);
                switchTextValueFromAttr = typedArray.GetString(Resource.Styleable.iconized_switch_text);
            }
            finally
            {
                // Recycled in finally so the typed array is released even if a read throws.
                typedArray.Recycle();
            }
        }

        protected override void OnFinishInflate()
        {
            // Null or empty attribute values are skipped, so the layout's own text stays.
            if (!string.IsNullOrEmpty(this.switchIconTextValueFromAttr))
            {
                SwitchIconText = this.switchIconTextValueFromAttr;
            }
            if (!string.IsNullOrEmpty(this.switchTextValueFromAttr))
            {
                SwitchText = this.switchTextValueFromAttr;
            }

            // The switch text color comes from the theme on each inflation, whether or not text
            // attributes were given.
            SwitchView.SetTextColor(ThemeUtilities.MyTextColor);
        }

        /// <summary>
        /// The checked handler is attached on each attach to a window; any earlier subscription is
        /// removed first so a detach and reattach raises CheckedChange only once per change.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            try
            {
                base.OnAttachedToWindow();

                SwitchView.CheckedChange -= SwitchView_CheckedChange;
                SwitchView.CheckedChange += SwitchView_CheckedChange;
            }
            catch (Exception ex)
            {
                // Exceptions during attach are logged under TAG and not rethrown.
                Log.Error(TAG, $"{nameof(OnAttachedToWindow)}. Exception: {ex.ToString()}");
            }
        }

        private void SwitchView_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The null-conditional invoke drops the change when there are no subscribers.
            CheckedChange?.Invoke(sender, e);
        }

        /// <summary>
        /// Only on explicit disposal: detaches the relay, drops all CheckedChange subscribers,
        /// removes the focus handler added in DrawViews, then disposes the child wrappers before
        /// base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SwitchView.CheckedChange -= SwitchView_CheckedChange;
                CheckedChange = null;

                this.FocusChange -= BaseUtilities.OnFocusChange;

                IconView?.Dispose();
                SwitchView?.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Adds no members; each constructor forwards to the matching IconizedSwitch one.
    /// </summary>
    public class IconizedSwitch2 : IconizedSwitch
    {
        public IconizedSwitch2(Context context)
            : base(context)
        {
        }

        public IconizedSwitch2(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public IconizedSwitch2(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected IconizedSwitch2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }


    /// <summary>
    /// Adds no members; each constructor forwards to IconizedSwitch.
    /// </summary>
    public class IconizedSwitch3 : IconizedSwitch
    {
        public IconizedSwitch3(Context context)
            : base(context)
        {
        }

        public IconizedSwitch3(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public IconizedSwitch3(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected IconizedSwitch3(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// Adds no members; each constructor forwards to IconizedSwitch.
    /// </summary>
    public class IconizedSwitch4 : IconizedSwitch
    {
        public IconizedSwitch4(Context context)
            : base(context)
        {
        }

        public IconizedSwitch4(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public IconizedSwitch4(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected IconizedSwitch4(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
