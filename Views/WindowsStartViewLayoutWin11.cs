/*
 * Builds the Windows 11 style start view: one area switches between a pinned-apps grid and the
 * full app list, and a separate grid shows recently used apps. The flag pinnedAppsDisplayed holds
 * which side is shown. ChangeAppSelectonState is the single place that flips it, and it also
 * updates the label, button text and icons, runs the slide animation and re-applies width and
 * height. The recent-apps grid is cleared and rebuilt from the app service whenever apps, labels,
 * hidden apps, recent usage, tile settings or the style change. Everything is set up only in
 * Windows 11 mode, and Dispose detaches the same handlers.
 */
namespace Com.TalmeRex.Launcher.WinX.Views;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

public class WindowsStartViewLayoutWin11 : WindowsStartViewLayoutBase
{
    /// <summary>
    /// Button that switches between the pinned apps and the all-apps list; its text and icons
    /// follow the current state.
    /// </summary>
    private IconizedButton? appSelectionButton;
    private TextView? textViewAppsDescription;
    private LinearLayout? appsSelectionLayout;
    /// <summary>
    /// Recent app tiles kept in step with the children of recentAppsGridLayout, so both can be
    /// cleared together and duplicates can be detected.
    /// </summary>
    private List<TiledAppControl>? recentAppControlList;
    private GridLayout? recentAppsGridLayout;

    /// <summary>
    /// True while the pinned grid is shown. It starts false, so the first call to
    /// ChangeAppSelectonState with true is not skipped.
    /// </summary>
    private bool pinnedAppsDisplayed;

    private static readonly string TAG = "TalmeRexWinX_" + nameof(WindowsStartViewLayoutWin11);

    public WindowsStartViewLayoutWin11(Context context) : base(context)
    {
    }

    public WindowsStartViewLayoutWin11(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
    }

