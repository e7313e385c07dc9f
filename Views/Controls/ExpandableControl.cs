/*
 * Implements a collapsible section: its first child is a header with a chevron icon and text, and
 * every later child is shown or hidden as a group. Clicking anywhere on the control flips Expand,
 * which updates the chevron, toggles the children and raises Expanded on expanding. Attributes
 * captured in the constructor are applied in OnFinishInflate, which also sets the initial state
 * and the divider line. The header views are looked up on every access rather than cached.
 */
using Android.Content;
using Android.Content.Res;
using Orientation = Android.Widget.Orientation;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public class ExpandableControl :
    LinearLayout,
    View.IOnClickListener
{
    private static new readonly string TAG = $"TalmeRexWinX_{nameof(ExpandableControl)}";

    protected ExpandableControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public event EventHandler Expanded;

    private string buttonTextValueFromAttr;
    /// <summary>
    /// Sizes default to -1 as a sentinel, so OnFinishInflate applies only values greater than zero.
    /// </summary>
    private float buttonTextSizeValueFromAttr;
    private float iconSizeValueFromAttr;
    private bool expandedValueFromAttr;
    private bool dividerLineValueFromAttr;
    private bool expanded;

    public ExpandableControl(Context context) : base(context)
    {
        DrawViews(context);
    }

    public ExpandableControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        DrawViews(context);
        ReadAttributeValues(attrs);
    }

    public ExpandableControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        DrawViews(context);
        ReadAttributeValues(attrs);
    }

    private CustomFontTextView IconView => FindViewById<CustomFontTextView>(Resource.Id.iconTextViewId2);
    private TextView TextView => FindViewById<TextView>(Resource.Id.textViewId2);

    public string ButtonText
    {
        set { TextView.Text = value; }
    }

    /// <summary>
    /// This setter goes through TextView.TextSize, which takes scaled-pixel units, unlike the pixel
    /// sizes applied from attributes.
    /// </summary>
    public float TextSize
    {
        set { TextView.TextSize = value; }
    }

    /// <summary>
    /// Expanded is raised on every set to true, even when the section is already expanded, and
    /// never on collapse.
    /// </summary>
    public bool Expand
    {
        get { return expanded; }
        set
        {
            expanded = value;
            var main = (MainActivityBase)Context;
            // The collapsed chevron follows layout direction, pointing left under right-to-left
            // and right otherwise.
            IconView.Text = Context.GetString(expanded ? Resource.String.icon_cheveronDown : main.DeviceConstants.IsRtl ? Resource.String.icon_chevronLeft : Resource.String.icon_chevronRight);

            // Expand all child control except the first one which is either a text view or a layout containing text view.
            int childCount = ChildCount;
            for (int i = 1; i < childCount; i++)
            {
                var view = GetChildAt(i);
                view.Visibility = expanded ? ViewStates.Visible : ViewStates.Gone;
            }

            if (expanded)
            {
                Expanded?.Invoke(this, new EventArgs());
            }
        }
    }

    private void DrawViews(Context context)
    {
        // inflate the layout...
        LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        inflater.Inflate(Resource.Layout.ExpandableControl, this);

        Orientation = Orientation.Vertical;
        // Clicks on the control itself route to OnClick, which toggles the section.
        SetOnClickListener(this);

        FocusChange += Utility.BaseUtilities.OnFocusChange;
    }

    private void ReadAttributeValues(IAttributeSet attrs)
    {
        var arr = Context.ObtainStyledAttributes(attrs, Resource.Styleable.expandable_control, 0, 0);
        try
        {
            buttonTextValueFromAttr = arr.GetString(Resource.Styleable.expandable_control_text);
            // GetDimension returns pixels already scaled for the display, so the values are
            // applied with the Px unit. For example, 16sp at a scale of 2 is stored as 32 and
            // applied as 32px.
            buttonTextSizeValueFromAttr = arr.GetDimension(Resource.Styleable.expandable_control_text_size, -1.0f);
            iconSizeValueFromAttr = arr.GetDimension(Resource.Styleable.expandable_control_icon_size, -1.0f);
            expandedValueFromAttr = arr.GetBoolean(Resource.Styleable.expandable_control_expanded, false);
            dividerLineValueFromAttr = arr.GetBoolean(Resource.Styleable.expandable_control_divider_line, false);
        }
        finally
        {
            arr.Recycle();
        }
    }

    protected override void OnFinishInflate()
    {
        if (!string.IsNullOrEmpty(buttonTextValueFromAttr))
        {
            ButtonText = buttonTextValueFromAttr;
        }

        if (buttonTextSizeValueFromAttr > 0.0f)
        {
            TextView.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
        }

        if (iconSizeValueFromAttr > 0.0f)
        {
            IconView.SetTextSize(ComplexUnitType.Px, iconSizeValueFromAttr);
        }

        // Applied after inflation so that children declared in XML exist and are hidden or shown.
        // This also raises Expanded when the attribute is true.
        Expand = expandedValueFromAttr;

        // The divider is recoloured to the theme text colour and shown only when the divider_line
        // attribute is set.
        var horizontalDivider = FindViewById<LinearLayout>(Resource.Id.horizontalDivider3);
        horizontalDivider.SetBackgroundColor(ThemeUtilities.MyTextColor);
        horizontalDivider.Visibility = dividerLineValueFromAttr ? ViewStates.Visible : ViewStates.Gone;
    }

    public void OnClick(View v)
    {
        Expand = !Expand;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Clearing the event drops every subscriber, so none keeps this view alive after
            // disposal.
            Expanded = null;
            SetOnClickListener(null);
            FocusChange -= Utility.BaseUtilities.OnFocusChange;

            // Only on Dispose(true): both are looked up through FindViewById, which a finalizer
            // must not call.
            TextView?.Dispose();
            IconView?.Dispose();
        }

        base.Dispose(disposing);
    }
}
