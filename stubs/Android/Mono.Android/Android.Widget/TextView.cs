// Stand-in of Mono.Android: Android.Widget.TextView. Keeps its text and look; setting Text raises TextChanged; the editor action is raised by OnEditorAction (the host's "type" ends with it).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        public TextView(Context context) : this(context, null, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            textSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Resources.DisplayMetrics);
            if (attrs is XmlAttributeSet set)
                ApplyTextAttributes(set);
        }

        /// <summary>
        /// defStyleRes is ignored here, while Android applies that style's attributes.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Only text, hint, textSize, textColor and gravity are read from XML; Android reads many
        /// more attributes, such as textStyle and maxLines.
        /// </summary>
        void ApplyTextAttributes(XmlAttributeSet set)
        {
            var res = Android.Content.Res.Resources.System;
            string value = set.GetFrameworkValue("text");
            if (value != null)
                text = res.ResolveString(value);
            value = set.GetFrameworkValue("hint");
            if (value != null)
                Hint = res.ResolveString(value);
            value = set.GetFrameworkValue("textSize");
            if (value != null)
                textSize = res.ResolveDimension(value);
            value = set.GetFrameworkValue("textColor");
            if (value != null && TryColor(value, out int color))
                currentTextColor = color;
            value = set.GetFrameworkValue("gravity");
            if (value != null)
                Gravity = GravityParser.Parse(value);
        }

        static bool TryColor(string value, out int color)
        {
            try
            {
                color = Android.Content.Res.Resources.System.ResolveColorArgb(value);
                return true;
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                color = 0;
                return false;
            }
        }

        // ---------------------------------------------------------------- text

        string text = "";

        /// <summary>The text; setting it raises BeforeTextChanged, TextChanged and AfterTextChanged (and the watchers).</summary>
        public virtual string Text
        {
            get => text;
            set => SetTextInternal(value ?? "");
        }

        public void SetText(int resid) => Text = Resources.GetString(resid);

        public virtual void Append(string text) => Text = this.text + text;

        /// <summary>
        /// Only OnTextChanged and TextChanged are raised here; Android also calls beforeTextChanged
        /// and afterTextChanged on its watchers.
        /// </summary>
        internal void SetTextInternal(string value)
        {
            string old = text;
            text = value;
            OnTextChanged(new Java.Lang.String(value), 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public virtual string Hint { get; set; }

        /// <summary>How the text is shown (a password method masks it); the text itself is kept as typed.</summary>
        public virtual Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        /// <summary>Stand-in: sets the cursor (EditText.SetSelection uses it).</summary>
        internal void Select(int start, int stop)
        {
            // Out-of-range positions are clamped to the text here, whereas Android's
            // EditText.setSelection throws IndexOutOfBoundsException for them.
            SelectionStart = Math.Max(0, Math.Min(start, text.Length));
            SelectionEnd = Math.Max(0, Math.Min(stop, text.Length));
        }

        // ---------------------------------------------------------------- look

        int currentTextColor = unchecked((int)0xff000000);
        float textSize;

        public virtual void SetTextColor(Color color) => currentTextColor = color.ToArgb();

        public int CurrentTextColor => currentTextColor;

        /// <summary>The text size in pixels.</summary>
        public virtual float TextSize
        {
            get => textSize;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        public virtual void SetTextSize(ComplexUnitType unit, float size) => textSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

        public virtual Typeface Typeface { get; set; }

        public virtual GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public virtual TextUtils.TruncateAt Ellipsize { get; set; }

        public int MaxWidth { get; private set; } = int.MaxValue;

        public virtual void SetMaxWidth(int maxPixels) => MaxWidth = maxPixels;

        public bool HorizontallyScrolling { get; private set; }

        public virtual void SetHorizontallyScrolling(bool whether) => HorizontallyScrolling = whether;

        public virtual Android.Text.Util.MatchOptions AutoLinkMask { get; set; }

        public virtual int CompoundDrawablePadding { get; set; }

        readonly Drawable[] compoundDrawables = new Drawable[4];

        public virtual void SetCompoundDrawablesRelative(Drawable start, Drawable top, Drawable end, Drawable bottom)
        {
            compoundDrawables[0] = start;
            compoundDrawables[1] = top;
            compoundDrawables[2] = end;
            compoundDrawables[3] = bottom;
        }


        // ---------------------------------------------------------------- editor action

        IOnEditorActionListener onEditorAction;

        /// <summary>
        /// The listener's result is ignored and no default action follows, whereas Android moves
        /// focus or closes the keyboard when the listener returns false.
        /// </summary>
        public virtual void SetOnEditorActionListener(IOnEditorActionListener l) => onEditorAction = l;

        /// <summary>What the keyboard's action key does: the listener is told.</summary>
        public virtual void OnEditorAction(ImeAction actionCode) => onEditorAction?.OnEditorAction(this, actionCode, null);

        /// <summary>Enter on a hardware keyboard goes to the editor action listener first (with no action id).</summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if ((keyCode == Keycode.Enter || keyCode == Keycode.NumpadEnter) && onEditorAction != null && onEditorAction.OnEditorAction(this, ImeAction.Unspecified, e))
                return true;
            return base.OnKeyDown(keyCode, e);
        }

        public override string ToString() => base.ToString() + " \"" + text + "\"";

        public partial interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }
    }
}
