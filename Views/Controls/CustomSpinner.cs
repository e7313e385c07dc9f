/*
 * Shows a Spinner in the theme's button colours and attaches the shared focus-change handler in
 * every constructor except the JNI one. The second Initialize overload must be called afterwards:
 * it fills the list from a string-array resource through CustomSpinnerArrayAdapter and switches to
 * the unpressed colour. Dispose detaches the handler and releases the adapter.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Java.Lang.Reflect;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public class CustomSpinner : Spinner
{
    public CustomSpinner(Context context) : base(context)
    {
        Initialize();
    }

    public CustomSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize();
    }

    public CustomSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Initialize();
    }

    /// <summary>
    /// The runtime uses this constructor to wrap an existing Java object; it skips Initialize, so
    /// no colour or focus handler is set.
    /// </summary>
    protected CustomSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {

    }

    public override bool CallOnClick()
    {
        // PerformClick runs first so that a programmatic CallOnClick opens the dropdown the way a
        // real tap would.
        PerformClick();
        return base.CallOnClick();
    }

    private void Initialize()
    {
        SetBackgroundColor(ThemeUtilities.PressedButtonColor);
        FocusChange += BaseUtilities.OnFocusChange;
    }

    public void Initialize(MainActivityBase mainActivity, int arrayResource)
    {
        var arrayItemArranges = mainActivity.Resources.GetTextArray(arrayResource);
        CustomSpinnerArrayAdapter arrayAdapter = new CustomSpinnerArrayAdapter(mainActivity, this, Resource.Layout.CustomSpinnerItem, arrayItemArranges);
        Adapter = arrayAdapter;
        SetBackgroundColor(ThemeUtilities.UnpressedButtonColor);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detaching here pairs with the subscription in Initialize, so the static handler
            // holds no reference to a disposed spinner.
            FocusChange -= BaseUtilities.OnFocusChange;

            Adapter?.Dispose();
            Adapter = null;
        }
        base.Dispose(disposing);
    }
}
