/*
 * Shows one keyboard-shortcut row: an icon, a shortcut text and a description, inflated into this
 * RelativeLayout from a layout resource. Values come either from XML attributes or from the public
 * setters at run time. The constructors read the attributes into fields, and OnFinishInflate
 * applies them. Sizes are pixel dimensions, and a missing size keeps the layout's own size. Most
 * setters swallow exceptions, so a bad value or a missing child leaves the old state shown.
 * KeyboardSettingControl1, 2 and 3 only forward their constructors.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class KeyboardSettingControl : RelativeLayout
    {
        /// <summary>
        /// Raw attribute strings, kept until OnFinishInflate applies them; each is null when its
        /// attribute is absent.
        /// </summary>
        private string shortcutFromAttr;
        private string descriptionFromAttr;
        /// <summary>
        /// Both sizes hold -1 when unset, from the GetDimension default; only positive values are
        /// applied.
        /// </summary>
        private float iconSizeValueFromAttr;
        private float textSizeValueFromAttr;
        private string autoLinkFromAttr;
        private string iconFromAttr;
        /// <summary>
        /// Backing value for the Description getter; it holds only text that was successfully
        /// shown.
        /// </summary>
        private string description;

        /// <summary>
        /// Each child is looked up on every access, not cached.
        /// </summary>
        private CustomFontTextView ShortcutIconView => FindViewById<Controls.CustomFontTextView>(Resource.Id.shortcutIcon);

        private CustomFontTextView ShortcutCommandIconView => FindViewById<Controls.CustomFontTextView>(Resource.Id.shortcutCommand);

        private TextView DescriptionTextView => FindViewById<TextView>(Resource.Id.shortcutDescription);

        public KeyboardSettingControl(Context context) :
            base(context)
        {
            DrawViews(context);
        }

        public KeyboardSettingControl(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public KeyboardSettingControl(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        /// <summary>
        /// Runtime wrapper constructor for an existing Java object; it does no inflation and reads
        /// no attributes.
        /// </summary>
        protected KeyboardSettingControl(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string ShortcutIcon
        {
            set
            {
                // Any exception from the lookup or the assignment is swallowed, leaving the
                // previous icon text.
                try
                {
                    ShortcutIconView.Text = value;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The value is in pixels and affects only the icon; for example, 48 gives a 48 px glyph
        /// whatever the screen density.
        /// </summary>
        public float IconTextSize
        {
            set
            {
                ShortcutIconView.SetTextSize(ComplexUnitType.Px, value);
            }
        }

        /// <summary>
        /// Applies one pixel size to both the description and the shortcut text, so the two share a
        /// text size.
        /// </summary>
        public float TextViewSize
        {
            set
            {
                DescriptionTextView.SetTextSize(ComplexUnitType.Px, value);
                ShortcutCommandIconView.SetTextSize(ComplexUnitType.Px, value);
            }
        }

        private string AutoLink
        {
            // Compares case-insensitively: "Email" or "EMAIL" selects e-mail links, "web" selects
            // URLs, and any other value leaves the mask unchanged. The value must not be null;
            // OnFinishInflate passes only non-empty strings.
            set
            {
                if (value.ToLower() == "email")
                {
                    DescriptionTextView.AutoLinkMask = MatchOptions.EmailAddresses;
                }
                else if (value.ToLower() == "web")
                {
                    DescriptionTextView.AutoLinkMask = MatchOptions.WebUrls;
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                try
                {
                    // The field is written after the text view, so if setting the text throws,
                    // Description still returns the previous value.
                    this.DescriptionTextView.Text = value;
                    this.description = value;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Colors only the description; the icon and the shortcut text keep their layout colors.
        /// </summary>
        public Color TextColor
        {
            set
            {
                try
                {
                    DescriptionTextView.SetTextColor(value);
                }
                catch
                {

                }
            }
        }

        public string Shortcut
        {
            set
            {
                try
                {
                    this.ShortcutCommandIconView.Text = value;
                }
                catch
                {
                }
            }
        }

        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.KeyboardSettingControl, this);
        }

        private void ReadAttributeValues(IAttributeSet attrs)
        {
            // Default style attribute and resource are both 0, so the defStyleAttr given to the
            // three-argument constructor does not affect these values.
            TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.keyboard_setting, 0, 0);

            try
            {
                this.iconFromAttr = typedArray.GetString(Resource.Styleable.keyboard_setting_icon);
                this.shortcutFromAttr = typedArray.GetString(Resource.Styleable.keyboard_setting_shortcut);
                this.descriptionFromAttr = typedArray.GetString(Resource.Styleable.keyboard_setting_description);
                // GetDimension converts the attribute to pixels, matching the Px unit the size
                // setters use; for example, 16dp at density 2 gives 32.
                this.iconSizeValueFromAttr = typedArray.GetDimension(Resource.Styleable.keyboard_setting_icon_size, -1f);
                this.textSizeValueFromAttr = typedArray.GetDimension(Resource.Styleable.keyboard_setting_text_size, -1f);
                this.autoLinkFromAttr = typedArray.GetString(Resource.Styleable.keyboard_setting_autoLink);
            }
            finally
            {
                // Recycled in finally so the typed array is released even if a read throws.
                typedArray.Recycle();
            }
        }

        /// <summary>
        /// Runs once the child views exist; only attributes that were set are applied, and
        /// otherwise the layout's defaults stay.
        /// </summary>
        protected override void OnFinishInflate()
        {
            // AutoLink comes before Description so the link mask is already in place when the
            // description text is assigned.
            if (!string.IsNullOrEmpty(this.autoLinkFromAttr))
            {
                AutoLink = this.autoLinkFromAttr;
            }

            if (!string.IsNullOrEmpty(this.shortcutFromAttr))
            {
                Shortcut = this.shortcutFromAttr;
            }

            if (!string.IsNullOrEmpty(this.descriptionFromAttr))
            {
                Description = this.descriptionFromAttr;
            }

            // The positive check filters out the -1 default; for example, an unset icon_size stays
            // -1 and the glyph keeps its layout size.
            if (this.iconSizeValueFromAttr > 0.0)
            {
                IconTextSize = this.iconSizeValueFromAttr;
            }

            if (this.textSizeValueFromAttr > 0.0)
            {
                TextViewSize = this.textSizeValueFromAttr;
            }

            if (!string.IsNullOrEmpty(this.iconFromAttr))
            {
                ShortcutIcon = this.iconFromAttr;
            }
        }

        /// <summary>
        /// Only on explicit disposal are the three child wrappers disposed, before base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ShortcutCommandIconView?.Dispose();
                this.ShortcutIconView?.Dispose();
                this.DescriptionTextView?.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Adds no members; each constructor forwards to KeyboardSettingControl.
    /// </summary>
    public class KeyboardSettingControl1 : KeyboardSettingControl
    {
        public KeyboardSettingControl1(Context context) :
            base(context)
        {

        }
        public KeyboardSettingControl1(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {

        }
        public KeyboardSettingControl1(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {

        }
        protected KeyboardSettingControl1(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
    }

    /// <summary>
    /// Adds no members; each constructor forwards to KeyboardSettingControl.
    /// </summary>
    public class KeyboardSettingControl2 : KeyboardSettingControl
    {
        public KeyboardSettingControl2(Context context) :
    base(context)
        {

        }
        public KeyboardSettingControl2(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {

        }
        public KeyboardSettingControl2(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {

        }
        protected KeyboardSettingControl2(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
    }

    /// <summary>
    /// Adds no members; each constructor forwards to KeyboardSettingControl.
    /// </summary>
    public class KeyboardSettingControl3 : KeyboardSettingControl
    {
        public KeyboardSettingControl3(Context context) :
    base(context)
        {

        }
        public KeyboardSettingControl3(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {

        }
        public KeyboardSettingControl3(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {

        }
        protected KeyboardSettingControl3(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
    }
}
