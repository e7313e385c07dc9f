/*
 * Runs the launcher's paged home screen: a pager of desktop pages holding the top-level app
 * controls, including folders and widgets, on a CellsCountX by CellsCountY grid, plus a row of
 * page dots. Initialize must run once the view belongs to MainActivity. It subscribes to activity,
 * app-service, settings, keyboard and recycle-bin events, starts a recurring callback for
 * notifications and wallpaper refresh, and inflates every stored top-level desktop app. Pages are
 * created on demand by GetOrCreatePage, and TotalDesktopCount drives both the dots and the nested
 * DesktopPagerAdapter, which reads this view's page list and count. Placement (free-cell search,
 * overlap tests, drops onto folders) works on appViewList and the static ActiveDesktopId; with
 * splitDesktopView set, the left and right desktops are derived from whether the active page is
 * the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Appwidget;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.ViewPager.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Acts as its own page-change listener, so the active desktop id and the last scroll time are
    /// kept here rather than in the pager.
    /// </summary>
    public class DesktopView : RelativeLayout, IDesktopView, ViewPager.IOnPageChangeListener
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(DesktopView).Name;

        /// <summary>
        /// Lazily built "+" markers, one per grid cell for each desktop on screen; null means they
        /// must be drawn again before being shown, as after a padding change.
        /// </summary>
        private List<CustomFontTextView> gridMarksViewList;
        /// <summary>
        /// Backing value of TotalDesktopCount; it is changed only through the property so that the
        /// dots and the adapter follow.
        /// </summary>
        private int totalDesktopCount;
        /// <summary>
        /// Copied from settings in Initialize; when true, the active page and one neighbour are
        /// treated as visible together.
        /// </summary>
        private bool splitDesktopView;

        /// <summary>
        /// Every top-level control on the desktop pages; a control moved into a folder is taken out
        /// of it. Overlap tests, lookups and setting changes all go through this list.
        /// </summary>
        private List<DesktopAppControl> appViewList;

        /// <summary>
        /// Last non-zero height and width seen by an unforced rotation check; a relayout happens
        /// only when both differ from these.
        /// </summary>
        private int lastHeight;
        private int lastWidth;
        /// <summary>
        /// Stamped on each scroll state change; IsInScrollMode treats the following second as
        /// scrolling.
        /// </summary>
        private DateTime pageScrollTime;
        /// <summary>
        /// Keeps a forced rotation request alive when an unforced request replaces the queued
        /// action before it runs.
        /// </summary>
        private bool pendingForceRotate;

        /// <summary>
        /// Number of pages shown across the screen at once; it divides the desktop width and sets
        /// the adapter's page width. It stays 1 until Initialize reads the settings.
        /// </summary>
        private int desktopCountsOnTheScreen = 1;

        private LauncherViewPager viewPager;
        private LinearLayout pagerDotIndicatorLayout;
        private DesktopPagerAdapter pagerAdapter;
        /// <summary>
        /// Page layouts indexed by desktop id. GetOrCreatePage grows the list and nothing here
        /// shortens it, so pages past TotalDesktopCount stay in place and are reused when the count
        /// grows again.
        /// </summary>
        private List<DesktopPageLayout> viewPages;

        /// <summary>
        /// Drives the periodic loop: its runnable calls RecurringCallback, which posts it again.
        /// </summary>
        private WeakHandler handler;
        /// <summary>
        /// Created with no runnable; CheckAppsRotation installs a fresh action before each delayed
        /// post.
        /// </summary>
        private WeakHandler checkAppsRotationHandler;
        private DefaultLauncherManager defaultLauncherManager;
        /// <summary>
        /// Set once in Dispose; DispatchDraw, the rotation callback and the notification handler
        /// return early after it.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Dots in desktop-id order, so index i is the dot of page i.
        /// </summary>
        private List<ImageView> dotsIndicatorsList;

        /// <summary>
        /// Static, so every DesktopView instance shares it; OnPageSelected sets it and Initialize
        /// resets it to 0.
        /// </summary>
        public static int ActiveDesktopId { get; private set; }

        /// <summary>
        /// Count of desktop pages the pager exposes; it can be lower than viewPages.Count after
        /// empty trailing desktops are dropped.
        /// </summary>
        private int TotalDesktopCount
        {
            get
            {
                return totalDesktopCount;
            }
            set
            {
                // Stored first, because PopulatePagerDocIndicators and the adapter's Count both
                // read the new value through the getter.
                this.totalDesktopCount = value;
                PopulatePagerDocIndicators();
                // Notifying the adapter makes the pager read Count again, so pages appear or
                // disappear with the new total.
                this.pagerAdapter?.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Decides which of the two visible desktops new apps and the Personalize window go to in
        /// split view.
        /// </summary>
        public bool WasLeftDesktopTouchedLast { get; private set; }

        public DesktopAppControl MovingAppControl { get; set; }

        /// <summary>
        /// True while the periodic loop is scheduled; cleared when the activity stops so that
        /// ActivityStarted restarts it only once.
        /// </summary>
        public bool RecurringCallbackRunning { get; private set; }

        private MainActivity MainActivity { get; set; }

        /// <summary>
        /// Each public constructor inflates the desktop layout into this view; Initialize still has
        /// to be called before the view is used.
        /// </summary>
        public DesktopView(Context context) : base(context)
        {
            DrawViews(context);
        }

        public DesktopView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public DesktopView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Used by the Java bridge to wrap an existing native instance; nothing is inflated on this
        /// path.
        /// </summary>
        protected DesktopView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        /// <summary>
        /// Needs the view's context to be MainActivity, because the context is cast to it and every
        /// later step reads its services and settings. Any exception is logged and leaves the view
        /// only partly set up.
        /// </summary>
        public void Initialize()
        {
            try
            {
                this.MainActivity = (MainActivity)this.Context;
                Log.Info(TAG, $"Inside Initialize");

                // Reset because the static id can still hold the page of an earlier instance.
                DesktopView.ActiveDesktopId = 0;
                splitDesktopView = this.MainActivity.LauncherSettings.SplitDesktopView;
                desktopCountsOnTheScreen = this.MainActivity.LauncherSettings.DesktopCountsOnTheScreen;

                // Subscribes every handler; Dispose detaches the same set through this method with
                // false.
                RegisterOrUnregisterEvents(true);
                DoThingsOnStartupOfApp();

                // Must exist before the first RecurringCallback call, which returns at once while
                // handler is null.
                handler = new WeakHandler(() =>
                {
                    RecurringCallback();
                });

                checkAppsRotationHandler = new WeakHandler(null);

                // For a new view the flag is false, so the loop starts here; ActivityStarted
                // restarts it after a stop.
                if (!RecurringCallbackRunning)
                {
                    RecurringCallback();
                }

                // The background is applied here while AskedQuestionAboutLauncherChange is false
                // or when a plain colour is chosen; otherwise RefreshWallPaperIfItIsTime and
                // OnDesktopBackgroundChanged apply it.
                if (!this.MainActivity.LocalStorageService.AskedQuestionAboutLauncherChange ||
                    this.MainActivity.LauncherSettings.DesktopBackgroundType == DesktopBackgroundType.Color)
                {
                    _ = SetDesktopBackgroundAsync();
                }

                // The pager comes from the layout inflated by the constructor and is initialized
                // before InflateAllApps attaches the adapter and the listener.
                viewPager = FindViewById<LauncherViewPager>(Resource.Id.pagerdesktop);
                viewPager.Initialize(this.MainActivity, this);

                InflateAllApps();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"Initialize. Exception: {ex}");
            }
        }

        /// <summary>The start-up update check; when the launcher is older than the published version, the update dialog is shown.</summary>
        private async Task CheckIfLauncherRequiresUpdateAsync()
        {
            // Awaited so that the update flow starts only after the check has finished.
            await this.MainActivity.GooglePlayCoreService.CheckIfLauncherRequiresUpdateAsync();
            // Null-conditional because Dispose clears MainActivity, which can happen while the
            // check is still pending.
            this.MainActivity?.GooglePlayCoreService?.LaunchAppUpdateFlow();
        }

        /// <summary>
        /// Start-up side effects run once from Initialize; failures are logged so they cannot stop
        /// the desktop from loading.
        /// </summary>
        private void DoThingsOnStartupOfApp()
        {
            try
            {
                LauncherSettings launcherSettings = this.MainActivity.LauncherSettings;
                this.defaultLauncherManager = new DefaultLauncherManager(this.MainActivity);
                this.defaultLauncherManager.MakeThisLauncherDefault();

                // The returned task is discarded: the check runs in the background and its
                // exceptions are not observed here.
                _ = this.CheckIfLauncherRequiresUpdateAsync();

                launcherSettings.UpdateColorSchemeChangedBeforeRestartSetting(false);

                // This call to 'SetThemeColorAsPrimaryColorOfWallpaperAsync' doesn't need to be awaited, so just keep running it in background.
                if (launcherSettings.DesktopBackgroundType != DesktopBackgroundType.Color && launcherSettings.TakeWallpaperTheme)
                {
                    _ = this.MainActivity.WinXWallpaperService.SetThemeColorAsPrimaryColorOfWallpaperAsync();
                }

                this.MainActivity.GooglePlayCoreService.LaunchReview();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DoThingsOnStartupOfApp. Exception: {ex}");
            }
        }

        /// <summary>
        /// Builds the pager and every stored top-level app. The dot layout, the adapter and
        /// appViewList must exist before the first GetOrCreatePage, because raising
        /// TotalDesktopCount adds dots and notifies the adapter.
        /// </summary>
        private void InflateAllApps()
        {
            pagerDotIndicatorLayout = FindViewById<LinearLayout>(Resource.Id.pagerdotindicator);

            SetpagerDotIndicatorMargins();

            viewPager.AddOnPageChangeListener(this);
            this.pagerAdapter = new DesktopPagerAdapter();
            viewPager.Adapter = this.pagerAdapter;

            this.appViewList = new List<DesktopAppControl>();

            // Sorted highest desktop id first, so the first inflated app makes GetOrCreatePage
            // create every page up to that id in one pass.
            IOrderedEnumerable<DesktopApp> desktopApps = this.MainActivity.AppService.GetDesktopApps().OrderByDescending(t => t.DesktopId);

            // Ensures one page per on-screen slot even when there are no apps; with two desktops
            // on screen this creates ids 0 and 1.
            GetOrCreatePage(desktopCountsOnTheScreen - 1);

            foreach (DesktopApp desktopApp in desktopApps)
            {
                // Apps with a ParentId belong inside folders and are not drawn on the pages.
                if (string.IsNullOrEmpty(desktopApp.ParentId))
                {
                    InflateNewDesktopApp(desktopApp, false);
                }
            }

            // Forced, because each InflateNewDesktopApp call moved the pager to its app's desktop;
            // this returns the pager to the configured default.
            GoToDesktop(this.MainActivity.LauncherSettings.DefaultDesktop, true);
        }

        /// <summary>
        /// Attaches or detaches the same set of handlers. Exceptions are swallowed, so a failure
        /// part-way leaves only the earlier handlers changed. Nothing happens while MainActivity is
        /// null, as after Dispose.
        /// </summary>
        private void RegisterOrUnregisterEvents(bool register)
        {
            try
            {
                if (this.MainActivity != null)
                {
                    if (register)
                    {
                        this.MainActivity.ActivityStarted += MainActivity_ActivityStarted;
                        this.MainActivity.ActivityStopped += MainActivity_ActivityStopped;
                        this.MainActivity.NavigationBarVisibilityChanged += MainActivity_NavigationBarVisibilityChanged;
                        this.MainActivity.AppService.DesktopAppsAddedAsync += OnDesktopAppsAddedAsync;
                        this.MainActivity.AppService.DesktopAppChangedAsync += AppService_DesktopAppChangedAsync;
                        this.MainActivity.NotificationDataList.NotificationDataChangedAsync += NotificationDataList_NotificationDataChangedAsync;
                        this.MainActivity.AppService.RequestToHighlightDesktopApp += AppService_RequestToHighlightDesktopApp;
                        this.MainActivity.AppService.AppUninstalledBackgroundThread += AppService_AppUninstalled;
                        this.MainActivity.AppService.FolderSecurityChanged += AppService_FolderSecurityChanged;
                        this.MainActivity.AppService.DesktopAppsRemovedAsync += OnDesktopAppsRemovedAsync;
                        this.MainActivity.LauncherSettings.DesktopBackgroundChanged += OnDesktopBackgroundChanged;
                        this.MainActivity.LauncherSettings.HideTaskBarSettingChanged += OnHideTaskBarSettingChanged;
                        this.MainActivity.LauncherSettings.CellsCountChanged += LauncherSettings_CellsCountChanged;
                        this.MainActivity.LauncherSettings.DesktopAppSizeChanged += LauncherSettings_DesktopAppSizeChanged;
                        this.MainActivity.LauncherSettings.HidePageMarkerSettingChanged += LauncherSettings_HidePageMarkerSettingChanged;
                        this.MainActivity.LauncherSettings.DesktopAppLabelSizeChanged += LauncherSettings_DesktopAppLabelSizeChanged;
                        this.MainActivity.LauncherSettings.KeepLabelAlwaysBelowIconSettingChanged += LauncherSettings_KeepLabelAlwaysBelowIconSettingChanged;
                        this.MainActivity.LauncherSettings.HideDesktopAppsLabelSettingChanged += LauncherSettings_HideDesktopAppsLabelSettingChanged;
                        this.MainActivity.LauncherSettings.HideDesktopFoldersLabelSettingChanged += LauncherSettings_HideDesktopFoldersLabelSettingChanged;
                        this.MainActivity.LauncherSettings.DarkAppLabelsSettingChanged += LauncherSettings_DarkAppLabelsSettingChanged;
                        this.MainActivity.LauncherSettings.ScreenInitialMarginChanged += LauncherSettings_ScreenInitialMarginChanged;
                        this.MainActivity.LauncherSettings.CurrentTaskbarPositionChanged += LauncherSettings_CurrentTaskbarPositionChanged;
                        this.MainActivity.DoubleClickOnHomeButton += MainActivity_DoubleClickOnHomeButton;
                        this.MainActivity.KeyboardService.DesktopLeftShiftRequested += KeyboardService_DesktopLeftShiftRequested;
                        this.MainActivity.KeyboardService.DesktopRightShiftRequested += KeyboardService_DesktopRightShiftRequested;
                        this.MainActivity.RecycleBinMappingData.RecycleBinFillStateChanged += RecycleBinMappingData_RecycleBinFillStateChanged;
                    }
                    else
                    {
                        this.MainActivity.ActivityStarted -= MainActivity_ActivityStarted;
                        this.MainActivity.ActivityStopped -= MainActivity_ActivityStopped;
                        this.MainActivity.NavigationBarVisibilityChanged -= MainActivity_NavigationBarVisibilityChanged;
                        this.MainActivity.AppService.DesktopAppsAddedAsync -= OnDesktopAppsAddedAsync;
                        this.MainActivity.AppService.DesktopAppChangedAsync -= AppService_DesktopAppChangedAsync;
                        this.MainActivity.NotificationDataList.NotificationDataChangedAsync -= NotificationDataList_NotificationDataChangedAsync;
                        this.MainActivity.AppService.RequestToHighlightDesktopApp -= AppService_RequestToHighlightDesktopApp;
                        this.MainActivity.AppService.AppUninstalledBackgroundThread -= AppService_AppUninstalled;
                        this.MainActivity.AppService.FolderSecurityChanged -= AppService_FolderSecurityChanged;
                        this.MainActivity.AppService.DesktopAppsRemovedAsync -= OnDesktopAppsRemovedAsync;
                        this.MainActivity.LauncherSettings.DesktopBackgroundChanged -= OnDesktopBackgroundChanged;
                        this.MainActivity.LauncherSettings.HideTaskBarSettingChanged -= OnHideTaskBarSettingChanged;
                        this.MainActivity.LauncherSettings.CellsCountChanged -= LauncherSettings_CellsCountChanged;
                        this.MainActivity.LauncherSettings.DesktopAppSizeChanged -= LauncherSettings_DesktopAppSizeChanged;
                        this.MainActivity.LauncherSettings.HidePageMarkerSettingChanged -= LauncherSettings_HidePageMarkerSettingChanged;
                        this.MainActivity.LauncherSettings.DesktopAppLabelSizeChanged -= LauncherSettings_DesktopAppLabelSizeChanged;
                        this.MainActivity.LauncherSettings.ScreenInitialMarginChanged -= LauncherSettings_ScreenInitialMarginChanged;
                        this.MainActivity.LauncherSettings.CurrentTaskbarPositionChanged -= LauncherSettings_CurrentTaskbarPositionChanged;
                        this.MainActivity.LauncherSettings.KeepLabelAlwaysBelowIconSettingChanged -= LauncherSettings_KeepLabelAlwaysBelowIconSettingChanged;
                        this.MainActivity.LauncherSettings.HideDesktopAppsLabelSettingChanged -= LauncherSettings_HideDesktopAppsLabelSettingChanged;
                        this.MainActivity.LauncherSettings.HideDesktopFoldersLabelSettingChanged -= LauncherSettings_HideDesktopFoldersLabelSettingChanged;
                        this.MainActivity.LauncherSettings.DarkAppLabelsSettingChanged -= LauncherSettings_DarkAppLabelsSettingChanged;
                        this.MainActivity.DoubleClickOnHomeButton -= MainActivity_DoubleClickOnHomeButton;
                        this.MainActivity.KeyboardService.DesktopLeftShiftRequested -= KeyboardService_DesktopLeftShiftRequested;
                        this.MainActivity.KeyboardService.DesktopRightShiftRequested -= KeyboardService_DesktopRightShiftRequested;
                        this.MainActivity.RecycleBinMappingData.RecycleBinFillStateChanged -= RecycleBinMappingData_RecycleBinFillStateChanged;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A change in navigation bar visibility need not change both dimensions, so a forced
        /// rotation pass (the default) is requested.
        /// </summary>
        private void MainActivity_NavigationBarVisibilityChanged(object sender, EventArgs e)
        {
            CheckAppsRotation();
        }

        /// <summary>
        /// Showing, hiding or moving the marker row only needs its visibility and margins
        /// reapplied.
        /// </summary>
        private void LauncherSettings_HidePageMarkerSettingChanged(object sender, EventArgs e)
        {
            SetpagerDotIndicatorMargins();
        }

        private void LauncherSettings_CurrentTaskbarPositionChanged(object sender, EventArgs e)
        {
            CheckAppsRotation();
        }

        /// <summary>
        /// The initial margin feeds the shared desktop paddings, which ChangeOrientationOfAllApps
        /// recomputes.
        /// </summary>
        private void LauncherSettings_ScreenInitialMarginChanged(object sender, EventArgs e)
        {
            ChangeOrientationOfAllApps();
        }

        private void LauncherSettings_KeepLabelAlwaysBelowIconSettingChanged(object sender, EventArgs e)
        {
            ChangeOrientationOfAllApps();
        }

        /// <summary>
        /// Restarts the periodic loop that MainActivity_ActivityStopped cancelled.
        /// </summary>
        private void MainActivity_ActivityStarted(object sender, EventArgs e)
        {
            if (!RecurringCallbackRunning)
            {
                RecurringCallback();
            }
        }

        /// <summary>
        /// Grows or shrinks the dot row to TotalDesktopCount, working only at the end so existing
        /// dots keep their indices. Going from 2 to 4 adds dots 2 and 3; going from 4 to 2 removes
        /// dot 3, then dot 2.
        /// </summary>
        private void PopulatePagerDocIndicators()
        {
            // Created lazily, because the first TotalDesktopCount change can arrive before
            // anything else has touched the list.
            this.dotsIndicatorsList ??= new List<ImageView>();

            int currentCountOfDotIndicators = this.dotsIndicatorsList.Count;

            if (this.TotalDesktopCount == currentCountOfDotIndicators)
            {
                return;
            }

            if (this.TotalDesktopCount > currentCountOfDotIndicators)
            {
                for (int i = currentCountOfDotIndicators; i < TotalDesktopCount; i++)
                {
                    ImageView dotIndicator = new ImageView(this.MainActivity);
                    // Each dot is a square with WideMargin on both sides.
                    LinearLayout.LayoutParams layoutParameters = new LinearLayout.LayoutParams(this.MainActivity.DeviceConstants.WideMargin, this.MainActivity.DeviceConstants.WideMargin);
                    pagerDotIndicatorLayout.AddView(dotIndicator, layoutParameters);
                    this.dotsIndicatorsList.Add(dotIndicator);
                }
            }
            else
            {
                // Counts down so that RemoveViewAt and RemoveAt keep matching indices in the
                // layout and in the list.
                for (int i = currentCountOfDotIndicators - 1; i >= this.TotalDesktopCount; i--)
                {
                    this.pagerDotIndicatorLayout.RemoveViewAt(i);
                    this.dotsIndicatorsList[i]?.Dispose();
                    this.dotsIndicatorsList.RemoveAt(i);
                }
            }

            // New dots have no image until this call colours them.
            UpdateDotIndicatorsColors();
        }

        /// <summary>
        /// Colours each dot by whether its desktop is on screen: green with dark labels or red
        /// otherwise for visible pages, white for the rest. Exceptions are swallowed.
        /// </summary>
        private void UpdateDotIndicatorsColors()
        {
            try
            {
                // In split view this holds two ids, so two dots get the visible colour.
                HashSet<int> visibleDesktops = GetVisibleDesktops();

                for (int i = 0; i < this.TotalDesktopCount; i++)
                {
                    int indicatorImageResource = 0;

                    if (visibleDesktops.Contains(i))
                    {
                        indicatorImageResource = this.MainActivity.LauncherSettings.DarkAppLabels
                            ? Resource.Drawable.greendotindicator
                            : Resource.Drawable.reddotindicator;
                    }
                    else
                    {
                        indicatorImageResource = Resource.Drawable.whitedotindicator;
                    }

                    this.dotsIndicatorsList[i].SetImageDrawable(ContextCompat.GetDrawable(this.MainActivity.ApplicationContext, indicatorImageResource));
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hides or shows the dot row by HidePageMarker and, when shown, keeps it clear of the
        /// taskbar. With WideMargin 16 and a 48-pixel bottom taskbar, the bottom margin is 16 + 48
        /// = 64 and the sides stay at 16.
        /// </summary>
        private void SetpagerDotIndicatorMargins()
        {
            LauncherSettings launcherSettings = this.MainActivity.LauncherSettings;
            this.pagerDotIndicatorLayout.Visibility = launcherSettings.HidePageMarker ? ViewStates.Gone : ViewStates.Visible;

            if (!launcherSettings.HidePageMarker)
            {
                RelativeLayout.LayoutParams relativeLayoutParams = (RelativeLayout.LayoutParams)pagerDotIndicatorLayout.LayoutParameters;

                int horizontalPadding = this.MainActivity.DeviceConstants.WideMargin;
                // GetTaskbarThickness returns 0 while the taskbar is hidden, so the extra offset
                // goes away with it.
                int verticalPadding = horizontalPadding + this.GetTaskbarThickness();

                if (launcherSettings.CurrentTaskbarPosition == TaskbarPosition.Bottom)
                {
                    relativeLayoutParams.SetMargins(horizontalPadding, 0, horizontalPadding, verticalPadding);
                }
                else if (launcherSettings.CurrentTaskbarPosition == TaskbarPosition.RightVertical)
                {
                    // A vertical taskbar on the right pushes the row in from the right edge
                    // instead of up from the bottom.
                    relativeLayoutParams.SetMargins(horizontalPadding, 0, verticalPadding, horizontalPadding);
                }
                else
                {
                    // Top and left-vertical taskbars leave the bottom row alone, so only the plain
                    // margin is used there.
                    relativeLayoutParams.SetMargins(horizontalPadding, 0, horizontalPadding, horizontalPadding);
                }

                pagerDotIndicatorLayout.LayoutParameters = relativeLayoutParams;
            }
        }

        /// <summary>
        /// Returns the desktop ids on screen. With splitDesktopView and 3 pages: active 2 is the
        /// last page, giving {1, 2}; active 0 gives {0, 1}; a single page gives only {0}.
        /// </summary>
        private HashSet<int> GetVisibleDesktops()
        {
            if (splitDesktopView)
            {
                if (IsActiveDesktopOnRightSide())
                {
                    return new HashSet<int> { DesktopView.ActiveDesktopId - 1, DesktopView.ActiveDesktopId };
                }
                else
                {
                    return this.TotalDesktopCount != 1
                        ? new HashSet<int> { DesktopView.ActiveDesktopId, DesktopView.ActiveDesktopId + 1 }
                        : new HashSet<int> { DesktopView.ActiveDesktopId };
                }
            }

            return new HashSet<int> { DesktopView.ActiveDesktopId };
        }

        /// <summary>
        /// Stops the periodic loop while the activity is in the background; clearing the flag lets
        /// ActivityStarted restart it.
        /// </summary>
        private void MainActivity_ActivityStopped(object sender, EventArgs e)
        {
            if (handler == null)
                return;

            handler.RemoveCallbacks(false);
            RecurringCallbackRunning = false;
        }

        /// <summary>
        /// The dark-labels setting also decides the marker and dot colours, so all three are
        /// refreshed together.
        /// </summary>
        private void LauncherSettings_DarkAppLabelsSettingChanged(object sender, EventArgs e)
        {
            bool darkAppLabelsSettingIsActive = this.MainActivity.LauncherSettings.DarkAppLabels;

            foreach (DesktopAppControl app in appViewList)
            {
                app.ChangeLabelColor(darkAppLabelsSettingIsActive);
            }

            //grid marks color
            ChangeMarksViewColor(darkAppLabelsSettingIsActive ? Color.Black : Color.White);

            //dots indicator color
            UpdateDotIndicatorsColors();
        }

        /// <summary>
        /// The recycle bin is a desktop item keyed by its folder path, and its icon follows the
        /// bin's fill state.
        /// </summary>
        private void RecycleBinMappingData_RecycleBinFillStateChanged(object sender, EventArgs e)
        {
            DesktopAppControl desktopAppControl = AppServiceBase.FindUniqueItem(appViewList, new AppUniqueInfo(this.MainActivity.MemoryService.RecycleBinFolderPath));
            desktopAppControl?.SetIconResource(this.MainActivity.RecycleBinMappingData.RecycleBinIconResource);
        }

        /// <summary>
        /// Only a top-level control is updated; nothing happens if the folder is not on a page.
        /// </summary>
        private void AppService_FolderSecurityChanged(object sender, FolderSecurityEventArgs e)
        {
            DesktopAppControl desktopAppControl = this.FindUniqueDesktopAppControl(new AppUniqueInfo(e.PackageName));
            if (desktopAppControl != null)
            {
                desktopAppControl.IsSecure = e.IsSecure;
            }
        }

        /// <summary>
        /// Raised through AppUninstalledBackgroundThread; the reconcile step posts its view changes
        /// with RunOnUiThread.
        /// </summary>
        private void AppService_AppUninstalled(object sender, AppPackageEventArgs e)
        {
            ReconcileAppsOnPotentialUninstall(e.PackageName);
        }

        /// <summary>
        /// Removes every desktop control for a package that is no longer among the installed apps.
        /// Exceptions in the method are swallowed, and the UI part logs its own.
        /// </summary>
        private void ReconcileAppsOnPotentialUninstall(string packageName)
        {
            try
            {
                // With nothing on the desktop there is nothing to reconcile, so the installed-app
                // query is skipped.
                if (appViewList.Count > 0)
                {
                    // The controls are removed only when the package is absent from the full
                    // installed list.
                    bool doesPackageExistAsInstalledApp = this.MainActivity.AppService.GetAllInstalledApps().Any(t => t.PackageName == packageName);
                    if (!doesPackageExistAsInstalledApp)
                    {
                        // The app is not installed anymore. Likely uninstalled.
                        // Remove the desktop control from local storage and update the view.
                        // The package counts only as a whole name (as in "pkg:10", "pkg||||id" or a shortcut's intent), not inside a longer one.
                        IEnumerable<DesktopAppControl> appUniqueInfoListToClean = appViewList.Where(t => Regex.IsMatch(t.PackageName, $@"(?<![\w.]){Regex.Escape(packageName)}(?![\w.])")).ToList();
                        // With packageName "com.a", the pattern matches "com.a:10" and
                        // "com.a||||x" but not "com.ab" or "com.a.b", because the neighbouring
                        // character there is a letter, digit, underscore or dot. ToList fixes the
                        // matched controls before the UI-thread callback runs.
                        int count = appUniqueInfoListToClean.Count();
                        if (count > 0) // at least main desktop app, including uninstalled shortcuts, and likely some held within a folder.
                        {
                            // View changes must happen on the UI thread; the list is already
                            // built, so later edits to appViewList do not change which controls
                            // are removed.
                            this.MainActivity.RunOnUiThread(() =>
                            {
                                try
                                {
                                    // Storage is cleared first, then the views are removed through
                                    // the same path as the DesktopAppsRemovedAsync event.
                                    this.MainActivity.AppService.RemoveAppsFromDesktopView(appUniqueInfoListToClean);
                                    _ = this.OnDesktopAppsRemovedAsync(null, new AppUniqueInfoListEventArgs(appUniqueInfoListToClean));
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(TAG, $"ReconcileAppsOnPotentialUninstall. Exception: {ex}");
                                }
                            });
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only the left shift checks a bound here; the right shift passes ActiveDesktopId + 1
        /// straight to GoToDesktop.
        /// </summary>
        private void KeyboardService_DesktopRightShiftRequested(object sender, EventArgs e)
        {
            this.GoToDesktop(DesktopView.ActiveDesktopId + 1);
        }

        private void KeyboardService_DesktopLeftShiftRequested(object sender, EventArgs e)
        {
            if (DesktopView.ActiveDesktopId > 0)
            {
                this.GoToDesktop(DesktopView.ActiveDesktopId - 1);
            }
        }

        /// <summary>
        /// Moves to the desktop holding the app without forcing, so in split view nothing scrolls
        /// when that page is already on screen, then shakes the control if the animation is loaded.
        /// </summary>
        private void AppService_RequestToHighlightDesktopApp(object sender, AppUniqueInfoEventArgs e)
        {
            DesktopAppControl desktopAppControl = this.FindUniqueDesktopAppControl(e.AppUniqueInfo);
            if (desktopAppControl != null)
            {
                this.GoToDesktop(desktopAppControl.DesktopId);

                if (this.MainActivity.ShakeAnimation != null)
                {
                    desktopAppControl.StartAnimation(this.MainActivity.ShakeAnimation);
                }
            }
        }

        /// <summary>
        /// Folders and other apps have separate label settings; each of the two handlers touches
        /// only its own kind, split by FileExplorerService.IsFolder.
        /// </summary>
        private void LauncherSettings_HideDesktopFoldersLabelSettingChanged(object sender, EventArgs e)
        {
            bool showDesktopFoldersLabel = !this.MainActivity.LauncherSettings.HideDesktopFoldersLabel;
            foreach (DesktopAppControl app in appViewList)
            {
                if (FileExplorerService.IsFolder(app.AppType))
                {
                    app.UpdateLabelVisibility(showDesktopFoldersLabel);
                }
            }
        }

        private void LauncherSettings_HideDesktopAppsLabelSettingChanged(object sender, EventArgs e)
        {
            bool showDesktopAppsLabel = !this.MainActivity.LauncherSettings.HideDesktopAppsLabel;
            foreach (DesktopAppControl app in appViewList)
            {
                if (!FileExplorerService.IsFolder(app.AppType))
                {
                    app.UpdateLabelVisibility(showDesktopAppsLabel);
                }
            }
        }

        private void LauncherSettings_DesktopAppLabelSizeChanged(object sender, EventArgs e)
        {
            int desktopAppLabelSize = this.MainActivity.LauncherSettings.DesktopAppLabelSize;
            foreach (DesktopAppControl app in appViewList)
            {
                app.SetAppLabelSize(desktopAppLabelSize);
            }
        }

        private void LauncherSettings_DesktopAppSizeChanged(object sender, EventArgs e)
        {
            int desktopAppSize = this.MainActivity.LauncherSettings.DesktopAppSize;
            foreach (DesktopAppControl app in appViewList)
            {
                app.SetAppSize(desktopAppSize);
            }
        }

        /// <summary>
        /// Clamped so a default beyond the current pages lands on the last one: DefaultDesktop 5
        /// with 3 pages gives 2. Forced, so it also scrolls when that page is already on screen in
        /// split view.
        /// </summary>
        private void MainActivity_DoubleClickOnHomeButton(object sender, EventArgs e)
        {
            int homeDesktopId = Math.Min(this.MainActivity.LauncherSettings.DefaultDesktop, this.TotalDesktopCount - 1);
            this.GoToDesktop(homeDesktopId, true);
        }

        /// <summary>
        /// Updates badge counts for the packages named in the event, and returns at once after
        /// Dispose.
        /// </summary>
        private async Task NotificationDataList_NotificationDataChangedAsync(object sender, AppPackageListEventArgs e)
        {
            if (this.isDisposed)
            {
                return;
            }

            // Task.Delay(0) returns an already completed task, so the method carries on without
            // yielding.
            await Task.Delay(0);

            try
            {
                // The controls are looked up here by package only; each badge is set later on the
                // UI thread.
                e.PackageNames.ForEach(t =>
                {
                    DesktopAppControl controlView = this.FindUniqueDesktopAppControl(new AppUniqueInfo(t));

                    if (controlView != null)
                    {
                        this.MainActivity.RunOnUiThread(() =>
                        {
                            try
                            {
                                // The count is read inside the UI callback, so it reflects the
                                // data at the time the callback runs.
                                controlView.BadgeCount = this.MainActivity.NotificationDataList.GetBadgeCount(t, false);
                            }
                            catch (Exception ex)
                            {
                                Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync. Exception: {ex}");
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync. Exception2: {ex}");
            }
        }

        /// <summary>
        /// The single lookup used across the class; the match rules are those of
        /// AppServiceBase.FindUniqueItem.
        /// </summary>
        private DesktopAppControl FindUniqueDesktopAppControl(IAppUniqueInfo appUniqueInfo)
        {
            return AppServiceBase.FindUniqueItem(this.appViewList, appUniqueInfo);
        }

        /// <summary>
        /// Handles AppService removals; the uninstall reconcile step also calls it directly with a
        /// null sender.
        /// </summary>
        private async Task OnDesktopAppsRemovedAsync(object sender, AppUniqueInfoListEventArgs e)
        {
            await this.RemoveDesktopApps(e.AppUniqueInfoList);
        }

        /// <summary>
        /// For each entry, removes one matching control from its page, then drops every list entry
        /// with the same package and, when a Name is given, the same name. An entry with an empty
        /// Name therefore clears every control of that package from appViewList.
        /// </summary>
        private async Task RemoveDesktopApps(IEnumerable<IAppUniqueInfo> appUniqueInfoList)
        {
            foreach (IAppUniqueInfo appUniqueInfo in appUniqueInfoList)
            {
                DesktopAppControl desktopAppView = FindUniqueDesktopAppControl(appUniqueInfo);
                RemoveAppControlVisuallyFromDesktop(desktopAppView, true);

                //remove the old ones from the list
                this.appViewList.RemoveAll(t => t.PackageName == appUniqueInfo.PackageName && (string.IsNullOrEmpty(appUniqueInfo.Name) || t.Name == appUniqueInfo.Name));
            }

            // Trailing empty desktops are trimmed only after this delay, once every entry in the
            // batch has been removed.
            await Task.Delay(BaseConstants.DESKTOPVIEW_DESKTOP_DELETE_DELAY_MS);

            /*
             * Removing apps, re-adding may potentially result in an empty desktop.
             * There could also be other scenarios too, and also perhaps in the past.
             * Run this method, once a while, during certain events and actions. 
             */
            DeleteAllEmptyDesktopsFromTheEnd();
        }

        /// <summary>
        /// Takes a control off its page and disposes it. For a widget with deleteWidgetId true, the
        /// widget id found from the package name is also freed. A null control is ignored.
        /// </summary>
        private void RemoveAppControlVisuallyFromDesktop(DesktopAppControl desktopAppView, bool deleteWidgetId)
        {
            if (desktopAppView != null)
            {
                if (desktopAppView.AppType == AppType.Widget)
                {
                    if (deleteWidgetId)
                    {
                        int widgetId = this.MainActivity.AppWidgetHost.GetWidgetIdFromPackageName(desktopAppView.PackageName);
                        this.MainActivity.AppWidgetHost.DeleteAppWidgetId(widgetId);
                    }

                    // The widget host view is detached from the control before the control leaves
                    // the page and is disposed.
                    desktopAppView.RemoveView(desktopAppView.WidgetHostView);
                }

                // viewPages is indexed by the control's DesktopId, so that id must still be within
                // the list here.
                this.viewPages[desktopAppView.DesktopId].RemoveView(desktopAppView);

                desktopAppView.Dispose();
            }
        }

        /// <summary>
        /// Reinitializes an existing control from the stored DesktopApp with the same identity;
        /// nothing happens when either one is missing.
        /// </summary>
        private async Task AppService_DesktopAppChangedAsync(object sender, AppUniqueInfoEventArgs e)
        {
            await Task.Delay(0);
            DesktopAppControl desktopAppView = FindUniqueDesktopAppControl(e.AppUniqueInfo);
            if (desktopAppView != null)
            {
                DesktopApp app = AppServiceBase.FindUniqueItem(this.MainActivity.AppService.GetDesktopApps(), e.AppUniqueInfo);
                if (app != null)
                {
                    desktopAppView.InitializeLight(app, true);
                }
            }
        }

        /// <summary>
        /// Wraps each incoming App as a DesktopApp on the desktop chosen by
        /// FindDesktopToAddNewAppTo, inflates it, then stores the whole batch in one call.
        /// </summary>
        private async Task OnDesktopAppsAddedAsync(object sender, AppListEventArgs e)
        {
            await Task.Delay(0);
            List<DesktopApp> newDesktopApps = new List<DesktopApp>();

            foreach (App app in e.Apps)
            {
                // GridX and GridY are not set here; InflateNewDesktopApp moves the app to the
                // first free cell when that spot is taken.
                DesktopApp desktopApp = new DesktopApp
                {
                    DesktopId = FindDesktopToAddNewAppTo(),
                    PackageName = app.PackageName,
                    Label = app.Label,
                    ParentId = e.ParentId,
                    Name = app.Name,
                    AppType = app.AppType,
                    SpanX = 0, // For Normal cell-sized icons.
                    SpanY = 0, // For Normal cell-sized icons.
                    ShortcutBitmap = app.ShortcutBitmap,
                    IconResource = app.IconResource,
                    LauncherActivityInfo = app.LauncherActivityInfo,
                    HasDynamicIcon = app.HasDynamicIcon,
                };

                // With a ParentId set, for apps added into a folder, InflateNewDesktopApp creates
                // no control, but the app is still stored below.
                InflateNewDesktopApp(desktopApp, false);
                newDesktopApps.Add(desktopApp);
            }

            this.MainActivity.AppService.AddDesktopAppsToLocalStorage(newDesktopApps);
        }

        /// <summary>
        /// Grid size and taskbar changes need a relayout even when the screen size is unchanged, so
        /// these handlers request a forced pass.
        /// </summary>
        private void LauncherSettings_CellsCountChanged(object sender, EventArgs e)
        {
            CheckAppsRotation();
        }

        private void OnHideTaskBarSettingChanged(object sender, EventArgs e)
        {
            CheckAppsRotation();
        }

        /// <summary>
        /// The returned task is discarded; wallpaper errors surface as toasts inside
        /// SetDesktopBackgroundAsync.
        /// </summary>
        private void OnDesktopBackgroundChanged(object sender, EventArgs e)
        {
            _ = this.SetDesktopBackgroundAsync();
        }

        /// <summary>
        /// Shows pending notifications and refreshes the wallpaper, then posts itself again through
        /// handler. It returns without scheduling once Dispose has cleared handler, and an
        /// exception skips the repost, since it is swallowed before PostDelayed.
        /// </summary>
        private void RecurringCallback()
        {
            try
            {
                if (handler == null)
                    return;

                RecurringCallbackRunning = true;

                this.DisplayNotificationsIfPending();
                this.RefreshWallPaperIfItIsTime();

                handler.PostDelayed(BaseConstants.DESKTOPVIEW_REFRESH_DURATION_MS); // Every four minutes.
            }
            catch
            {

            }
        }

        private void DisplayNotificationsIfPending()
        {
            // The returned task is not awaited, so this tick does not wait for it.
            this.MainActivity.NotificationSenderService.DisplayNotificationsIfPendingAsync("https://www.launcher.example/launcherNotifications.json");
        }

        /// <summary>
        /// Called on every loop tick; it changes the wallpaper only for the two automatic
        /// background types when they are due, and otherwise may reapply the theme colour.
        /// </summary>
        private void RefreshWallPaperIfItIsTime()
        {
            if (this.MainActivity == null)
                return;

            LauncherSettings launcherSettings = this.MainActivity.LauncherSettings;
            if (launcherSettings == null)
                return;


            if (launcherSettings.DesktopBackgroundType == DesktopBackgroundType.WinXWallpaper &&
                launcherSettings.StartSlideshow)
            {
                // Hours to milliseconds: 1000 * 60 * 60 = 3,600,000 per hour, so a 3-hour
                // slideshow gives 10,800,000.
                int slideshowDurationInMilliSeconds = 1000 * 60 * 60 * launcherSettings.SlideshowTimerHours;
                bool timePassedSinceLastWinXWallpaperChange =
                    !BaseUtilities.IsTimeWithinThreshold(launcherSettings.WinXWallpaperLastRefreshDateTimeInUtc, slideshowDurationInMilliSeconds, true);

                if (timePassedSinceLastWinXWallpaperChange)
                {
                    _ = this.SetDesktopBackgroundAsync();
                }
                else if (launcherSettings.TakeWallpaperTheme && launcherSettings.ThemeColorToChange)
                {
                    // When the wallpaper is not due but TakeWallpaperTheme and ThemeColorToChange
                    // are both set, the theme setting is pushed again with true.
                    launcherSettings.UpdateTakeWallpaperThemeSetting(true);
                }
            }
            else if (launcherSettings.DesktopBackgroundType == DesktopBackgroundType.BingWallPaper &&
                launcherSettings.ChangeBingWallpaperDaily)
            {
                // 5 * 60 * 1000 = 300,000 ms, the threshold checked against
                // BingWallpaperToChangeAtDateTimeUtc.
                const int desktopChangeThresholdMilliseconds = 5 * 60 * 1000;
                bool isTimeToChangeWallpaperFromBing =
                    !BaseUtilities.IsTimeWithinThreshold(launcherSettings.BingWallpaperToChangeAtDateTimeUtc, desktopChangeThresholdMilliseconds, true);

                if (isTimeToChangeWallpaperFromBing)
                {
                    _ = this.SetDesktopBackgroundAsync();
                }
                else if (launcherSettings.TakeWallpaperTheme && launcherSettings.ThemeColorToChange)
                {
                    launcherSettings.UpdateTakeWallpaperThemeSetting(true);
                }
            }
        }

        /// <summary>
        /// Applies the background type chosen in settings. Every wallpaper type first calls
        /// SetBackgroundAsColor with true, the Color type calls it with false, and a failed
        /// wallpaper update shows a toast.
        /// </summary>
        private async Task SetDesktopBackgroundAsync()
        {
            LauncherSettings launcherSettings = this.MainActivity.LauncherSettings;

            switch (launcherSettings.DesktopBackgroundType)
            {
                case DesktopBackgroundType.WinXWallpaper:
                    this.SetBackgroundAsColor(true);

                    int wallpaperIndex;
                    if (launcherSettings.StartSlideshow)
                    {
                        // The slideshow moves one image forward and wraps: with 10 drawables,
                        // index 9 becomes (9 + 1) % 10 = 0.
                        wallpaperIndex = (launcherSettings.WinXWallpaperIndex + 1) % Data.Settings.PersonalizeSettingsData.WallPaperDrawables.Count;
                    }
                    else
                    {
                        // Without the slideshow, the stored index is applied again unchanged.
                        wallpaperIndex = launcherSettings.WinXWallpaperIndex;
                    }

                    bool successfullySetWinXWallpaper =
                        await this.MainActivity.WinXWallpaperService.SetWinXWallpaperAsync(wallpaperIndex);

                    if (!successfullySetWinXWallpaper)
                    {
                        BaseUtilities.ShowToast(this.MainActivity, Resource.String.winx_wallpaper_update_unsuccessful, ToastLength.Long);
                    }

                    break;
                case DesktopBackgroundType.SystemWallpaper:
                    this.SetBackgroundAsColor(true);
                    // For the system wallpaper, only the theme colour is derived from it.
                    await this.MainActivity.WinXWallpaperService.SetThemeColorAsPrimaryColorOfWallpaperAsync();
                    break;
                case DesktopBackgroundType.BingWallPaper:
                    this.SetBackgroundAsColor(true);
                    bool successfullyUpdatedWallpaperToBingWallpaper =
                        await this.MainActivity.WinXWallpaperService.SetWallpaperFromBingAsync();

                    if (!successfullyUpdatedWallpaperToBingWallpaper)
                    {
                        BaseUtilities.ShowToast(this.MainActivity, Resource.String.bing_wallpaper_update_unsuccessful, ToastLength.Long);
                    }
                    break;
                case DesktopBackgroundType.Color:
                    this.SetBackgroundAsColor(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hands this view to the wallpaper service, which applies or resets the colour on it.
        /// </summary>
        private void SetBackgroundAsColor(bool resetColorToTransparent = false)
        {
            this.MainActivity.WinXWallpaperService.SetBackgroundAsColor(this, resetColorToTransparent);
        }

        /// <summary>
        /// Shared by the public constructors: inflates the desktop layout into this view and starts
        /// an empty page list for GetOrCreatePage to fill.
        /// </summary>
        private void DrawViews(Context context)
        {
            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflater.Inflate(Resource.Layout.desktop, this);
            viewPages = new List<DesktopPageLayout>();
        }

        /// <summary>
        /// Drawing is skipped once the view is disposed, and draw errors are logged instead of
        /// being thrown.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            if (this.isDisposed)
                return;

            try
            {
                base.DispatchDraw(canvas);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DesktopView.DispatchDraw. Exception: {ex}");
            }

            // Requested on every draw without forcing; the queued callback ignores it unless both
            // width and height changed, so an ordinary redraw costs only one delayed post.
            this.CheckAppsRotation(false);
        }

        /// <summary>
        /// Creates and places the control for one top-level desktop app. persistToLocalStorage is
        /// switched on when spans are clamped or the validation fails, so storage follows the
        /// adjusted values.
        /// </summary>
        private void InflateNewDesktopApp(DesktopApp desktopApp, bool persistToLocalStorage)
        {
            if (desktopApp == null)
            {
                return;
            }

            try
            {
                // The DesktopApp itself serves as the unique info, so a control with the same
                // identity is found.
                DesktopAppControl existingApp = FindUniqueDesktopAppControl(desktopApp);

                // If the app is being re-added, remove from page and recreate.

                if (existingApp != null)
                {
                    // A known app that now carries a ParentId has moved into a folder, so only its
                    // desktop control is removed.
                    if (!string.IsNullOrEmpty(desktopApp.ParentId))
                    {
                        // silently remove the parentless desktop app from the desktop canvas as it has now been moved into a folder control.
                        _ = this.RemoveDesktopApps(appUniqueInfoList: new[] { desktopApp });
                    }
                    else
                    {
                        // A second top-level copy of the same app is refused with a toast.
                        BaseUtilities.ShowToast(this.MainActivity, Resource.String.app_widget_update_unsuccessful, ToastLength.Long);
                    }

                    return;
                }

                if (!string.IsNullOrEmpty(desktopApp.ParentId))
                {
                    // this is occurring for the background colors, applied to a folder, to fetch across launcher restart sessions.
                    // should not attempt to add the parent-less desktop folder app, to avoid duplicates.
                    return;
                }

                // Spans larger than the grid are clamped: with CellsCountX 4, a SpanX of 6 becomes
                // 4. A span of 0, used for normal icons, is never changed.
                if (this.MainActivity.LauncherSettings.CellsCountX < desktopApp.SpanX)
                {
                    desktopApp.SpanX = this.MainActivity.LauncherSettings.CellsCountX;
                    persistToLocalStorage = true;
                }

                if (this.MainActivity.LauncherSettings.CellsCountY < desktopApp.SpanY)
                {
                    desktopApp.SpanY = this.MainActivity.LauncherSettings.CellsCountY;
                    persistToLocalStorage = true;
                }

                DesktopAppControl newDesktopApp = new DesktopAppControl(this.MainActivity)
                {
                    DesktopViewReference = this
                };

                Android.Content.Res.Orientation orientation = BaseUtilities.GetCurrentScreenOrientation(this.MainActivity);
                // Landscape lays out icon and label side by side (Horizontal); portrait stacks
                // them (Vertical).
                newDesktopApp.Orientation = orientation == Android.Content.Res.Orientation.Landscape ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;

                newDesktopApp.Initialize(desktopApp, true);
                newDesktopApp.ChangeLabelColor(this.MainActivity.LauncherSettings.DarkAppLabels);

                if (FileExplorerService.IsFolder(newDesktopApp.AppType))
                {
                    newDesktopApp.UpdateLabelVisibility(!this.MainActivity.LauncherSettings.HideDesktopFoldersLabel);
                }
                else
                {
                    newDesktopApp.UpdateLabelVisibility(!this.MainActivity.LauncherSettings.HideDesktopAppsLabel);
                }

                newDesktopApp.SetAppSize(this.MainActivity.LauncherSettings.DesktopAppSize);
                newDesktopApp.SetAppLabelSize(this.MainActivity.LauncherSettings.DesktopAppLabelSize);

                bool validatedLocationAvailability = this.ValidateFreeGridSpaceForGivenApp(desktopApp); // Sets the available rectangular space, within the given desktop id.

                // On success the control takes the grid cell and desktop id from desktopApp, which
                // the validation may have moved to a later desktop or another cell.
                if (validatedLocationAvailability)
                {
                    newDesktopApp.GridX = desktopApp.GridX;
                    newDesktopApp.GridY = desktopApp.GridY;
                    newDesktopApp.DesktopId = desktopApp.DesktopId;
                }
                else
                {
                    persistToLocalStorage = true;
                }

                if (persistToLocalStorage)
                {
                    this.MainActivity.AppService.AddDesktopAppsToLocalStorage(new List<DesktopApp> { desktopApp });
                }

                // The recycle bin item is recognised by its folder path and gets the icon for the
                // current fill state.
                if (desktopApp.PackageName == this.MainActivity.MemoryService.RecycleBinFolderPath)
                {
                    newDesktopApp.SetIconResource(this.MainActivity.RecycleBinMappingData.RecycleBinIconResource);
                }

                // The page is created if needed and the view moves to it before the control is
                // listed; an exception before this point leaves the control out of appViewList and
                // shows a toast.
                this.GetOrCreatePage(desktopApp.DesktopId).AddView(newDesktopApp);
                this.GoToDesktop(desktopApp.DesktopId);
                appViewList.Add(newDesktopApp);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DesktopView.InflateNewDesktopApp. PackageName for inflating={desktopApp.PackageName}. Exception: {ex}");
                BaseUtilities.ShowToast(this.MainActivity, base.Context.GetString(Resource.String.app_inflate_general_failure), ToastLength.Long);
            }
        }

        /// <summary>
        /// Returns the page for desktopId, inflating missing pages in order so that each list index
        /// equals its PageIndex. With 2 pages, asking for id 4 creates pages 2, 3 and 4 and raises
        /// TotalDesktopCount to 5.
        /// </summary>
        private ViewGroup GetOrCreatePage(int desktopId)
        {
            LayoutInflater layoutInflater = (LayoutInflater)base.Context.GetSystemService(Context.LayoutInflaterService);

            while (this.viewPages.Count <= desktopId)
            {
                //create a new desktop page
                DesktopPageLayout desktopPageLayout = (DesktopPageLayout)layoutInflater.Inflate(Resource.Layout.desktoppage, null, false);
                viewPages.Add(desktopPageLayout);
                desktopPageLayout.PageIndex = viewPages.Count - 1;
            }

            // Kept apart from page creation because viewPages can already hold pages beyond a
            // count lowered by DeleteAllEmptyDesktopsFromTheEnd.
            if (desktopId >= this.TotalDesktopCount)
            {
                this.TotalDesktopCount = desktopId + 1;
            }

            return viewPages[desktopId];
        }

        /// <summary>
        /// Moves a control to another desktop when there is room. Returns false for a negative id,
        /// for the same id, when no room is found, or when a page operation throws. On success the
        /// control can land on a later desktop or another cell than asked, and trailing empty
        /// desktops are trimmed whenever the ids differ and no page operation threw.
        /// </summary>
        public bool TryUpdateAppDesktopId(DesktopAppControl baseDesktopAppView, int oldDesktopId, int newDesktopId, bool persistToStorage, bool incrementDesktopIdIfNeeded)
        {
            bool foundSpaceInTheDesktop = false;

            if (newDesktopId < 0)
            {
                return false;
            }

            if (newDesktopId != oldDesktopId)
            {
                // A probe record built from the control; it carries the control's identity, so the
                // free-space search does not count the control as blocking its own cells.
                DesktopApp desktopApp = new DesktopApp
                {
                    PackageName = baseDesktopAppView.PackageName,
                    Name = baseDesktopAppView.Name,
                    AppType = baseDesktopAppView.AppType,
                    GridX = baseDesktopAppView.GridX,
                    GridY = baseDesktopAppView.GridY,
                    SpanX = baseDesktopAppView.SpanX,
                    SpanY = baseDesktopAppView.SpanY,
                    DesktopId = newDesktopId,
                    HasDynamicIcon = baseDesktopAppView.HasDynamicIcon,
                };

                // incrementDesktopIdIfNeeded lets the search go on to later desktops; without it
                // only newDesktopId is searched.
                foundSpaceInTheDesktop = this.ValidateFreeGridSpaceForGivenApp(desktopApp, incrementDesktopIdIfNeeded);

                if (foundSpaceInTheDesktop)
                {
                    // The old page may be missing from viewPages, in which case there is nothing
                    // to detach.
                    if (viewPages.Count > oldDesktopId)
                    {
                        try
                        {
                            this.viewPages[oldDesktopId].RemoveView(baseDesktopAppView);
                        }
                        catch
                        {
                            return false;
                        }
                    }

                    // Read again because the search can have moved the probe to a later desktop.
                    newDesktopId = desktopApp.DesktopId;

                    try
                    {
                        this.GetOrCreatePage(newDesktopId).AddView(baseDesktopAppView);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(TAG, $"DesktopView.TryUpdateAppDesktopId. Exception: {ex}");
                        return false;
                    }

                    // The control's fields change only after it is on its new page, so a failed
                    // AddView leaves them at their old values.
                    baseDesktopAppView.DesktopId = desktopApp.DesktopId;
                    baseDesktopAppView.GridX = desktopApp.GridX;
                    baseDesktopAppView.GridY = desktopApp.GridY;

                    if (persistToStorage)
                    {
                        this.MainActivity.AppService.UpdateDesktopAppLocationToLocalStorage(
                            baseDesktopAppView.Label,
                            baseDesktopAppView,
                            baseDesktopAppView.GridX,
                            baseDesktopAppView.GridY,
                            baseDesktopAppView.SpanX,
                            baseDesktopAppView.SpanY,
                            baseDesktopAppView.DesktopId,
                            baseDesktopAppView.ParentId,
                            baseDesktopAppView.IsSecure);
                    }

                    this.MainActivity.AppService.HighlightDesktopApp(baseDesktopAppView);
                }

                this.DeleteAllEmptyDesktopsFromTheEnd();
            }

            return foundSpaceInTheDesktop;
        }

        /// <summary>
        /// Drops empty desktops from the end one at a time, never page 0 and never below
        /// desktopCountsOnTheScreen. With 5 desktops, 2 on screen and apps only on 0 and 1, ids 4,
        /// 3 and 2 are dropped in turn, leaving 2. Only TotalDesktopCount shrinks; the page layouts
        /// stay in viewPages.
        /// </summary>
        private void DeleteAllEmptyDesktopsFromTheEnd()
        {
            bool iterateDesktops = true;

            while (iterateDesktops)
            {
                iterateDesktops = false;
                int lastDesktopId = this.TotalDesktopCount - 1;

                if (lastDesktopId > 0 && !this.appViewList.Any(t => t.DesktopId == lastDesktopId) &&
                    lastDesktopId >= desktopCountsOnTheScreen)
                {
                    // Moves off the page before it leaves the pager's count.
                    if (DesktopView.ActiveDesktopId == lastDesktopId)
                    {
                        this.GoToDesktop(lastDesktopId - 1);
                    }

                    this.TotalDesktopCount--;
                    iterateDesktops = true;
                }
            }
        }

        /// <summary>
        /// Picks the desktop for new apps. Without split view it is the active one. In split view
        /// the last-touched side maps to an id: with pages 0 to 3 and active 3 (right side), left
        /// gives 2 and right gives 3; with active 1 (left side), left gives 1 and right gives 2.
        /// </summary>
        private int FindDesktopToAddNewAppTo()
        {
            bool isActiveDesktopOnRightSide = this.IsActiveDesktopOnRightSide();

            if (!splitDesktopView)
            {
                // Left Desktop is the only desktop
                return DesktopView.ActiveDesktopId;
            }
            else if (this.WasLeftDesktopTouchedLast)
            {
                return isActiveDesktopOnRightSide ? DesktopView.ActiveDesktopId - 1 : DesktopView.ActiveDesktopId;
            }
            else
            {
                // Right Desktop has been touched last
                return isActiveDesktopOnRightSide ? DesktopView.ActiveDesktopId : DesktopView.ActiveDesktopId + 1;
            }
        }

        /// <summary>
        /// True only in split view with more than one page when the active page is the last one;
        /// the visible pair is then the previous page plus the active one, with the active one on
        /// the right. With 3 pages, active 2 gives true and active 1 gives false.
        /// </summary>
        public bool IsActiveDesktopOnRightSide()
        {
            return this.splitDesktopView && DesktopView.ActiveDesktopId + 1 == TotalDesktopCount && this.TotalDesktopCount > 1;
        }

        /// <summary>
        /// A screen x below one desktop width counts as the left desktop: with GetDesktopWidth 950,
        /// x 400 is left and x 1200 is right.
        /// </summary>
        public void UpdateWhereUserTouchedLast(int rawXTouched)
        {
            this.WasLeftDesktopTouchedLast = rawXTouched < this.GetDesktopWidth();
        }

        /// <summary>
        /// Derives the touched side from the page index of a drop. When the active page is on the
        /// left, a drop on it gives true and any other page false; when it is on the right, a drop
        /// on it gives false and any other page true.
        /// </summary>
        internal void UpdateActiveDesktopForDragAndDrop(int pageIndex)
        {
            this.WasLeftDesktopTouchedLast = this.IsActiveDesktopOnRightSide() ^ (pageIndex == DesktopView.ActiveDesktopId);
        }

        /// <summary>
        /// Each call installs a fresh action and posts it after APP_ROTATION_DELAY_MS. A forced
        /// request stays forced through pendingForceRotate even when an unforced call, such as the
        /// one from DispatchDraw, replaces the action before it runs.
        /// </summary>
        private void CheckAppsRotation(bool forceRotate = true)
        {
            try
            {
                if (this.checkAppsRotationHandler != null)
                {
                    forceRotate |= this.pendingForceRotate;
                    this.pendingForceRotate = forceRotate;
                    Action action = () =>
                    {
                        // Cleared before the callback runs, so requests made afterwards start
                        // unforced again.
                        this.pendingForceRotate = false;
                        CheckAppsRotationCallback(forceRotate);
                    };
                    this.checkAppsRotationHandler.UpdateRunnable(action);
                    this.checkAppsRotationHandler.PostDelayed(BaseConstants.APP_ROTATION_DELAY_MS);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DesktopView.CheckAppsRotation. Exception: {ex}");
            }
        }

        /// <summary>
        /// An unforced call goes on only when width and height are both non-zero and both differ
        /// from the last pair, as when 1080x2000 becomes 2000x1080; a change in only one dimension
        /// is ignored. A forced call always goes on. Windows, app orientation and dot margins are
        /// then refreshed.
        /// </summary>
        private void CheckAppsRotationCallback(bool forceRotate)
        {
            try
            {
                if (this.isDisposed)
                {
                    return;
                }

                if (!forceRotate)
                {
                    int height = this.Height;
                    // The width compared is the per-desktop width, which already subtracts the
                    // left padding and a right taskbar.
                    int width = this.GetDesktopWidth();
                    if (height != 0 && height != this.lastHeight &&
                        width != 0 && width != this.lastWidth)
                    {
                        this.lastHeight = height;
                        this.lastWidth = width;
                    }
                    else
                    {
                        return;
                    }
                }

                //if orientation changed
                if (this.MainActivity != null)
                {
                    this.MainActivity.WindowsManagerBase.ReorientWindows();
                    this.ChangeOrientationOfAllApps();
                    this.SetpagerDotIndicatorMargins();
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DesktopView.CheckAppsRotationCallback. Exception: {ex}");
            }
        }

        /// <summary>
        /// Recomputes the shared desktop paddings and reorients every app. In landscape without
        /// KeepLabelAlwaysBelowIcon, ScreenInitialMargin goes on the left; otherwise it goes on
        /// top. With margin 40 and a 48-pixel top taskbar in portrait, top padding becomes 88 and
        /// left padding 0.
        /// </summary>
        private void ChangeOrientationOfAllApps()
        {
            Android.Content.Res.Orientation orientation = BaseUtilities.GetCurrentScreenOrientation(this.MainActivity);

            if (orientation == Android.Content.Res.Orientation.Landscape && !this.MainActivity.LauncherSettings.KeepLabelAlwaysBelowIcon)
            {
                // These are static values in BaseUtilities, read by the width, height and
                // grid-marker code.
                BaseUtilities.TopDesktopPadding = GetTopOffsetIncludingTaskbar();
                BaseUtilities.LeftDesktopPadding = this.MainActivity.LauncherSettings.ScreenInitialMargin + this.GetLeftOffsetIncludingTaskbar();
            }
            else
            {
                BaseUtilities.TopDesktopPadding = this.MainActivity.LauncherSettings.ScreenInitialMargin + this.GetTopOffsetIncludingTaskbar();
                BaseUtilities.LeftDesktopPadding = this.GetLeftOffsetIncludingTaskbar();
            }

            //grid marks clear
            ClearMarksViewList();

            //apps
            if (appViewList != null)
            {
                foreach (DesktopAppControl app in appViewList)
                {
                    app.ChangeOrientation(orientation);
                }
            }
        }

        /// <summary>
        /// Removes the markers from the view and sets the list to null, so the next
        /// ChangeGridMarksVisibility draws them again with the current padding and cell size. The
        /// views are removed here, not disposed.
        /// </summary>
        private void ClearMarksViewList()
        {
            if (gridMarksViewList != null)
            {
                foreach (CustomFontTextView textView in gridMarksViewList)
                {
                    this.RemoveView(textView);
                }

                gridMarksViewList = null;
            }
        }

        private void ChangeMarksViewColor(Color color)
        {
            if (gridMarksViewList != null)
            {
                foreach (CustomFontTextView textView in gridMarksViewList)
                {
                    textView.SetTextColor(color);
                }
            }
        }

        /// <summary>
        /// Width of one desktop column: (Width − LeftDesktopPadding) divided by the desktops on
        /// screen, minus the taskbar when it stands on the right. With Width 2000, padding 100 and
        /// 2 desktops that is 950; a 48-pixel right taskbar makes it 902.
        /// </summary>
        public int GetDesktopWidth(bool useDesktopAffinity = true)
        {
            int desktopWidth = ((base.Width - BaseUtilities.LeftDesktopPadding) / (useDesktopAffinity ? this.desktopCountsOnTheScreen : 1));
            if (this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.RightVertical)
            {
                desktopWidth -= this.GetTaskbarThickness();
            }

            return desktopWidth;
        }

        /// <summary>
        /// Page width used for positioning, less the hinge when several desktops share the screen:
        /// with Width 2000, HingeWidth 40 and 2 desktops, (2000 − 40) / 2 = 980. Padding and
        /// taskbar are not subtracted here.
        /// </summary>
        public int GetRealDesktopWidth(bool useDesktopAffinity = true)
        {
            if (useDesktopAffinity && desktopCountsOnTheScreen > 1)
            {
                return (base.Width - this.MainActivity.LauncherSettings.HingeWidth) / desktopCountsOnTheScreen;
            }
            else
            {
                return base.Width;
            }
        }

        /// <summary>
        /// Height left for the grid: the view height less the top padding and, for a bottom
        /// taskbar, its thickness. A top taskbar is already counted inside TopDesktopPadding.
        /// </summary>
        public int GetDesktopHeight()
        {
            int bottomTaskbarMargin = this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.Bottom ? GetTaskbarThickness() : 0;
            int desktopHeight = this.Height - BaseUtilities.TopDesktopPadding - bottomTaskbarMargin;
            return desktopHeight;
        }

        private int GetTopOffsetIncludingTaskbar()
        {
            return this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.Top ? GetTaskbarThickness() : 0;
        }

        private int GetLeftOffsetIncludingTaskbar()
        {
            return this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.LeftVertical ? GetTaskbarThickness() : 0;
        }

        /// <summary>
        /// Zero while the taskbar is hidden, so every offset built on it drops away.
        /// </summary>
        public int GetTaskbarThickness()
        {
            return this.MainActivity.LauncherSettings.HideTaskBar
                ? 0
                : this.MainActivity.LauncherSettings.TaskbarThickness;
        }

        /// <summary>
        /// Integer division: a 902-pixel desktop with 4 columns gives 225-pixel cells, and the 2
        /// leftover pixels go unused.
        /// </summary>
        public int GetCellWidth()
        {
            int iconWidth = this.GetDesktopWidth() / this.MainActivity.LauncherSettings.CellsCountX;
            return iconWidth;
        }

        /// <summary>
        /// The same integer division over CellsCountY rows.
        /// </summary>
        public int GetCellHeight()
        {
            int iconHeight = this.GetDesktopHeight() / this.MainActivity.LauncherSettings.CellsCountY;
            return iconHeight;
        }

        /// <summary>
        /// Draws the markers on first use after a clear, then shows or hides all of them.
        /// </summary>
        public void ChangeGridMarksVisibility(bool visible)
        {
            this.gridMarksViewList ??= DrawGridMarks();

            if (this.gridMarksViewList != null)
            {
                foreach (CustomFontTextView textView in gridMarksViewList)
                {
                    textView.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Moves the pager to desktopId. An unforced call skips the move when the page is already
        /// active or, in split view, already on screen. Active 2 of 4 on the left: 3 is on screen,
        /// so no move; 1 moves. Active 3 of 4 on the right: 2 is on screen, so no move; 1 moves.
        /// </summary>
        public void GoToDesktop(int desktopId, bool forceNavigate = false)
        {
            bool navigate = true;

            if (!forceNavigate)
            {
                if (DesktopView.ActiveDesktopId == desktopId)
                {
                    navigate = false;
                }
                else if (this.splitDesktopView)
                {
                    if (IsActiveDesktopOnRightSide())
                    {
                        //Do not navigate, if the user move on to left desktop, while right desktop is active.
                        navigate = desktopId > DesktopView.ActiveDesktopId || desktopId + 1 < DesktopView.ActiveDesktopId;
                    }
                    else
                    {
                        //Do not navigate, if the user moves on to the right desktop, while left desktop is active.
                        navigate = desktopId - 1 > DesktopView.ActiveDesktopId || desktopId < DesktopView.ActiveDesktopId;
                    }
                }
            }

            if (navigate)
            {
                // Scrolls with animation rather than jumping.
                this.viewPager.SetCurrentItem(desktopId, true);
            }
        }

        /// <summary>
        /// A block fits at (x, y) when no top-level app on that desktop blocks it and it lies
        /// inside the grid; appView receives the first blocking app, or null.
        /// </summary>
        public bool IsRectangularSpaceAvailable(int x, int y, int spanX, int spanY, int desktopId, IAppUniqueInfo appUniqueInfoToIgnore, out DesktopAppControl appView)
        {
            DesktopAppControl app = this.appViewList.FirstOrDefault(t => IsCellTakenByApp(t, x, y, spanX, spanY, desktopId, appUniqueInfoToIgnore));
            appView = app;
            return app == null && this.IsAppToMoveInsideDesktop(x, y, spanX, spanY);
        }

        /*
         * If there's not enough space available in the desktop, to place the app,
         * iterate over subsequence desktop pages, until there is enough space available.
         *
         * This method also changes the incoming desktopApp's GridX, GridY and DesktopId
         * to the free location found, when the incoming location could not be used.
         */
        private bool ValidateFreeGridSpaceForGivenApp(DesktopApp app, bool incrementDesktopIfNeeded = true)
        {
            // Only widgets take more than one cell; every other type is tested as 1x1, whatever
            // SpanX and SpanY hold.
            int spanX = app.AppType == AppType.Widget ? app.SpanX : 1;
            int spanY = app.AppType == AppType.Widget ? app.SpanY : 1;
            DesktopAppControl intersectingApp;

            // The stored spot is tried first, ignoring the app itself so that it does not block
            // its own cells.
            if (this.IsRectangularSpaceAvailable(app.GridX, app.GridY, spanX, spanY, app.DesktopId, app, out intersectingApp))
            {
                return true;
            }

            int cellCountX = this.MainActivity.LauncherSettings.CellsCountX;
            int cellCountY = this.MainActivity.LauncherSettings.CellsCountY;
            int startingDesktopId = app.DesktopId;

            // Scans rows top to bottom and cells left to right on each desktop; on a 4x5 grid,
            // cell (0,0) is tried first and (3,4) last, then the next desktop id when allowed.
            while (true)
            {
                for (int y = 0; y < cellCountY; y++)
                {
                    for (int x = 0; x < cellCountX; x++)
                    {
                        if (this.IsRectangularSpaceAvailable(x, y, spanX, spanY, startingDesktopId, app, out intersectingApp))
                        {
                            //free space found
                            app.GridX = x;
                            app.GridY = y;
                            app.DesktopId = startingDesktopId;
                            return true;
                        }
                    }
                }

                // Without incrementing, only the starting desktop is scanned, and false is
                // returned when it has no room.
                if (incrementDesktopIfNeeded)
                {
                    ++startingDesktopId;
                }
                else
                {
                    break;
                }
            }

            // All the cells are full.
            return false;
        }

        /// <summary>
        /// True when existingApp blocks any cell of the spanX by spanY block at (cellX, cellY) on
        /// desktopId. Apps inside folders, apps on other desktops and the app being placed are
        /// ignored; the last is matched by package and, when a Name is given, by name.
        /// </summary>
        private bool IsCellTakenByApp(DesktopAppControl existingApp, int cellX, int cellY, int spanX, int spanY, int desktopId, IAppUniqueInfo appUniqueInfoToIgnore)
        {
            if ((desktopId == existingApp.DesktopId && string.IsNullOrEmpty(existingApp.ParentId)) &&
                (existingApp.PackageName != appUniqueInfoToIgnore.PackageName ||
                 (!string.IsNullOrEmpty(appUniqueInfoToIgnore.Name) && existingApp.Name != appUniqueInfoToIgnore.Name))) // avoid same instance
            {
                int cellCountX = this.MainActivity.LauncherSettings.CellsCountX;
                int cellCountY = this.MainActivity.LauncherSettings.CellsCountY;

                // just incase, this method is used to see if the proposed cell space will exceed the screen, sometimes.
                int widgetSpanX = Math.Max(1, spanX);
                int widgetSpanY = Math.Max(1, spanY);

                for (int i = cellX; i < cellX + widgetSpanX; i++)
                {
                    // Within this check a block running past the grid edge counts as taken: on a
                    // 4-column grid, a 2-wide widget at x 3 reaches column 4 and fails.
                    if (i >= cellCountX)
                        return true;

                    for (int j = cellY; j < cellY + widgetSpanY; j++)
                    {
                        if (j >= cellCountY)
                            return true;

                        // main icon has this x and y - hit test - also discern between WxH
                        int existingAppSpanX = existingApp.AppType == AppType.Widget ? existingApp.SpanX : 1;
                        int existingAppSpanY = existingApp.AppType == AppType.Widget ? existingApp.SpanY : 1;

                        // Half-open ranges: a 2x2 widget at (1,1) covers columns 1–2 and rows 1–2,
                        // so cell (3,1) is free.
                        bool appTaken =
                                existingApp.GridX <= i && existingApp.GridX + existingAppSpanX > i &&
                                existingApp.GridY <= j && existingApp.GridY + existingAppSpanY > j &&
                                existingApp.DesktopId == desktopId;

                        if (appTaken)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when the block fits the grid: on a 4x5 grid a 2x2 widget fits at (2,3), since 2 + 2
        /// ≤ 4 and 3 + 2 ≤ 5, but not at (3,3).
        /// </summary>
        private bool IsAppToMoveInsideDesktop(int x, int y, int spanX, int spanY)
        {
            int widgetSpanX = Math.Max(1, spanX);
            int widgetSpanY = Math.Max(1, spanY);

            int desktopMaxSpanX = this.MainActivity.LauncherSettings.CellsCountX;
            int desktopSpanY = this.MainActivity.LauncherSettings.CellsCountY;

            return x + widgetSpanX <= desktopMaxSpanX && y + widgetSpanY <= desktopSpanY;
        }

        /// <summary>
        /// Places a dragged control at the target cell or the nearest free neighbour on its
        /// desktop, and does nothing while the layout is frozen. If the first candidate holds a
        /// folder and the control's type may go into folders, the control moves into it instead:
        /// off its page and out of appViewList with ParentId set, while disposeAppControlAfterMove
        /// tells the caller to dispose it. Returns false when nothing fits.
        /// </summary>
        public bool ValidateSurrpoundingLocationsForEmptySpaceAndSetIt(DesktopAppControl desktopAppControl, int newGridX, int newGridY, out bool disposeAppControlAfterMove)
        {
            disposeAppControlAfterMove = false;
            if (!BaseUtilities.IsAppLayoutFrozen(this.MainActivity))
            {
                int spanX = desktopAppControl.AppType == AppType.Widget ? desktopAppControl.SpanX : 1;
                int spanY = desktopAppControl.AppType == AppType.Widget ? desktopAppControl.SpanY : 1;
                // The target cell comes first, followed by its in-grid neighbours.
                List<Point> adjacenyList = GetSurrondingPoints(newGridX, newGridY);
                bool isEdgePageRearrange = true;

                foreach (Point neighbourPoint in adjacenyList)
                {
                    bool freeSpaceFound = this.IsRectangularSpaceAvailable(neighbourPoint.X, neighbourPoint.Y, spanX, spanY, desktopAppControl.DesktopId, desktopAppControl, out DesktopAppControl appView);

                    //free space found
                    if (freeSpaceFound)
                    {
                        desktopAppControl.GridX = neighbourPoint.X;
                        desktopAppControl.GridY = neighbourPoint.Y;
                        return true;
                    }
                    else
                    {
                        //empty space not found
                        //and if found app is folder, the app is moved into the folder
                        if (isEdgePageRearrange && appView != null &&
                            appView.AppType == AppType.Folder && BaseConstants.AppTypesWhichCanGoInAFolder.Contains(desktopAppControl.AppType))
                        {
                            desktopAppControl.GridX = neighbourPoint.X;
                            desktopAppControl.GridY = neighbourPoint.Y;
                            this.viewPages[desktopAppControl.DesktopId].RemoveView(desktopAppControl);
                            desktopAppControl.ParentId = appView.PackageName;
                            this.appViewList.RemoveAll(t => t.PackageName == desktopAppControl.PackageName && (string.IsNullOrEmpty(desktopAppControl.Name) || t.Name == desktopAppControl.Name));
                            disposeAppControlAfterMove = true;
                            return true;
                        }
                    }

                    // Only the first candidate can hand the control to a folder; later neighbours
                    // are tried for empty space only.
                    isEdgePageRearrange = false;
                }
            }

            desktopAppControl.GridX = desktopAppControl.GridX;
            desktopAppControl.GridY = desktopAppControl.GridY;
            return false;
        }

        /// <summary>
        /// Lists the cell and its eight neighbours in a fixed order: the cell, the left column top
        /// to bottom, the cell above, the right column top to bottom, then the cell below, dropping
        /// any outside the grid. At corner (0,0) only (0,0), (1,0), (1,1) and (0,1) remain.
        /// </summary>
        private List<Point> GetSurrondingPoints(int x, int y)
        {
            List<Point> adjacenyList = new List<Point>();

            ValidatePointAndAddToList(adjacenyList, x, y);
            ValidatePointAndAddToList(adjacenyList, x - 1, y - 1);
            ValidatePointAndAddToList(adjacenyList, x - 1, y);
            ValidatePointAndAddToList(adjacenyList, x - 1, y + 1);
            ValidatePointAndAddToList(adjacenyList, x, y - 1);
            ValidatePointAndAddToList(adjacenyList, x + 1, y - 1);
            ValidatePointAndAddToList(adjacenyList, x + 1, y);
            ValidatePointAndAddToList(adjacenyList, x + 1, y + 1);
            ValidatePointAndAddToList(adjacenyList, x, y + 1);

            return adjacenyList;
        }

        private void ValidatePointAndAddToList(List<Point> adjacenyList, int neighBorX, int neighBorY)
        {
            int cellCountX = this.MainActivity.LauncherSettings.CellsCountX;
            int cellCountY = this.MainActivity.LauncherSettings.CellsCountY;

            if ((neighBorX >= 0) && (neighBorX < cellCountX) &&
                (neighBorY >= 0) && (neighBorY < cellCountY))
            {
                adjacenyList.Add(new Point(neighBorX, neighBorY));
            }
        }

        /// <summary>
        /// Creates one "+" marker per cell for each desktop on screen, positioned absolutely, with
        /// desktop p shifted by p times the real desktop width plus half the hinge. If drawing
        /// fails part-way, the markers made so far are still returned.
        /// </summary>
        private List<CustomFontTextView> DrawGridMarks()
        {
            List<CustomFontTextView> views = new List<CustomFontTextView>();

            try
            {
                Color color = this.MainActivity.LauncherSettings.DarkAppLabels ? Color.Black : Color.White;

                int cellCountX = this.MainActivity.LauncherSettings.CellsCountX;
                int cellCountY = this.MainActivity.LauncherSettings.CellsCountY;
                int cellWidth = this.GetCellWidth();
                int cellHeight = this.GetCellHeight();

                string plus = this.MainActivity.GetString(Resource.String.icon_plus);
                for (int p = 0; p < this.desktopCountsOnTheScreen; p++)
                {
                    for (int i = 0; i < cellCountX; i++)
                    {
                        for (int j = 0; j < cellCountY; j++)
                        {
                            CustomFontTextView customTextView = new CustomFontTextView2(this.MainActivity)
                            {
                                Text = plus
                            };
                            customTextView.SetTextColor(color);

                            // With cell width 225, left padding 100, real width 980 and hinge 40,
                            // column 1 on the second desktop sits at 225 + 100 + (980 + 20) =
                            // 1325.
                            int x = i * cellWidth + BaseUtilities.LeftDesktopPadding +
                                p * (GetRealDesktopWidth() + this.MainActivity.LauncherSettings.HingeWidth / 2);

                            customTextView.SetX(x);
                            customTextView.SetY(j * cellHeight + BaseUtilities.TopDesktopPadding);
                            this.AddView(customTextView);

                            RelativeLayout.LayoutParams layoutParameter = (RelativeLayout.LayoutParams)customTextView.LayoutParameters;
                            layoutParameter.AddRule(LayoutRules.AlignParentLeft);
                            layoutParameter.AddRule(LayoutRules.AlignParentTop);
                            views.Add(customTextView);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DrawGridMarks. Exception: {ex}");
            }

            return views;
        }

        /// <summary>
        /// Counts top-level controls on a desktop; apps inside folders are not in appViewList.
        /// </summary>
        public int CountOfApps(int desktopId)
        {
            return this.appViewList.Count(t => t.DesktopId == desktopId);
        }

        /// <summary>
        /// Every change of scroll state, settling included, stamps the time.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
            this.pageScrollTime = DateTime.Now;
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        /// <summary>
        /// True for one second after the last scroll state change.
        /// </summary>
        public bool IsInScrollMode()
        {
            return BaseUtilities.IsTimeWithinThreshold(this.pageScrollTime, 1000, false);
        }

        /// <summary>
        /// The pager reports the new page; the static active id and the dot colours follow it.
        /// </summary>
        public void OnPageSelected(int position)
        {
            DesktopView.ActiveDesktopId = position;
            UpdateDotIndicatorsColors();
        }

        /// <summary>
        /// Shows the desktop context menu at the long-press point. The menu is anchored to an
        /// invisible view placed at that point, and the anchor is removed in finally, after Show,
        /// whether or not the menu opened.
        /// </summary>
        public void OnLongClick(Point currentLocation)
        {
            View dummyView = new View(this.MainActivity) { Visibility = ViewStates.Invisible };

            try
            {
                this.AddView(dummyView);
                RelativeLayout.LayoutParams relativeLayoutParameters = (RelativeLayout.LayoutParams)dummyView.LayoutParameters;
                relativeLayoutParameters.AddRule(LayoutRules.AlignParentLeft);
                relativeLayoutParameters.AddRule(LayoutRules.AlignParentTop);
                dummyView.SetX(currentLocation.X);
                dummyView.SetY(currentLocation.Y);

                IconizedMenu popupMenu = new IconizedMenu(this.MainActivity, dummyView);

                popupMenu.SetMenuItemClickedEventHandler(new EventHandler((sender, e) =>
                {
                    PopupMenuItemControl popupMenuItem = (PopupMenuItemControl)sender;
                    MainActivity mainActivity = (MainActivity)this.Context;
                    switch (popupMenuItem.ItemId)
                    {
                        case Resource.Id.changebackground:
                            // The Personalize window opens on the side last touched.
                            mainActivity.WindowsManagerBase.CreateNewWindowAsync(
                                "Personalize",
                                "Personalize",
                                this.WasLeftDesktopTouchedLast ? DesktopAffiliation.Left : DesktopAffiliation.Right,
                                null);
                            break;
                        case Resource.Id.changewidget:
                            this.MainActivity.WindowsTaskBar.SelectWidget();
                            break;
                        case Resource.Id.addshortcut:
                            this.MainActivity.AppService.AddShortcut();
                            break;
                        case Resource.Id.addfolder:
                            this.MainActivity.AppService.CreateNewFolder();
                            break;
                        case Resource.Id.desktoppasteitem:
                            this.MainActivity.LauncherClipboardService.ExecuteDesktopAppPasteAsync(null, StorageMediaType.FolderAppControl);
                            break;
                        case Resource.Id.showtaskbar:
                            this.MainActivity.LauncherSettings.UpdateHideTaskBarSetting(true);
                            BaseUtilities.ShowToast(this.MainActivity, Resource.String.press_and_hold_to_unhide_taskbar, ToastLength.Long);
                            break;
                        case Resource.Id.hidetaskbar:
                            this.MainActivity.LauncherSettings.UpdateHideTaskBarSetting(false);
                            break;
                    }
                }));

                popupMenu.Inflate(Resource.Menu.desktop_context);

                // Exactly one of the two taskbar items is kept, chosen by HideTaskBar.
                if (this.MainActivity.LauncherSettings.HideTaskBar)
                {
                    popupMenu.HideMenuItem(Resource.Id.showtaskbar);
                }
                else
                {
                    popupMenu.HideMenuItem(Resource.Id.hidetaskbar);
                }

                // The paste, shortcut and widget items are hidden when there is nothing to paste
                // or the device lacks the pick intents.
                if (!this.MainActivity.LauncherClipboardService.IsDataWorthyOfPastingInsideDesktopFolder())
                {
                    popupMenu.HideMenuItem(Resource.Id.desktoppasteitem);
                }

                if (!this.MainActivity.PermissionsManager.DoesPickShortcutIntentExistOnDevice())
                {
                    popupMenu.HideMenuItem(Resource.Id.addshortcut);
                }

                if (!this.MainActivity.PermissionsManager.DoesPickWidgetIntentExistOnDevice())
                {
                    popupMenu.HideMenuItem(Resource.Id.changewidget);
                }

                popupMenu.Show();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DesktopView.OnLongClick. Exception: {ex}");
            }
            finally
            {
                try
                {
                    this.RemoveView(dummyView);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Runs once, and isDisposed is set even when disposing is false. The handlers are disposed
        /// and nulled first, after which RecurringCallback and CheckAppsRotation return without
        /// posting; events are detached before MainActivity is cleared, because
        /// RegisterOrUnregisterEvents does nothing without it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                handler?.Dispose();
                handler = null;
                checkAppsRotationHandler?.Dispose();
                checkAppsRotationHandler = null;
                this.RegisterOrUnregisterEvents(false);
                viewPager?.DisposeAndRemoveChildren(false);

                if (viewPager != null)
                {
                    // The adapter is detached from the pager before either is disposed.
                    viewPager.Adapter = null;
                }

                viewPager?.Dispose();
                this.pagerAdapter?.Dispose();
                DisposeGridMarksViewList();
                DisposeDesktopAppControls();
                DisposeDotsIndicatorList();

                this.defaultLauncherManager?.Dispose();
                this.defaultLauncherManager = null;
                this.MainActivity = null;

                Log.Debug(TAG, "Disposed");
            }

            this.isDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes every control and then drops the list; handlers that iterate appViewList must
        /// not run after this.
        /// </summary>
        private void DisposeDesktopAppControls()
        {
            if (appViewList != null)
            {
                foreach (DesktopAppControl appControl in appViewList)
                {
                    appControl.Dispose();
                }

                appViewList?.Clear();
                appViewList = null;
            }
        }

        private void DisposeGridMarksViewList()
        {
            if (gridMarksViewList != null)
            {
                foreach (CustomFontTextView textView in gridMarksViewList)
                {
                    textView.Dispose();
                }

                gridMarksViewList.Clear();
            }
        }

        /// <summary>
        /// Also empties the dot layout so that no disposed view stays in it.
        /// </summary>
        private void DisposeDotsIndicatorList()
        {
            if (dotsIndicatorsList != null)
            {
                foreach (ImageView textView in dotsIndicatorsList)
                {
                    textView.Dispose();
                }

                dotsIndicatorsList.Clear();

                this.pagerDotIndicatorLayout.RemoveAllViews();
            }
        }

        /// <summary>
        /// Maps a desktop id to the side it shows on. With the active page on the left, the active
        /// id is Left and others are Right; with it on the right, the active id is Right and others
        /// are Left.
        /// </summary>
        public DesktopAffiliation GetDesktopAffiliation(int desktopId)
        {
            return desktopId == DesktopView.ActiveDesktopId ^ this.IsActiveDesktopOnRightSide() ? DesktopAffiliation.Left : DesktopAffiliation.Right;
        }

        /// <summary>
        /// Pager adapter whose pages are the DesktopView's own page layouts; once added, a page
        /// stays in the container.
        /// </summary>
        public class DesktopPagerAdapter : PagerAdapter
        {
            DesktopView desktopView;
            MainActivity mainActivity;
            /// <summary>
            /// Positions whose page has already been added to the pager container.
            /// </summary>
            HashSet<int> positionSet;

            public DesktopPagerAdapter() : base()
            {
                DesktopPagerAdapterPrivate();
            }

            protected DesktopPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {

            }

            /// <summary>
            /// Finds the DesktopView through the activity's static instance and view id, so the
            /// adapter must be built while that view is in the activity's layout, as InflateAllApps
            /// does.
            /// </summary>
            private void DesktopPagerAdapterPrivate()
            {
                this.positionSet = new HashSet<int>();
                this.mainActivity = MainActivity.MainActivityInstance;
                this.desktopView = this.mainActivity.FindViewById<DesktopView>(Resource.Id.desktopView);
            }

            /// <summary>
            /// Adds each page to the container once; later calls for the same position return the
            /// same page without adding it again. Every call also requests a forced rotation pass.
            /// Errors are swallowed and the page is still returned.
            /// </summary>
            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                var desktop = desktopView.viewPages[position];

                try
                {
                    if (!positionSet.Contains(position) && container != null && desktop != null && desktop.Parent == null)
                    {
                        container.AddView(desktop);
                        positionSet.Add(position);
                    }

                    desktopView.CheckAppsRotation();
                }
                catch
                {

                }

                return desktop;
            }

            /// <summary>
            /// Left empty, so pages stay in the container once added; positionSet depends on that.
            /// </summary>
            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            {
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // Titles are 1-based: position 0 is formatted with 1.
                string desktopName = string.Format(this.mainActivity.GetString(Resource.String.desktop_title), position + 1);
                return new Java.Lang.String(desktopName);
            }

            public override int Count
            {
                get
                {
                    // Zero after disposal has cleared desktopView.
                    return this.desktopView == null ? 0 : this.desktopView.TotalDesktopCount;
                }
            }

            public override bool IsViewFromObject(View view, Java.Lang.Object @object)
            {
                // InstantiateItem returns the page itself, so a reference match is enough.
                bool isViewFromObject = view == @object;
                return isViewFromObject;
            }

            /// <summary>
            /// Drops the references to the view and the activity; Count reads 0 afterwards.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Log.Debug(DesktopView.TAG, "Disposing DesktopPagerAdapter");

                    this.desktopView = null;
                    this.mainActivity = null;

                    Log.Debug(DesktopView.TAG, "Disposed DesktopPagerAdapter");
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Each page takes a share of the pager width: with 2 desktops on screen, 1 / 2 = 0.5,
            /// so two pages show side by side.
            /// </summary>
            public override float GetPageWidth(int position) => 1f / desktopView.desktopCountsOnTheScreen;
        }
    }
}
