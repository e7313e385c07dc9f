/*
 * Shows a titled value that can be switched into an inline editor, and hands the edited text to a
 * caller-supplied check before keeping it. A single button toggles between display and edit mode;
 * a second press, the keyboard Done action or Enter commits through TryUpdateUserName. Layout
 * attributes are read in the constructor and applied in OnFinishInflate, which also forces the
 * initial display mode. In password mode the displayed value is masked with one '*' per character.
 * The hosting context must be a MainActivityBase, because it supplies strings and keyboard
 * handling.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Text;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public class EditableTextControl :
    LinearLayout,
    TextView.IOnEditorActionListener
{
    private static new readonly string TAG = $"TalmeRexWinX_{nameof(EditableTextControl)}";

    protected EditableTextControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public Func<string, bool> CallbackOnEditComplete { get; set; }

    /// <summary>
    /// Attribute values are cached here because the constructor reads them before OnFinishInflate
    /// applies them to the child views.
    /// </summary>
    private string iconTextValueFromAttr;
    private string titleFromAttr;
    private bool isPasswordFromAttr;
    private CustomFontTextView iconTextView;
    private TextView titleTextView;
    private TextView valueTextView;
    private EditText editValueText;
    private IconizedButton editValueButton;

    private bool inEditMode = false;
    private string currentValue;

    private MainActivityBase mainActivity;

    /// <summary>
    /// This constructor reads no attributes, so the icon and title stay unset and password mode is
    /// off.
    /// </summary>
    public EditableTextControl(Context context) : base(context)
    {
        DrawViews(context);
    }

    public EditableTextControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        DrawViews(context);
        ReadAttributeValues(attrs);
    }

    public EditableTextControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        DrawViews(context);
        ReadAttributeValues(attrs);
    }

    public string CurrentValue
    {
        get => currentValue;
        set => SetValue(value);
    }

    /// <summary>
    /// The inner button is switched as well, so a disabled control cannot enter edit mode.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            editValueButton.Enabled = value;
            base.Enabled = value;
        }

        get => base.Enabled;
    }

    /// <summary>
    /// Stores the raw value but may display a masked copy. For example, "abc" in password mode
    /// shows "***", while null or "" falls through and is displayed unchanged.
    /// </summary>
    private void SetValue(string value)
    {
        currentValue = value;

        if (isPasswordFromAttr)
        {
            int n = string.IsNullOrEmpty(currentValue) ? 0 : currentValue.Length;

            if(n > 0)
            {
                var builder = new StringBuilder(n);
                for (int i = 0; i < n; i++)
                {
                    builder.Append('*');
                }
                valueTextView.Text = builder.ToString();
                return;
            }
        }

        valueTextView.Text = value;
    }

    /// <summary>
    /// The setter swaps which of the two views is visible, relabels the button as edit or submit,
    /// and hides or shows the soft keyboard to match.
    /// </summary>
    public bool InEditMode
    {
        get => inEditMode;

        set
        {
            inEditMode = value;

            if (!inEditMode)
            {
                editValueText.Visibility = ViewStates.Gone;
                valueTextView.Visibility = ViewStates.Visible;

                editValueButton.ButtonText = mainActivity.GetString(Resource.String.quick_action_editQuickActions);
                editValueButton.ButtonIcon = mainActivity.GetString(Resource.String.icon_edit);
                mainActivity.HideSoftKeyboard(editValueText);
                return;
            }

            editValueText.Visibility = ViewStates.Visible;
            valueTextView.Visibility = ViewStates.Gone;

            editValueButton.ButtonText = mainActivity.GetString(Resource.String.colorPickerEditColor_submit);
            editValueButton.ButtonIcon = mainActivity.GetString(Resource.String.icon_submit);
            mainActivity.ShowSoftKeyboard(editValueText);
        }
    }

    private void DrawViews(Context context)
    {
        // inflate the layout...
        LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        inflater.Inflate(Resource.Layout.EditableTextControl, this);

        // An explicit cast, so a context that is not a MainActivityBase throws here during
        // construction.
        mainActivity = (MainActivityBase)context;
        Orientation = Orientation.Vertical;
        Focusable = true;

        // Find controls...
        iconTextView = FindViewById<CustomFontTextView>(Resource.Id.iconTextView);
        titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
        valueTextView = FindViewById<TextView>(Resource.Id.valueTextView);
        editValueText = FindViewById<EditText>(Resource.Id.editValueText);
        editValueText.SetBackgroundColor(ThemeUtilities.MyTextColor);
        editValueText.SetTextColor(ThemeUtilities.MyTextContrastColor);
        // Routes keyboard actions to OnEditorAction below so the keyboard can commit edits.
        editValueText.SetOnEditorActionListener(this);
        editValueButton = FindViewById<IconizedButton>(Resource.Id.editValueButton);
        editValueButton.ConfigureAsyncButtonHandlers(EditValueButton_Click);
        valueTextView.SetBackgroundColor(ThemeUtilities.UnpressedButtonColor);

        titleTextView.Focusable = false;
        FocusChange += Utility.BaseUtilities.OnFocusChange;
    }

    private async void EditValueButton_Click(object sender, EventArgs e)
    {
        var button = (View)sender;
        await button.ShowPressEffectAsync();

        // Entering edit mode seeds the editor with the stored value, not the masked text, so a
        // password is edited in full.
        if (!InEditMode)
        {
            editValueText.Visibility = ViewStates.Visible;
            valueTextView.Visibility = ViewStates.Gone;

            editValueText.Text = currentValue;
            InEditMode = true;
            return;
        }
        
        TryUpdateUserName();
    }

    bool TextView.IOnEditorActionListener.OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
    {
        // Returns true, which consumes the action, only when the commit is rejected. An accepted
        // commit returns false, so the editor's default action still runs.
        if (actionId == ImeAction.Done || (e != null && e.KeyCode == Keycode.Enter))
            return !TryUpdateUserName();

        return false;
    }
    
    /// <summary>
    /// With no callback every edit is accepted. A callback returning false leaves the control in
    /// edit mode with the stored value unchanged.
    /// </summary>
    private bool TryUpdateUserName()
    {
        bool result = true;
        
        if (CallbackOnEditComplete != null)
        {
            result = CallbackOnEditComplete(editValueText.Text);
        }

        if (result)
        {
            SetValue(editValueText.Text);
            InEditMode = false;
        }

        return result;
    }

    private void ReadAttributeValues(IAttributeSet attrs)
    {
        var arr = Context.ObtainStyledAttributes(attrs, Resource.Styleable.editable_text_control, 0, 0);
        try
        {
            iconTextValueFromAttr = arr.GetString(Resource.Styleable.editable_text_control_icon_text);
            titleFromAttr = arr.GetString(Resource.Styleable.editable_text_control_title);
            isPasswordFromAttr = arr.GetBoolean(Resource.Styleable.editable_text_control_is_password, false);
        }
        finally
        {
            // The styled array is recycled in finally, so it is returned even if a read throws.
            arr.Recycle();
        }
    }

    protected override void OnFinishInflate()
    {
        if (!string.IsNullOrEmpty(iconTextValueFromAttr))
        {
            iconTextView.Text = iconTextValueFromAttr;
            iconTextView.Visibility = ViewStates.Visible;
        }

        if (!string.IsNullOrEmpty(titleFromAttr))
        {
            titleTextView.Text = titleFromAttr;
        }

        if (isPasswordFromAttr)
        {
            // Masks the text inside the editor too, matching the asterisks SetValue shows in
            // display mode.
            editValueText.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
        }

        // Forces display mode, which sets the button's initial text and icon and hides the
        // keyboard.
        InEditMode = false;
    }

    protected override void OnAttachedToWindow()
    {
        try
        {
            base.OnAttachedToWindow();
        }
        catch (System.Exception ex)
        {
            // Any exception from base attachment is logged and swallowed rather than passed on to
            // the caller.
            Log.Error(TAG, $"OnAttachedToWindow. Exception: {ex}");
        }
    }
    

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The keyboard is hidden and the handlers detached before the child views are
            // disposed, while those references are still usable.
            mainActivity.HideSoftKeyboard(editValueText);

            editValueButton.RemoveButtonHandlers(EditValueButton_Click);

            FocusChange -= Utility.BaseUtilities.OnFocusChange;
            editValueText.SetOnEditorActionListener(null);

            CallbackOnEditComplete = null;

            iconTextView?.Dispose();
            editValueButton?.Dispose();
            editValueText?.Dispose();
            mainActivity = null;
        }

        base.Dispose(disposing);
    }
}