    public WindowsStartViewLayoutWin11(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    protected WindowsStartViewLayoutWin11(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Looks up this class's button before the base class defines its own objects.
    /// </summary>
    protected override void DefineDisposableObjects()
    {
        this.appSelectionButton = this.FindViewById<IconizedButton>(Resource.Id.appSelectionButton);
        base.DefineDisposableObjects();
    }

    protected override void Initialize()
    {
        this.DefineDisposableObjects();
        if (this.MainActivityBase.LauncherSettings.IsWindows11Mode)
        {
            Log.Info(TAG, "Inside Initialize");
            // The list and grid are created before base.Initialize, which can lead to handlers
            // that rebuild the recent grid.
            this.recentAppControlList = new List<TiledAppControl>();
            this.recentAppsGridLayout = this.FindViewById<GridLayout>(Resource.Id.recentAppsGridLayout);

            // We call this method after defining the disposable objects
            base.Initialize();

            BaseUtilities.ConfigureAsyncButtonHandlers(this.appSelectionButton, this.OnAppSelectionButtonClickAsync);

            this.textViewAppsDescription = this.FindViewById<TextView>(Resource.Id.textViewAppsDescription);
            this.appsSelectionLayout = this.FindViewById<LinearLayout>(Resource.Id.appsSelectionlayout);

            this.MainActivityBase.LauncherSettings.StartViewWin11HeightChanged += this.LauncherSettings_StartViewWin11HeightChanged;
            this.MainActivityBase.LauncherSettings.StartViewWin11WidthChanged += this.LauncherSettings_StartViewWin11WidthChanged;
            this.MainActivityBase.LauncherSettings.TileWin11WidthChanged += this.LauncherSettings_TileWidthChanged;
            this.MainActivityBase.LauncherSettings.AlignWin11AppTrayToStartSettingChanged += this.LauncherSettings_AlignWin11AppTrayToStartSettingChanged;
            this.MainActivityBase.LauncherSettings.HideWin11RecentAppsSettingChanged += this.LauncherSettings_HideWin11RecentAppsSettingChanged;
            // Switches to the pinned view once. This also sets the label, the button text and the
            // sizes.
            this.ChangeAppSelectonState(true);
            // Applies the current hide-recent-apps setting once, since the event only fires on
            // later changes.
            this.LauncherSettings_HideWin11RecentAppsSettingChanged(null, null);
        }
    }

    /// <summary>
    /// After the base class handles the added or removed apps, the recent grid is rebuilt so tiles
    /// for removed apps go away.
    /// </summary>
    protected override async Task AppService_AppsRemovedOrAddedAsync(object? sender, EventArgs e)
    {
        await base.AppService_AppsRemovedOrAddedAsync(sender, e);
        this.InitializeRecentAppsGridView();
    }

    private void LauncherSettings_AlignWin11AppTrayToStartSettingChanged(object? sender, EventArgs e)
    {
        if (this.MainActivityBase.LauncherSettings.AlignWin11AppTrayToStart)
        {
            this.AdjustLayoutAlignmentRules(DynamicViewAlignment.Start);
        }
        else
        {
            this.AdjustLayoutAlignmentRules(DynamicViewAlignment.Center);
        }
    }

    /// <summary>
    /// Hides or shows the recent-apps header from the setting, and makes the pinned-apps header
    /// follow the same visibility.
    /// </summary>
    private void LauncherSettings_HideWin11RecentAppsSettingChanged(object? sender, EventArgs e)
    {
        var headerForRecentAppsLayout = this.FindViewById<LinearLayout>(Resource.Id.headerForRecentAppsLayout)!;
        var pinnedApptextLayout = this.FindViewById<LinearLayout>(Resource.Id.pinnedApptextLayout)!;

        headerForRecentAppsLayout.Visibility = this.MainActivityBase.LauncherSettings.HideWin11RecentApps ? ViewStates.Gone : ViewStates.Visible;
        pinnedApptextLayout.Visibility = headerForRecentAppsLayout.Visibility;
    }

    protected override void AppService_RecentlyUsedAppsChanged(object? sender, EventArgs e)
    {
        this.InitializeRecentAppsGridView();
    }

    /// <summary>
    /// Press effect first, then a switch to whichever view is not currently shown.
    /// </summary>
    private async void OnAppSelectionButtonClickAsync(object? sender, EventArgs e)
    {
        var button = (View)sender!;
        await BaseUtilities.ShowPressEffectAsync(button);
        this.ChangeAppSelectonState(!pinnedAppsDisplayed);
    }

    /// <summary>
    /// Sets the selection button icons from the state. While pinned apps are shown, a forward arrow
    /// (back in right-to-left layouts) goes in the mirrored slot, and the main icon shows the
    /// new-apps symbol only when fresh apps exist. While the full list is shown, the main icon is a
    /// back arrow (forward in right-to-left) and the mirrored slot is cleared.
    /// </summary>
    protected override void OnFreshAppStatusChange()
    {
        if (this.appSelectionButton is null)
        {
            return;
        }

        if (this.pinnedAppsDisplayed)
        {
            var resourceId = this.MainActivityBase.DeviceConstants.IsRtl ? Resource.String.materialIcon_ArrowBack : Resource.String.materialIcon_ArrowForward;
            this.appSelectionButton.MirroredIcon = this.MainActivityBase.GetString(resourceId);
            this.appSelectionButton.ButtonIcon = this.FreshAppsAvailable ? this.MainActivityBase.GetString(Resource.String.materialIcon_fiber_new) : string.Empty;
        }
        else
        {
            var resourceId = this.MainActivityBase.DeviceConstants.IsRtl ? Resource.String.materialIcon_ArrowForward : Resource.String.materialIcon_ArrowBack;
            this.appSelectionButton.ButtonIcon = this.MainActivityBase.GetString(resourceId);
            this.appSelectionButton.MirroredIcon = string.Empty;
        }
    }

    /// <summary>
    /// Central switch between the pinned grid and the all-apps list. Asking for the state already
    /// shown does nothing, and any exception is logged instead of thrown.
    /// </summary>
    public void ChangeAppSelectonState(bool displayPinnedApps)
    {
        try
        {
            if (this.pinnedAppsDisplayed == displayPinnedApps)
            {
                return;
            }

            // The flag is set before the icon refresh below, which reads it.
            this.pinnedAppsDisplayed = displayPinnedApps;
            var newTextViewResourceId = displayPinnedApps ? Resource.String.text_TilePanelAllAppsListLabel : Resource.String.text_AllPinnedApps;
            this.textViewAppsDescription!.Text = this.MainActivityBase.GetString(newTextViewResourceId);
            this.OnFreshAppStatusChange();

            var newButtonResourceId = displayPinnedApps ? Resource.String.text_AllPinnedApps : Resource.String.text_AllApps;
            this.appSelectionButton!.ButtonText = this.MainActivityBase.GetString(newButtonResourceId);

            // Each animation helper acts only when the opposite panel is visible. It slides the
            // wanted panel in and hides the other one.
            if (displayPinnedApps)
            {
                this.MakePinnedAppsVisibleWithAnimation();
            }
            else
            {
                this.MakeAllAppsVisibleWithAnimation();
            }

            // Layout sizes are re-applied after the switch so the newly shown panel gets the
            // stored width and height.
            this.LauncherSettings_StartViewWin11WidthChanged(null, null);
            this.LauncherSettings_StartViewWin11HeightChanged(null, null);
        }
        catch (Exception ex)
        {
            Log.Error(TAG, $"ChangeAppSelectonState. Exception: {ex}");
        }
    }

    /// <summary>
    /// Applies the stored Windows 11 width to the top layout, the alphabet grid and the tiled apps
    /// area, then recomputes the column counts of both grids for that width.
    /// </summary>
    private void LauncherSettings_StartViewWin11WidthChanged(object? sender, EventArgs e)
    {
        var startViewWidth = this.MainActivityBase.LauncherSettings.StartViewWin11Width;
        var topLayout = this.FindViewById<RelativeLayout>(Resource.Id.topLayout)!;
        var topLayoutLayoutparameters = topLayout.LayoutParameters!;
        topLayoutLayoutparameters.Width = startViewWidth;
        topLayout.LayoutParameters = topLayoutLayoutparameters;

        var alphabetGridParameters = this.alphabetGridScrollView.LayoutParameters!;
        alphabetGridParameters.Width = startViewWidth;
        this.alphabetGridScrollView.LayoutParameters = alphabetGridParameters;

        var lp3 = this.tiledAppsLayout!.LayoutParameters!;
        lp3.Width = startViewWidth;
        this.tiledAppsLayout.LayoutParameters = lp3;

        this.OrganizePinnedAppsGridColumns();
        this.OrganizeRecentAppsGridColumns();
    }

    /// <summary>
    /// Applies the stored Windows 11 height to the app list and the tiled area. The alphabet grid
    /// gets extra height for the controls above it.
    /// </summary>
    private void LauncherSettings_StartViewWin11HeightChanged(object? sender, EventArgs e)
    {
        var startViewHeight = this.MainActivityBase.LauncherSettings.StartViewWin11Height;
        var lp = this.expandableListView.LayoutParameters!;
        lp.Height = startViewHeight;
        this.expandableListView.LayoutParameters = lp;

        // The extra height is one window thickness when search is hidden and two otherwise. With
        // thickness 40 and height 600, the alphabet grid gets 640 or 680.
        var appRelatedButtonsheight = this.MainActivityBase.LauncherSettings.HideAppSearchView
            ? this.MainActivityBase.DeviceConstants.WindowThickness : (2 * this.MainActivityBase.DeviceConstants.WindowThickness);

        // We only want to set the paramater on the layout, so no need to save the height
        var lp3 = this.tiledAppsLayout!.LayoutParameters!;
        lp3.Height = startViewHeight;
        this.tiledAppsLayout.LayoutParameters = lp3;

        var paramAlphabet = this.alphabetGridScrollView.LayoutParameters!;
        paramAlphabet.Height = startViewHeight + appRelatedButtonsheight;
        this.alphabetGridScrollView.LayoutParameters = paramAlphabet;
    }

    /// <summary>
    /// Shows or hides the pinned area and the alphabet row, but always ends in the pinned state
    /// with the search bar and the selection bar restored.
    /// </summary>
    public override void ExpandOrContractOptionButtonsPanel(MainActivityBase mainActivity, bool? expandNullable)
    {
        try
        {
            var expand = expandNullable.HasValue ? expandNullable.Value : this.appListViewLayout.Visibility == ViewStates.Visible;

            this.tiledAppsLayout!.Visibility = expand ? ViewStates.Gone : ViewStates.Visible;
            this.appListViewLayout.Visibility = ViewStates.Gone;
            // The app list is already gone at this point, so no slide animation runs here. This
            // call still resets the flag, the texts and the sizes when the full list was the
            // selected view.
            this.ChangeAppSelectonState(true);

            this.alphabetGridScrollView.Visibility = ViewStates.Gone;
            this.SetAlphabetRowScrollViewVisibility(!expand);

            // The search bar returns unless the setting hides it.
            this.searchStartViewAppsLayout!.Visibility = this.MainActivityBase.LauncherSettings.HideAppSearchView ? ViewStates.Gone : ViewStates.Visible;

            this.appsSelectionLayout!.Visibility = ViewStates.Visible;
        }
        catch (Exception ex)
        {
            Log.Error(TAG, $"ExpandOrContractOptionButtonsPanel. Exception: {ex}");
        }
    }

    /// <summary>
    /// After the base class handles the change, the recent grid rebuild is posted to the activity's
    /// UI thread because it changes views.
    /// </summary>
    protected override void AppService_HiddenAppsStatusChanged(object? sender, EventArgs e)
    {
        base.AppService_HiddenAppsStatusChanged(sender, e);
        ((Activity)this.MainActivityBase!).RunOnUiThread(() =>
        {
            this.InitializeRecentAppsGridView();
        });
    }

    protected override void AppService_AppLabelChanged(object? sender, EventArgs e)
    {
        base.AppService_AppLabelChanged(sender, e);
        this.InitializeRecentAppsGridView();
    }

    /// <summary>
    /// New app sizes also go to each recent tile. This depends on the list created in Initialize.
    /// </summary>
    protected override void LauncherSettings_StartPanelAppSizeChanged(object? sender, EventArgs e)
    {
        base.LauncherSettings_StartPanelAppSizeChanged(sender, e);

        foreach (var tiledAppControl in this.recentAppControlList!)
        {
            tiledAppControl.SetAppSize(this.MainActivityBase.LauncherSettings.StartPanelAppSize);
        }
    }

    protected override void LauncherSettings_StartPanelAppLabelSizeChanged(object? sender, EventArgs e)
    {
        base.LauncherSettings_StartPanelAppLabelSizeChanged(sender, e);

        foreach (var tiledAppControl in this.recentAppControlList!)
        {
            tiledAppControl.SetAppLabelSize(this.MainActivityBase.LauncherSettings.StartPanelAppLabelSize);
        }
    }

    protected override void LauncherSettings_TiledAppsSettingsChanged(object? sender, EventArgs e)
    {
        base.LauncherSettings_TiledAppsSettingsChanged(sender, e);
        this.InitializeRecentAppsGridView();
    }

    /// <summary>
    /// The recent grid is rebuilt before the base class applies the launcher style.
    /// </summary>
    protected override void ApplyLauncherStyle()
    {
        this.InitializeRecentAppsGridView();
        base.ApplyLauncherStyle();
    }

    protected override void ReSetStartViewHeight()
    {
        this.LauncherSettings_StartViewWin11HeightChanged(null, null);
    }

    protected override void ReSetStartViewWidth()
    {
        this.LauncherSettings_StartViewWin11WidthChanged(null, null);
    }

    /// <summary>
    /// Once initialized, a resize click first toggles between the pinned and all-apps views.
    /// Awaiting a zero delay completes at once, so the base resize then runs straight after.
    /// </summary>
    public override async void OnResizeButtonClickAsync(object? sender, EventArgs e)
    {
        if (this.initialized)
        {
            this.OnAppSelectionButtonClickAsync(null, null);
            await Task.Delay(0);
        }

        base.OnResizeButtonClickAsync(sender, e);
    }

    /// <summary>
    /// After the base handles the letter jump, the search bar (unless hidden) and the selection bar
    /// are shown again and the sizes are re-applied.
    /// </summary>
    protected override void OnLetterButtonClick(int letterIndex)
    {
        base.OnLetterButtonClick(letterIndex);
        this.searchStartViewAppsLayout!.Visibility = this.MainActivityBase.LauncherSettings.HideAppSearchView ? ViewStates.Gone : ViewStates.Visible;
        this.appsSelectionLayout!.Visibility = ViewStates.Visible;
        this.LauncherSettings_StartViewWin11WidthChanged(null, null);
        this.LauncherSettings_StartViewWin11HeightChanged(null, null);
    }

    /// <summary>
    /// A label button press in the list hides the search bar and the selection bar, then re-applies
    /// the sizes so the list fills the freed space.
    /// </summary>
    protected override void ExpandableListViewAdapter_OnLabelButtonPressed(object? sender, EventArgs e)
    {
        base.ExpandableListViewAdapter_OnLabelButtonPressed(sender, e);
        this.searchStartViewAppsLayout!.Visibility = ViewStates.Gone;
        this.appsSelectionLayout!.Visibility = ViewStates.Gone;
        this.LauncherSettings_StartViewWin11WidthChanged(null, null);
        this.LauncherSettings_StartViewWin11HeightChanged(null, null);
    }

    /// <summary>
    /// The pinned grid's columns are recomputed after each rebuild, because the base class
    /// recreates its tiles.
    /// </summary>
    protected override void InitializeTiledAppsView()
    {
        base.InitializeTiledAppsView();
        this.OrganizePinnedAppsGridColumns();
    }

    /// <summary>
    /// Rebuilds the recent grid from scratch: clear the tiles, add one for each recently used app
    /// that is not secured, then set the columns. An exception is logged and leaves whatever tiles
    /// were already added.
    /// </summary>
    private void InitializeRecentAppsGridView()
    {
        try
        {
            Log.Info(TAG, "Inside InitializeRecentAppsGridView");

            ClearTileAppGrid(this.recentAppControlList!, this.recentAppsGridLayout!);

            var recentlyUsedApps = this.MainActivityBase.AppService.GetUnsecuredRecentlyUsedApps();
            foreach (var recentlyUsedApp in recentlyUsedApps)
            {
                this.InflateNewRecentApp(recentlyUsedApp);
            }

            this.OrganizeRecentAppsGridColumns();
        }
        catch(Exception ex)
        {
            Log.Error(TAG, $"InitializeRecentAppsGridView. Exception: {ex}");
        }
    }

    /// <summary>
    /// Adds one recent tile. A null app or an app that already has a tile in the list is skipped,
    /// so duplicate entries from the service produce only one tile.
    /// </summary>
    private void InflateNewRecentApp(App app)
    {
        if (app == null)
        {
            return;
        }

        var newAppControl = AppServiceBase.FindUniqueItem(this.recentAppControlList!, app);
        if (newAppControl != null)
        {
            return;
        }

        newAppControl = new TiledAppControl(this.MainActivityBase);
        newAppControl.Initialize(app, true);
        newAppControl.IsRecentlyUsedApp = true;
        // The tile goes into both the grid and the list, which keeps them matched for
        // ClearTileAppGrid.
        this.recentAppsGridLayout!.AddView(newAppControl);

        this.recentAppControlList!.Add(newAppControl);
    }

    /// <summary>
    /// Returns without doing anything once the view is disposed. Otherwise, after the base class
    /// updates the pinned tiles, it updates the badge counts on recent tiles whose packages are
    /// named in the event.
    /// </summary>
    protected override async Task NotificationDataList_NotificationDataChangedAsync(object? sender, AppPackageListEventArgs e)
    {
        if (this.IsDisposed)
        {
            return;
        }

        await base.NotificationDataList_NotificationDataChangedAsync(sender, e);
        UpdateBadgeCountFromTiles(this.recentAppControlList!, e.PackageNames);
    }

    /// <summary>
    /// Order matters: the column layout depends on tile width, so tiles are resized before the
    /// recent grid's columns are recomputed.
    /// </summary>
    protected override void LauncherSettings_TileWidthChanged(object? sender, EventArgs e)
    {
        base.LauncherSettings_TileWidthChanged(sender, e);

        // Colum sizes are impacted by tile width, hence resetting this too
        this.OrganizePinnedAppsGridColumns();

        UpdatedTilesSizeInList(this.recentAppControlList!);

        this.OrganizeRecentAppsGridColumns();
    }

    /// <summary>
    /// Column count comes from the stored Windows 11 width and the current tile width. The pinned
    /// grid below uses the same inputs.
    /// </summary>
    private void OrganizeRecentAppsGridColumns()
    {
        var launcherSettings = this.MainActivityBase.LauncherSettings;
        BaseUtilities.OrganizeGridLayoutColumns(this.recentAppsGridLayout!, launcherSettings.StartViewWin11Width, launcherSettings.GetTileWidth());
    }

    private void OrganizePinnedAppsGridColumns()
    {
        var launcherSettings = this.MainActivityBase.LauncherSettings;
        BaseUtilities.OrganizeGridLayoutColumns(this.pinnedAppsGridLayout!, launcherSettings.StartViewWin11Width, launcherSettings.GetTileWidth());
    }

    /// <summary>
    /// Shows the full list only when the pinned grid is visible. The list slides in from the left
    /// and the grid is hidden at once.
    /// </summary>
    private void MakeAllAppsVisibleWithAnimation()
    {
        if (this.tiledAppsLayout!.Visibility == ViewStates.Visible)
        {
            DynamicViewLayoutBase.ChangeVisibilityWithAnimation(this.appListViewLayout, ViewStates.Visible, this.MainActivityBase.SlideLeftAnimation);
            this.tiledAppsLayout.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// The mirror of the method above: the pinned grid slides in from the right and the list is
    /// hidden.
    /// </summary>
    private void MakePinnedAppsVisibleWithAnimation()
    {
        if (this.appListViewLayout.Visibility == ViewStates.Visible)
        {
            DynamicViewLayoutBase.ChangeVisibilityWithAnimation(this.tiledAppsLayout!, ViewStates.Visible, this.MainActivityBase.SlideRightAnimation);
            this.appListViewLayout.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Pressing search switches to the full app list.
    /// </summary>
    protected override void OnSearchKeyPressed()
    {
        this.ChangeAppSelectonState(false);
    }

    /// <summary>
    /// Re-applies the tray alignment setting before the base class handles the remaining settings.
    /// </summary>
    protected override void WinXSettingsChanged(object? sender = null, EventArgs? e = null)
    {
        this.LauncherSettings_AlignWin11AppTrayToStartSettingChanged(null, null);
        base.WinXSettingsChanged(sender, e);
    }

    private void ReconcileRecentAppsOnPotentialUninstall(string packageName)
    {
        if (this.recentAppControlList!.Count > 0 && !this.MainActivityBase.AppService.GetAllInstalledApps().Any(t => t.PackageName == packageName))
        {
            var matchingControls = this.recentAppControlList.Where(t => t.PackageName.Contains(packageName));
            if (matchingControls.Count() > 0)
            {
                ((Activity)this.MainActivityBase!).RunOnUiThread(() =>
                {
                    this.InitializeRecentAppsGridView();
                });
            }
        }
    }

    /// <summary>
    /// Removes the settings handlers while the activity and its settings still exist, releases the
    /// selection button, and clears the recent tiles from both the list and the grid.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Log.Debug(TAG, "Disposing");

            if (this.MainActivityBase != null && this.MainActivityBase.LauncherSettings != null)
            {
                this.MainActivityBase.LauncherSettings.StartViewWin11HeightChanged -= this.LauncherSettings_StartViewWin11HeightChanged;
                this.MainActivityBase.LauncherSettings.StartViewWin11WidthChanged -= this.LauncherSettings_StartViewWin11WidthChanged;
                this.MainActivityBase.LauncherSettings.TileWin11WidthChanged -= this.LauncherSettings_TileWidthChanged;
                this.MainActivityBase.LauncherSettings.HideWin11RecentAppsSettingChanged -= this.LauncherSettings_HideWin11RecentAppsSettingChanged;
                this.MainActivityBase.LauncherSettings.AlignWin11AppTrayToStartSettingChanged -= this.LauncherSettings_AlignWin11AppTrayToStartSettingChanged;
            }

            BaseUtilities.RemoveButtonHandlers(this.appSelectionButton, this.OnAppSelectionButtonClickAsync);
            this.appSelectionButton?.Dispose();
            this.appSelectionButton = null;

            WindowsStartViewLayoutBase.ClearTileAppGrid(this.recentAppControlList!, this.recentAppsGridLayout!);

            Log.Debug(TAG, "Disposed");
        }

        base.Dispose(disposing);
    }
}
