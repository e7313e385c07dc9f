/*
 * A row for a hidden app: it stretches to its parent's width with a single-line label that is cut
 * off with an ellipsis. Its long-press menu offers unhiding, which goes to AppService, and every
 * other item falls through to the base handler.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Orientation = Android.Widget.Orientation;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public class HiddenAppControl : AppControlBase
{
    #region CONSTRUCTORS

    public HiddenAppControl(Context context) : base(context)
    {
    }

    public HiddenAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public HiddenAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
    }

    protected HiddenAppControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
        transfer)
    {
    }

    #endregion

    protected override void SetCustomConfiguration()
    {
        base.SetCustomConfiguration();

        labelTextView.SetMaxWidth(int.MaxValue);
        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent);

        // Horizontal scrolling keeps the label on one line, and the ellipsis at the end shows that
        // the text was truncated.
        labelTextView.SetHorizontallyScrolling(true);
        labelTextView.Ellipsize = TextUtils.TruncateAt.End;
    }

    public override bool OnLongClick(View v)
    {
        menu = new IconizedMenu(MainActivity, this);
        menu.SetMenuItemClickedEventHandler(OnMenuItemClick);
        menu.Inflate(Resource.Menu.hiddenApp_menu, PackageName);
        menu.Show();

        return true;
    }

    protected override void OnMenuItemClick(object sender, EventArgs e)
    {
        PopupMenuItemControl item = (PopupMenuItemControl)sender;

        switch (item.ItemId)
        {
            case Resource.Id.menu_unhide:
                MainActivity.AppService.UnhideApp(PackageName);
                // The return keeps the base handler from also acting on unhide.
                return;
        }

        base.OnMenuItemClick(sender, e);
    }
}
