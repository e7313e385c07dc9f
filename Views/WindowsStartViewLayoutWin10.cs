/*
 * Builds the Windows 10 style start view on top of the shared start-view layout: a hamburger
 * button toggles the options panel between a narrow button strip and a wide panel that covers the
 * app list, and launcher-setting events resize the list, alphabet grid and options panel. Set-up
 * happens only when the launcher is not in Windows 11 mode. In that case Initialize finds the
 * button, runs the base set-up, wires the click handler and subscribes to the settings events.
 * Dispose detaches each of these again before the base class disposes.
 */
namespace Com.TalmeRex.Launcher.WinX.Views;

using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

public class WindowsStartViewLayoutWin10 : WindowsStartViewLayoutBase
{
    private RibbonHorizontalButtonControl? hamburgerButton;

    private static readonly string TAG = "TalmeRexWinX_" + nameof(WindowsStartViewLayoutWin10);

    public WindowsStartViewLayoutWin10(Context context) : base(context)
    {
    }

    public WindowsStartViewLayoutWin10(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
    }

    public WindowsStartViewLayoutWin10(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    protected WindowsStartViewLayoutWin10(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Calls the base first, then looks up the hamburger button, so the field is set before
    /// Initialize wires its click handler.
    /// </summary>
    protected override void DefineDisposableObjects()
    {
        base.DefineDisposableObjects();
        this.hamburgerButton = this.FindViewById<RibbonHorizontalButtonControl>(Resource.Id.hamburgerButton);
    }

    protected override void Initialize()
    {
        this.DefineDisposableObjects();
        // The button lookup above runs in both modes, but handlers and subscriptions are attached
        // only outside Windows 11 mode; Dispose removes them without checking the mode.
        if (!this.MainActivityBase.LauncherSettings.IsWindows11Mode)
        {
            Log.Info(TAG, "Inside Initialize");
            // We call this method after defining the disposable objects
            base.Initialize();
            BaseUtilities.ConfigureAsyncButtonHandlers(this.hamburgerButton, this.OnHamburgerButtonClickAsync);
            this.MainActivityBase.LauncherSettings.StartViewHeightChanged += this.LauncherSettings_StartViewHeightChanged;
            this.MainActivityBase.LauncherSettings.StartViewWidthChanged += this.LauncherSettings_StartViewWidthChanged;
            this.MainActivityBase.LauncherSettings.TileWidthChanged += this.LauncherSettings_TileWidthChanged;
            this.MainActivityBase.LauncherSettings.PinnedAppsColumnsCountChanged += this.LauncherSettings_PinnedAppsColumnsCountChanged;
        }
    }

    /// <summary>
    /// Click handler for the hamburger button: it plays the press effect first, then toggles the
    /// options panel by passing null, so the panel's current state picks the direction.
    /// </summary>
    private async void OnHamburgerButtonClickAsync(object? sender, EventArgs e)
    {
        // The sender is expected to be the clicked button view.
        var button = (View)sender!;
        await BaseUtilities.ShowPressEffectAsync(button);
        this.ExpandOrContractOptionButtonsPanel(this.MainActivityBase, null);
    }

    /// <summary>
    /// Re-runs the height handler with null arguments; the handler ignores them and reads the
    /// current settings, so this re-applies the stored height.
    /// </summary>
    protected override void ReSetStartViewHeight()
    {
        this.LauncherSettings_StartViewHeightChanged(null, null);
    }

    protected override void ReSetStartViewWidth()
    {
        this.LauncherSettings_StartViewWidthChanged(null, null);
    }

    /// <summary>
    /// A change in the pinned-apps column count rebuilds the whole tiled view instead of resizing
    /// it.
    /// </summary>
    private void LauncherSettings_PinnedAppsColumnsCountChanged(object? sender, EventArgs e)
    {
        this.InitializeTiledAppsView();
    }

    /// <summary>
    /// Shows either the app list or the expanded options panel, and sets the panel width to match.
    /// A null argument means toggle, and any exception is logged and swallowed.
    /// </summary>
    public override void ExpandOrContractOptionButtonsPanel(MainActivityBase mainActivity, bool? expandNullable)
    {
        try
        {
            // With no explicit value, a visible app list means expand. Expanding hides the list
            // and contracting shows it again.
            var expand = expandNullable.HasValue ? expandNullable.Value : this.appListViewLayout.Visibility == ViewStates.Visible;
            this.appListViewLayout.Visibility = expand ? ViewStates.Gone : ViewStates.Visible;

            // The alphabet grid is always hidden here, and the alphabet row is shown only when
            // contracting.
            this.alphabetGridScrollView.Visibility = ViewStates.Gone;
            this.SetAlphabetRowScrollViewVisibility(!expand);

            var alphabetGridLayout = this.FindViewById<GridLayout>(Resource.Id.alphabetGridLayout)!;
            alphabetGridLayout.Visibility = expand ? ViewStates.Gone : ViewStates.Visible;

            var param = this.optionButtonsLayout.LayoutParameters!;
            var buttonSize = mainActivity.DeviceConstants.ButtonSize;
            var startViewAppListWidth = mainActivity.DeviceConstants.StartViewAppListWidth;
            // Expanded width adds the app list width to the button size. With a 48-pixel button
            // and a 300-pixel list that gives 348, which lets the panel cover the list it just
            // hid; contracted, it is 48.
            param.Width = expand ? buttonSize + startViewAppListWidth : buttonSize;

            this.optionButtonsLayout.LayoutParameters = param;
        }
        catch (Exception ex)
        {
            Log.Error(TAG, $"ExpandOrContractOptionButtonsPanel. Exception: {ex}");
        }
    }

    /// <summary>
    /// Applies the stored start-view width to the app list and the alphabet grid, reading current
    /// settings rather than the event arguments.
    /// </summary>
    private void LauncherSettings_StartViewWidthChanged(object? sender, EventArgs e)
    {
        var launcherSettings = this.MainActivityBase.LauncherSettings;

        var startViewWidth = launcherSettings.StartViewWidth;
        var lp1 = this.expandableListView.LayoutParameters!;
        // The index letter column takes room from the list unless the index is hidden. A width of
        // 400 with a 30-pixel index column gives 370; with the index hidden it gives 400.
        lp1.Width = startViewWidth - ((launcherSettings.HideAppIndex) ? 0 : this.indexLetterWidth);
        this.expandableListView.LayoutParameters = lp1;

        var lp2 = this.alphabetGridScrollView.LayoutParameters!;
        lp2.Width = startViewWidth;
        this.alphabetGridScrollView.LayoutParameters = lp2;
    }

    /// <summary>
    /// Applies the stored start-view height to the app list and to the options panel.
    /// </summary>
    private void LauncherSettings_StartViewHeightChanged(object? sender, EventArgs e)
    {
        var launcherSettings = this.MainActivityBase.LauncherSettings;

        var startViewHeight = launcherSettings.StartViewHeight;
        var lp = this.expandableListView.LayoutParameters!;
        lp.Height = startViewHeight;
        this.expandableListView.LayoutParameters = lp;

        var param = this.optionButtonsLayout.LayoutParameters!;
        // The panel is taller than the list by the search view's window thickness plus its margin,
        // unless the search view is hidden. A height of 600 with thickness 40 and margin 8 gives
        // 648.
        param.Height = startViewHeight + ((this.MainActivityBase.LauncherSettings.HideAppSearchView) ? 0 :
            this.MainActivityBase.DeviceConstants.WindowThickness + this.MainActivityBase.DeviceConstants.ControlMargin);
        this.optionButtonsLayout.LayoutParameters = param;
    }

    protected override void OnSearchKeyPressed()
    {
        // NOTE: Do not need to do anything here!
    }

    /// <summary>
    /// When the tiled apps layout exists, it is kept hidden in this mode and then rebuilt by the
    /// base class; when it is null, nothing happens.
    /// </summary>
    protected override void InitializeTiledAppsView()
    {
        if (this.tiledAppsLayout != null)
        {
            this.tiledAppsLayout.Visibility = ViewStates.Gone;
            base.InitializeTiledAppsView();
        }
    }

    protected override void WinXSettingsChanged(object? sender = null, EventArgs? e = null)
    {
        // This layout always aligns to the start, whatever the tray alignment setting says.
        this.AdjustLayoutAlignmentRules(DynamicViewAlignment.Start);
        base.WinXSettingsChanged(sender, e);
    }

    /// <summary>
    /// Unhooks the button, disposes it and drops the reference. The settings subscriptions are
    /// removed only while the activity and its settings still exist.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Log.Debug(TAG, "Disposing");
            BaseUtilities.RemoveButtonHandlers(this.hamburgerButton, this.OnHamburgerButtonClickAsync);
            this.hamburgerButton?.Dispose();
            this.hamburgerButton = null;

            if (this.MainActivityBase != null && this.MainActivityBase.LauncherSettings != null)
            {
                this.MainActivityBase.LauncherSettings.StartViewHeightChanged -= this.LauncherSettings_StartViewHeightChanged;
                this.MainActivityBase.LauncherSettings.StartViewWidthChanged -= this.LauncherSettings_StartViewWidthChanged;
                this.MainActivityBase.LauncherSettings.TileWidthChanged -= this.LauncherSettings_TileWidthChanged;
                this.MainActivityBase.LauncherSettings.PinnedAppsColumnsCountChanged -= this.LauncherSettings_PinnedAppsColumnsCountChanged;
            }
            Log.Debug(TAG, "Disposed");
        }

        base.Dispose(disposing);
    }
}
