/*
 * Runs a start-menu panel made of four parts: a grid of pinned app tiles, an expandable app list
 * with a side letter index and a full letter grid, a search box that filters the list, and a user
 * greeting with a profile picture beside a row of option buttons. Initialize looks up the views,
 * subscribes to app-service, settings, notification and keyboard events, and applies the current
 * settings once by calling the same handlers with null arguments. App lists flow from the app
 * service through UpdateExpandableListViewData into the adapter, and each adapter data change
 * rebuilds the side index. The tile grid and tiledAppControlList always change together: tiles are
 * rebuilt in full by InitializeTiledAppsView, or added one at a time by InflateNewTiledApp.
 * Dispose unsubscribes the handlers and disposes the child views.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;

using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Color = Android.Graphics.Color;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Abstract panel base that also acts as the touch listener for the side letter index and the
    /// query listener for the search box. Subclasses supply panel sizing, the option-button panel
    /// and a post-search hook through the abstract members at the end. They must also fill the
    /// ribbon button fields through DefineDisposableObjects before Initialize runs, because
    /// Initialize calls handlers that use paymentButton and settingsButton directly.
    /// </summary>
    public abstract class WindowsStartViewLayoutBase : DynamicViewLayoutBase,
        View.IOnTouchListener, SearchView.IOnQueryTextListener
    {
        //----------------------------------------------------------------------------------

        private static readonly string TAG = "TalmeRexWinX_" + nameof(WindowsStartViewLayoutBase);

        /// <summary>
        /// Width of each cell in the side letter index; PopulateAlphabetLayout uses it when it is
        /// not laying out the full letter grid. Initialize sets it to DeviceConstants.XXWideMargin.
        /// </summary>
        protected int indexLetterWidth;

        protected LinearLayout optionButtonsLayout;
        protected ScrollView alphabetGridScrollView;
        protected ScrollView alphabetRowScrollView;
        protected LinearLayout appListViewLayout;
        protected ExpandableListView expandableListView;
        protected GridLayout pinnedAppsGridLayout;
        protected LinearLayout tiledAppsLayout;
        protected LinearLayout searchStartViewAppsLayout;

        /// <summary>
        /// Group index that the touch handler last jumped to during the current gesture. Moves that
        /// stay inside the same letter band then do not select the group again. A value of -1 means
        /// no jump yet; it is set back to -1 on finger up.
        /// </summary>
        private int earlierGroupIndex = -1;

        /// <summary>
        /// Height of each side-index cell, and also the divisor OnTouch uses to turn a touch y into
        /// a group index. The two uses must match, or a touch selects a different letter than the
        /// one under the finger. InitializeIndexLetterHeight sets it.
        /// </summary>
        private int indexLetterHeight;

        private GridLayout alphabetGridLayout;
        private GridLayout alphabetRowLayout;
        private AppExpandableListAdapter expandableListViewAdapter;
        private SearchView startViewAppsSearchBox;

        /// <summary>
        /// Mirrors the tile children of pinnedAppsGridLayout. InflateNewTiledApp adds to both, and
        /// ClearTileAppGrid empties both. Handlers use the list to find duplicates and to apply a
        /// setting to every tile.
        /// </summary>
        private List<TiledAppControl> tiledAppControlList;

        /// <summary>
        /// Resize control and its dialog fragment exist only while the resize dialog is open. Each
        /// resize click disposes the previous control and creates a new one.
        /// </summary>
        private StartViewResizeControlBase startViewResizeControl;
        private TransparentDialogFragment dialogFrag;

        private RibbonHorizontalButtonControl paymentButton;
        private RibbonHorizontalButtonControl imagesButton;
        private RibbonHorizontalButtonControl powerButton;
        private RibbonHorizontalButtonControl personalizeButton;
        private RibbonHorizontalButtonControl settingsButton;
        private RibbonHorizontalButtonControl resizeButton;
        private CardView userIconCard;
        private ImageView userIcon;
        private TextView userNameView;
        private CustomFontTextView editUserInfoIcon;
        private LinearLayout userInfoLayout;
        /// <summary>
        /// Set each time GetUserGreetingsFormatResource builds a greeting. SetUserName skips its
        /// work while this is within 60000 ms of now. The profile-name handler sets it to
        /// DateTime.MinValue before calling SetUserName, so a renamed user is greeted again at
        /// once.
        /// </summary>
        private DateTime dateTimeWhenUserNameWasLastCalculated;

        /// <summary>
        /// Returns 0. RecurringPopulationWorkAsync below does no work and returns false.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 0;

        //----------------------------------------------------------------------------------

        public WindowsStartViewLayoutBase(Context context) : base(context) { }
        public WindowsStartViewLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WindowsStartViewLayoutBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// JNI constructor, used by the Xamarin runtime to wrap an existing Java peer object.
        /// </summary>
        protected WindowsStartViewLayoutBase(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        //----------------------------------------------------------------------------------

        protected virtual void DefineDisposableObjects()
        {
            // Finds the six ribbon buttons. This must happen before Initialize: Initialize wires
            // their click handlers, and it calls the visibility handlers that set
            // paymentButton.Visibility and settingsButton.Visibility without a null check.
            paymentButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.paymentButton);
            imagesButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.imagesButton);
            powerButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.powerButton);
            personalizeButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.personalizeButton);
            settingsButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.settingsButton);
            resizeButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.resizeButton);
        }

        protected override void Initialize()
        {
            // Initialize runs only once. A second pass would subscribe every event below twice, so
            // each event would be handled twice.
            if (initialized)
            {
                return;
            }

            Log.Info(TAG, "Inside Initialize");

            base.Initialize();

            userIconCard = FindViewById<CardView>(Resource.Id.userIconCard);
            userIcon = FindViewById<ImageView>(Resource.Id.userIcon);
            userNameView = FindViewById<TextView>(Resource.Id.userNameView);
            editUserInfoIcon = FindViewById<CustomFontTextView>(Resource.Id.editUserInfoIcon);
            // The pencil icon next to the name opens the Personalize window, like the ribbon
            // Personalize button.
            BaseUtilities.ConfigureAsyncButtonHandlers(editUserInfoIcon, OnEditUserInfoButtonClickAsync);

            // Needs userIcon, userNameView and userIconCard, which were found just above. It sizes
            // the picture and sets its corner radius along the way.
            SetUserIconAndName();

            // The list must exist before ApplyLauncherStyle rebuilds the tiles and before any
            // AppsTiled or settings event reaches the tile handlers.
            tiledAppControlList = new List<TiledAppControl>();
            
            // Set before InitializeExpandableListView so that the first index rebuild and the
            // first touch mapping use the right cell height.
            InitializeIndexLetterHeight();
            indexLetterWidth = MainActivityBase.DeviceConstants.XXWideMargin;

            optionButtonsLayout = FindViewById<LinearLayout>(Resource.Id.optionButtonsLayout);
            tiledAppsLayout = FindViewById<LinearLayout>(Resource.Id.tiledAppsLayout);
            pinnedAppsGridLayout = FindViewById<GridLayout>(Resource.Id.pinnedAppsGridLayout);
            
            startViewAppsSearchBox = FindViewById<SearchView>(Resource.Id.startViewAppsSearchBox);
            // Query changes and submits from the search box come back to this class and run
            // ExecuteSearch.
            startViewAppsSearchBox.SetOnQueryTextListener(this);

            BaseUtilities.ConfigureAsyncButtonHandlers(paymentButton, OnPaymentButtonClickAsync);
            BaseUtilities.ConfigureAsyncButtonHandlers(imagesButton, OnImagesButtonClickAsync);
            BaseUtilities.ConfigureAsyncButtonHandlers(powerButton, OnPowerButtonClickAsync);
            BaseUtilities.ConfigureAsyncButtonHandlers(personalizeButton, OnPersonalizeButtonClickAsync);
            BaseUtilities.ConfigureAsyncButtonHandlers(settingsButton, OnSettingsButtonClick);

            Color IconColorTint = ThemeUtilities.TileColor;
            BaseUtilities.ConfigureAsyncButtonHandlers(resizeButton, OnResizeButtonClickAsync);
            // Must be found before ApplyLauncherStyle and the hide-search-view handler use it
            // below.
            searchStartViewAppsLayout = FindViewById<LinearLayout>(Resource.Id.searchStartViewAppsLayout);

            // Both colour settings lead to the same handler, which recolours every existing tile
            // in place.
            MainActivityBase.LauncherSettings.DoNotShowTilesInThemeColorSettingChanged += LauncherSettings_TilesColorChanged;
            MainActivityBase.LauncherSettings.TilesColorChanged += LauncherSettings_TilesColorChanged;

            MainActivityBase.AppService.AppsTiled += AppService_AppsTiled;
            // The notification and app add/remove events take async handlers that return a Task.
            MainActivityBase.NotificationDataList.NotificationDataChangedAsync += NotificationDataList_NotificationDataChangedAsync;
            MainActivityBase.AppService.AppsRemovedOrAddedAsync += AppService_AppsRemovedOrAddedAsync;
            // Unhide and uninstall events share one handler. That handler moves its work onto the
            // UI thread with RunOnUiThread before touching any view.
            MainActivityBase.AppService.AppUnhiddenOnBackgroundThread += AppService_HiddenAppsStatusChanged;
            MainActivityBase.AppService.AppUninstalledBackgroundThread += AppService_HiddenAppsStatusChanged;
            MainActivityBase.AppService.TiledAppsChanged += AppService_TiledAppsChanged;

            MainActivityBase.LauncherSettings.PinnedAppsLabelHideSettingChanged += LauncherSettings_TiledAppsSettingsChanged;
            MainActivityBase.LauncherSettings.MakeProfilePicRoundSettingChanged += LauncherSettings_MakeProfilePicRoundSettingChanged;
            MainActivityBase.LauncherSettings.HideUserProfileSettingChanged += LauncherSettings_HideUserProfileSettingChanged;
            MainActivityBase.LauncherSettings.ProfilePicSizeSettingChanged += LauncherSettings_ProfilePicSizeSettingChanged;
            MainActivityBase.LauncherSettings.HideAppSearchViewSettingChanged += LauncherSettings_HideAppSearchViewSettingChanged;
            MainActivityBase.LauncherSettings.HideAppIndexSettingChanged += LauncherSettings_HideAppIndexSettingChanged;
            MainActivityBase.LauncherSettings.MakeAppIndexFontSmallSettingChanged += LauncherSettings_MakeAppIndexFontSmallSettingChanged;
            MainActivityBase.RecycleBinMappingData.RecycleBinFillStateChanged += RecycleBinMappingData_RecycleBinFillStateChanged;
            MainActivityBase.LauncherSettings.StartPanelAppSizeChanged += LauncherSettings_StartPanelAppSizeChanged;
            MainActivityBase.LauncherSettings.HideSubscriptionButtonOnTaskbarSettingChanged += LauncherSettings_HideSubscriptionButtonOnTaskbarSettingChanged;
            MainActivityBase.LauncherSettings.HideAndroidSettingsButtonSettingChanged += LauncherSettings_HideAndroidSettingsButtonSettingChanged;
            MainActivityBase.LauncherSettings.StartPanelAppLabelSizeChanged += LauncherSettings_StartPanelAppLabelSizeChanged;

            MainActivityBase.AppService.RecentlyUsedAppsChanged += AppService_RecentlyUsedAppsChanged;
            MainActivityBase.AppService.AppLabelChanged += AppService_AppLabelChanged;
            MainActivityBase.LauncherAgnosticSettings.UserProfileNameChanged += LauncherAgnosticSettings_UserProfileNameChanged;
            MainActivityBase.LauncherAgnosticSettings.UserProfileIconChanged += LauncherAgnosticSettings_UserProfileIconChanged;
            MainActivityBase.KeyboardService.CtrlPClicked += KeyboardService_CtrlPClicked;
            MainActivityBase.KeyboardService.CtrlIClicked += KeyboardService_CtrlIClicked;

            // Order matters here. The adapter must exist before ApplyLauncherStyle calls
            // UpdateExpandableListViewData; otherwise the adapter?. call does nothing and the list
            // stays empty until the next data event.
            InitializeExpandableListView();
            ApplyLauncherStyle();
            // These handlers read the current settings directly and ignore sender and args.
            // Calling them with nulls applies the stored values once at startup.
            LauncherSettings_HideAppSearchViewSettingChanged(null, null);
            LauncherSettings_HideSubscriptionButtonOnTaskbarSettingChanged(null, null);
            LauncherSettings_HideAndroidSettingsButtonSettingChanged(null, null);
            // Re-applies the picture size and corner radius after ApplyLauncherStyle, so the card
            // ends in the state the current settings ask for.
            LauncherSettings_ProfilePicSizeSettingChanged(null, null);
        }

        /// <summary>
        /// Sets the corner radius of the card that frames the profile picture. When round is on,
        /// the radius is the shorter side of the icon's layout size: a 96x64 icon gets radius 64.
        /// Returns early if the card view was not found.
        /// </summary>
        private void LauncherSettings_MakeProfilePicRoundSettingChanged(object sender, EventArgs e)
        {
            if (userIconCard == null)
                return;

            LauncherSettings launcherSettings = MainActivityBase.LauncherSettings;

            if (launcherSettings.MakeProfilePicRound)
            {
                ViewGroup.LayoutParams layoutParams = userIcon.LayoutParameters;
                int roundRadius = Math.Min(layoutParams.Width, layoutParams.Height);
                userIconCard.Radius = roundRadius;
            }
            else
            {
                // Legacy Windows 10 mode uses square corners (radius 0); otherwise the corner is
                // DeviceConstants.NarrowRadius. ApplyLauncherStyle uses the same rule for the
                // search box.
                int narrowRadius = launcherSettings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.NarrowRadius;
                
                userIconCard.Radius = narrowRadius;
            }
        }

        /// <summary>
        /// Sizes the profile picture from the ProfilePicSize setting. With a usable bitmap, the
        /// height is fixed and the width follows the bitmap's aspect ratio. With no bitmap, or one
        /// with a zero side, the icon is a square. The zero check also keeps the division below
        /// from dividing by zero.
        /// </summary>
        private void LauncherSettings_ProfilePicSizeSettingChanged(object sender, EventArgs e)
        {
            Android.Graphics.Bitmap userProfileBitmap = MainActivityBase.LauncherAgnosticSettings.UserProfileIcon;
            ViewGroup.LayoutParams layoutParams = userIcon.LayoutParameters;
            
            if(userProfileBitmap != null && userProfileBitmap.Width > 0 && userProfileBitmap.Height > 0)
            {
                // Show image as per its aspect ratio
                layoutParams.Height = MainActivityBase.LauncherSettings.ProfilePicSize;
                // Multiplies before dividing to keep integer precision. For size 120 and a 300x200
                // bitmap: 120*300 = 36000, and 36000/200 = 180. Dividing first would give 300/200
                // = 1, so the width would be 120.
                layoutParams.Width = MainActivityBase.LauncherSettings.ProfilePicSize * userProfileBitmap.Width / userProfileBitmap.Height;
            }
            else
            {
                layoutParams.Width = MainActivityBase.LauncherSettings.ProfilePicSize;
                layoutParams.Height = MainActivityBase.LauncherSettings.ProfilePicSize;
            }

            // The LayoutParameters are assigned back so the view lays itself out again at the new
            // size.
            userIcon.LayoutParameters = layoutParams;

            // The round radius depends on the size just set, so the radius is recomputed after
            // every resize.
            LauncherSettings_MakeProfilePicRoundSettingChanged(null, null);
        }

        /// <summary>
        /// Ctrl+P shortcut. It passes a null sender, which is why the personalize handler skips the
        /// press effect when sender is null.
        /// </summary>
        private void KeyboardService_CtrlPClicked(object sender, System.EventArgs e)
        {
            OnPersonalizeButtonClickAsync(null, null);
        }

        private void KeyboardService_CtrlIClicked(object sender, System.EventArgs e)
        {
            OnSettingsButtonClick(null, null);
        }

        private void SetUserIconAndName()
        {
            // Found here first because the hide-profile handler on the next line sets this
            // layout's visibility without a null check.
            userInfoLayout = FindViewById<LinearLayout>(Resource.Id.userInfoLayout);
            LauncherSettings_HideUserProfileSettingChanged(null, null);

            SetUserIcon();
            SetUserName();
        }

        /// <summary>
        /// Shows the stored profile bitmap, or the bundled default picture when none is set. It
        /// then re-sizes the icon, since the size depends on the bitmap's aspect ratio.
        /// </summary>
        private void SetUserIcon()
        {
            Android.Graphics.Bitmap userProfileBitmap = MainActivityBase.LauncherAgnosticSettings.UserProfileIcon;
            if (userProfileBitmap != null)
            {
                userIcon.SetImageBitmap(userProfileBitmap);
            }
            else
            {
                userIcon.SetImageResource(Resource.Drawable.userProfilePic);
            }
            
            LauncherSettings_ProfilePicSizeSettingChanged(null, null);
        }

        /// <summary>
        /// Builds the greeting at most once a minute; the check uses the timestamp that
        /// GetUserGreetingsFormatResource records. An empty or null stored name falls back to the
        /// local_device string. The name is put into the chosen greeting format string.
        /// </summary>
        private void SetUserName()
        {
            if (BaseUtilities.IsTimeWithinThreshold(dateTimeWhenUserNameWasLastCalculated, 60000, false))
                return;

            string userName = MainActivityBase.LauncherAgnosticSettings.UserProfileName;
            if (string.IsNullOrEmpty(userName))
            {
                userName = MainActivityBase.GetString(Resource.String.local_device);
            }

            userNameView.Text = string.Format(MainActivityBase.GetString(GetUserGreetingsFormatResource()), userName);
        }

        /// <summary>
        /// Picks the greeting format and records the time, which is what drives the throttle in
        /// SetUserName. Fixed dates are checked first, then weekends, then the hour. So 25 December
        /// on a Sunday gets the Christmas greeting, and any Saturday at 09:00 gets the weekend
        /// greeting.
        /// </summary>
        private int GetUserGreetingsFormatResource()
        {
            DateTime dateTimeNow = DateTime.Now;
            dateTimeWhenUserNameWasLastCalculated = dateTimeNow;

            if (dateTimeNow.Month == 1 && dateTimeNow.Day == 1)
            {
                return Resource.String.userGreetings_happyNewYearFormat;
            }
            else if (dateTimeNow.Month == 2 && dateTimeNow.Day == 14)
            {
                return Resource.String.userGreetings_happyValentinesDayFormat;
            }
            else if (dateTimeNow.Month == 10 && dateTimeNow.Day == 31)
            {
                return Resource.String.userGreetings_happyHalloweenFormat;
            }
            else if (dateTimeNow.Month == 12 && dateTimeNow.Day == 24)
            {
                return Resource.String.userGreetings_merryChristmasEveFormat;
            }
            else if (dateTimeNow.Month == 12 && dateTimeNow.Day == 25)
            {
                return Resource.String.userGreetings_merryChristmasFormat;
            }
            else if (dateTimeNow.DayOfWeek == DayOfWeek.Saturday || dateTimeNow.DayOfWeek == DayOfWeek.Sunday)
            {
                return Resource.String.userGreetings_goodWeekendFormat;
            }
            else if (dateTimeNow.Hour < 4)
            {
                return Resource.String.userGreetings_goodNightFormat;
            }
            else if (dateTimeNow.Hour < 12)
            {
                return Resource.String.userGreetings_goodMorningFormat;
            }
            else if (dateTimeNow.Hour < 18)
            {
                return Resource.String.userGreetings_goodAfternoonFormat;
            }
            else if (dateTimeNow.Hour < 23)
            {
                return Resource.String.userGreetings_goodEveningFormat;
            }
            else
            { 
                return Resource.String.userGreetings_goodNightFormat;
            }
        }

        /// <summary>
        /// Adds a tile for each newly pinned app, skipping apps that already have one. It passes
        /// true so that a newly pinned recycle bin gets its current fill-state icon right away.
        /// </summary>
        private void AppService_AppsTiled(object sender, AppListEventArgs e)
        {
            e.Apps.ForEach(t => InflateNewTiledApp(t, true));
        }

        private void InitializeIndexLetterHeight()
        {
            // The small index font uses DeviceConstants.WideMargin as the cell height; otherwise
            // DeviceConstants.IndexLetterHeight.
            indexLetterHeight = MainActivityBase.LauncherSettings.MakeAppIndexFontSmall ?
                             MainActivityBase.DeviceConstants.WideMargin : MainActivityBase.DeviceConstants.IndexLetterHeight;
        }

        /// <summary>
        /// Refreshes the list data so the adapter redraws its rows at the new size. Existing tiles
        /// are resized in place instead of being rebuilt.
        /// </summary>
        protected virtual void LauncherSettings_StartPanelAppSizeChanged(object sender, EventArgs e)
        {
            UpdateExpandableListViewData();

            foreach (TiledAppControl appControl in tiledAppControlList)
            {
                appControl.SetAppSize(MainActivityBase.LauncherSettings.StartPanelAppSize);
            }
        }

        private void LauncherSettings_HideAndroidSettingsButtonSettingChanged(object sender, EventArgs e)
        {
            // Gone removes the button from layout entirely, so the remaining ribbon buttons close
            // the gap.
            settingsButton.Visibility = MainActivityBase.LauncherSettings.HideAndroidSettingsButton ? ViewStates.Gone : ViewStates.Visible;
        }

        private void LauncherSettings_HideSubscriptionButtonOnTaskbarSettingChanged(object sender, EventArgs e)
        {
            paymentButton.Visibility = MainActivityBase.LauncherSettings.HideSubscriptionButtonOnStartPanel ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Same pattern as the app-size handler, but for label text size.
        /// </summary>
        protected virtual void LauncherSettings_StartPanelAppLabelSizeChanged(object sender, EventArgs e)
        {
            UpdateExpandableListViewData();

            foreach (TiledAppControl appControl in tiledAppControlList)
            {
                appControl.SetAppLabelSize(MainActivityBase.LauncherSettings.StartPanelAppLabelSize);
            }
        }

        /// <summary>
        /// Rebuilds the tiles, refreshes the list, and restyles the search box background with the
        /// theme colour and corner radius. It then re-applies the profile card radius, which also
        /// depends on the Windows 10 mode.
        /// </summary>
        protected virtual void ApplyLauncherStyle()
        {
            InitializeTiledAppsView();

            LauncherSettings launcherSettings = MainActivityBase.LauncherSettings;

            UpdateExpandableListViewData();

            int narrowRadius = launcherSettings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.NarrowRadius;

            searchStartViewAppsLayout.SetRoundedViewColorAndRadius(ThemeUtilities.SearchViewBackgroundColor, narrowRadius);

            LauncherSettings_MakeProfilePicRoundSettingChanged(null, null);
        }

        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // Base handling runs first. Restyling is done only after Initialize, because before
            // that the view fields used by ApplyLauncherStyle are still null.
            base.WinXSettingsChanged(sender, e);

            if (initialized)
            {
                ApplyLauncherStyle();
            }
        }

        private void LauncherSettings_HideAppIndexSettingChanged(object sender, EventArgs e)
        {
            // The side index follows the app list: it shows only while the list layout is visible
            // and the setting allows it. The subclass then recomputes the panel width.
            SetAlphabetRowScrollViewVisibility(appListViewLayout.Visibility == ViewStates.Visible);
            ReSetStartViewWidth();
        }

        private void LauncherSettings_MakeAppIndexFontSmallSettingChanged(object sender, EventArgs e)
        {
            // Recomputes the cell height, then rebuilds the side index so the cells and the
            // touch-to-group mapping in OnTouch both use the new height.
            InitializeIndexLetterHeight();

            PopulateAlphabetLayout(alphabetRowLayout, false);
        }

        protected void SetAlphabetRowScrollViewVisibility(bool visible)
        {
            SetAlphabetRowScrollViewVisibility(MainActivityBase, alphabetRowScrollView, visible);
        }

        /// <summary>
        /// Shows the scroll view only when both the caller asks for it and HideAppIndex is off. Any
        /// exception, such as a scroll view that has not been found yet, is logged and the
        /// visibility is left unchanged.
        /// </summary>
        private static void SetAlphabetRowScrollViewVisibility(MainActivityBase mainActivityBase, ScrollView scrollView, bool visible)
        {
            try
            {
                scrollView.Visibility = (visible && !mainActivityBase.LauncherSettings.HideAppIndex) ?
                                            ViewStates.Visible : ViewStates.Gone;
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"{nameof(SetAlphabetRowScrollViewVisibility)}. Exception: {ex}");
            }
        }

        private void LauncherAgnosticSettings_UserProfileIconChanged(object sender, EventArgs e)
        {
            SetUserIcon();
        }

        private void LauncherAgnosticSettings_UserProfileNameChanged(object sender, EventArgs e)
        {
            // Clears the throttle timestamp so SetUserName builds the new greeting now instead of
            // waiting up to a minute.
            dateTimeWhenUserNameWasLastCalculated = DateTime.MinValue;
            SetUserName();
        }

        protected virtual void AppService_AppLabelChanged(object sender, EventArgs e)
        {
            UpdateExpandableListViewData();
        }

        private void LauncherSettings_HideUserProfileSettingChanged(object sender, EventArgs e)
        {
            userInfoLayout.Visibility = MainActivityBase.LauncherSettings.HideUserProfile ? ViewStates.Gone : ViewStates.Visible;
        }
        
        private void LauncherSettings_HideAppSearchViewSettingChanged(object sender, EventArgs e)
        {
            searchStartViewAppsLayout.Visibility = MainActivityBase.LauncherSettings.HideAppSearchView ? ViewStates.Gone : ViewStates.Visible;
            ReSetStartViewHeight();
        }

        protected virtual void AppService_RecentlyUsedAppsChanged(object sender, EventArgs e)
        {
            // Only the recently-used section is refreshed here; the full app list and the
            // fresh-apps list stay as they were.
            expandableListViewAdapter.UpdateRecentlyUsedApps(MainActivityBase.AppService.GetUnsecuredRecentlyUsedApps());
        }

        protected virtual void LauncherSettings_TileWidthChanged(object sender, EventArgs e)
        {
            // Resizes every existing tile to the current tile geometry.
            UpdatedTilesSizeInList(tiledAppControlList);
        }

        protected void UpdatedTilesSizeInList(List<TiledAppControl> tilesList)
        {
            if (tilesList == null || tilesList.Count == 0)
                return;

            // X is taken as the tile width and Y as the height.
            Android.Graphics.Point tileGeometry = TiledAppControl.GetSizeOfTile(MainActivityBase);

            foreach (TiledAppControl tileControl in tilesList)
            {
                ViewGroup.LayoutParams layoutParams = tileControl.LayoutParameters;
                layoutParams.Width = tileGeometry.X;
                layoutParams.Height = tileGeometry.Y;
                // Assigning the params back triggers the relayout; changing the fields of the
                // object alone would not.
                tileControl.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// Finds the recycle bin tile by comparing each tile's PackageName with the recycle bin
        /// folder path, then sets the icon for the current fill state. The loop does not stop at
        /// the first match, so every matching tile is updated.
        /// </summary>
        private void RecycleBinMappingData_RecycleBinFillStateChanged(object sender, EventArgs e)
        {
            foreach (TiledAppControl tileControl in tiledAppControlList)
            {
                bool isRecycleBinApp = (tileControl.PackageName == MainActivityBase.MemoryService.RecycleBinFolderPath);
                if (!isRecycleBinApp)
                {
                    continue;
                }

                tileControl.SetIconResource(MainActivityBase.RecycleBinMappingData.RecycleBinIconResource);
            }
        }

        public override bool OnDragEvent(DragEvent e)
        {
            DragAction action = e.Action;

            // Only Drop is handled here, and it goes to the app service's pinned-apps drop
            // handler. Every other drag action returns true, which tells Android this view keeps
            // receiving events for the drag.
            switch (action)
            {
                case DragAction.Drop:
                    {
                        return MainActivityBase.AppService.HandleViewDropForPinnedAppsContainer(e, false);
                    }
            }

            return true;
        }

        protected virtual void LauncherSettings_TiledAppsSettingsChanged(object sender, EventArgs e)
        {
            // A change to the pinned-label setting rebuilds every tile, because labels are set up
            // when a tile is initialized.
            InitializeTiledAppsView();
        }

        /// <summary>
        /// Rebuilds the tile grid from scratch. It removes and disposes all tiles, sets the column
        /// count from settings, and adds one tile per pinned app in service order. It then makes
        /// one recycle bin icon pass at the end, instead of one per tile. An exception is logged,
        /// and the grid keeps whatever tiles were added before it.
        /// </summary>
        protected virtual void InitializeTiledAppsView()
        {
            Log.Info(TAG, "Inside InitializeTiledAppsView");

            try
            {
                // Without the grid there is nothing to rebuild, and the list is not cleared
                // either.
                if (pinnedAppsGridLayout == null)
                    return;

                ClearTileAppGrid(tiledAppControlList, pinnedAppsGridLayout);

                pinnedAppsGridLayout.ColumnCount = MainActivityBase.LauncherSettings.TiledAppsColumnsCount;

                List<App> tiledApps = MainActivityBase.AppService.GetUnsecuredTiledApps();

                foreach(App app in tiledApps)
                {
                    InflateNewTiledApp(app, false);
                }

                RecycleBinMappingData_RecycleBinFillStateChanged(null, null);
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"{nameof(InitializeTiledAppsView)}. Exception: {ex}");
            }
        }

        private void AppService_TiledAppsChanged(object sender, EventArgs e)
        {
            InitializeTiledAppsView();
        }

        protected virtual async Task AppService_AppsRemovedOrAddedAsync(object sender, EventArgs e)
        {
            // Task.Delay(0) returns an already completed task. The method therefore continues at
            // once on the thread that raised the event.
            await Task.Delay(0);
            
            UpdateExpandableListViewData();
            InitializeTiledAppsView();
        }

        /// <summary>
        /// The events this handles come from background threads, and Android views may only be
        /// changed on the UI thread, so the work is posted there.
        /// </summary>
        protected virtual void AppService_HiddenAppsStatusChanged(object sender, EventArgs e)
        {
            ((Android.App.Activity)MainActivityBase).RunOnUiThread(() =>
            {
                UpdateExpandableListViewData();
                InitializeTiledAppsView();
            });
        }

        private void LauncherSettings_TilesColorChanged(object sender, EventArgs e)
        {
            // Reads the tile colour once and applies it to every tile.
            Color IconColorTint = ThemeUtilities.TileColor;
            foreach (TiledAppControl appControl in tiledAppControlList)
            {
                appControl.SetTileBackgroundColor(IconColorTint);
            }
        }

        private async void OnEditUserInfoButtonClickAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            // The press animation finishes before the window opens. The window docks on the left
            // for right-to-left layouts and on the right otherwise, and opens at the
            // Personalization ribbon page.
            await BaseUtilities.ShowPressEffectAsync(button);
            DesktopAffiliation affiliation = MainActivityBase.DeviceConstants.IsRtl ? DesktopAffiliation.Left : DesktopAffiliation.Right;
            MainActivityBase.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", affiliation, RibbonButtonIds.Personalization);
        }

        /// <summary>
        /// Static, so other classes can use it as a click handler; it reaches the activity through
        /// MainActivityBase.MainActivityInstance.
        /// </summary>
        public static async void OnPaymentButtonClickAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            MainActivityBase.MainActivityInstance.BillingService.ShowPaymentDialog();
        }

        public static async void OnImagesButtonClickAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
            StorageMediaType mediaType = StorageMediaType.Images;
            string breadCrumbPath = mainActivity.GetString(Resource.String.galleries);
            string folderName = string.Empty;
            // The window id comes from the gallery breadcrumb, the media type and an empty folder
            // name. The same three values make up the navigation step passed to the new window.
            string windowId = BaseUtilities.GetWindowViewId(breadCrumbPath, mediaType.ToString(), folderName);

            // Called with a null target before the folder window opens; the out flag is not used.
            BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out bool newHiddenTabFoundOnThisCycle, false);
            
            NavigationStep navigationStep = new NavigationStep(mediaType, windowId, breadCrumbPath, folderName);

            DesktopAffiliation affiliation = mainActivity.DeviceConstants.IsRtl ? DesktopAffiliation.Left : DesktopAffiliation.Right;

            await mainActivity.WindowsManagerBase.CreateNewWindowAsync("FolderView", windowId, affiliation, navigationStep);
        }

        /// <summary>
        /// Builds the power popup menu each time. It wires one click handler that switches on the
        /// item id, inflates the menu resource, hides the items whose system screen is missing on
        /// this device, and shows the menu. Any exception while building the menu is logged.
        /// </summary>
        public static async void OnPowerButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                View button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);

                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;

                IconizedMenu menu = new IconizedMenu(mainActivity, button);
                menu.SetMenuItemClickedEventHandler((menuItemSender, menuItemArgs) =>
                {
                    PopupMenuItemControl view = (PopupMenuItemControl)menuItemSender;

                    switch (view.ItemId)
                    {
                        case Resource.Id.menu_airplaneMode:
                            mainActivity.LauncherWifiService.LaunchAirplanModeSettings();
                            break;

                        case Resource.Id.menu_changeLauncher:
                            mainActivity.TryStartActivityForResult(mainActivity.PermissionsManager.ChangeLauncherIntent, 0,  Resource.String.unableToOpenAndroidSettings, "OnPowerButtonClick.menu_changeLauncher");
                            break;

                        case Resource.Id.menu_doNotDisturb:
                            // Do Not Disturb is switched on only when the permission check passes
                            // for the given request id; otherwise the menu click does nothing
                            // here.
                            if (mainActivity.PermissionsManager.CheckDontDisurbPermission(PermissionsManager.DoNotDisturbPermissionRequestId))
                            {
                                Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)mainActivity.GetSystemService(Context.NotificationService);
                                notificationManager.UpdateDoNotDisturbMode(true);
                            }
                            break;

                        case Resource.Id.menu_restart:
                            mainActivity.RestartLauncher();
                            break;

                        case Resource.Id.menu_lockDevice:
                            mainActivity.DeviceAdminService.LockDevice();
                            break;

                        case Resource.Id.menu_powerMode:
                            // The power-mode item shows the power options scroll view through the
                            // shared visibility helper instead of opening a window.
                            BaseUtilities.UpdateDynamicViewsVisibility(MainActivityBase.MainActivityInstance, Resource.Id.powerPackOptionsScrollView, out bool newHiddenTabFoundOnThisCycle, false);
                            break;
                    }
                });

                menu.Inflate(Resource.Menu.start_view_more_menu, null);

                // Each hide runs after Inflate, because the item ids must exist in the menu before
                // they can be hidden.
                if (!mainActivity.PermissionsManager.DoesChangeLauncherIntentExistOnDevice())
                {
                    menu.HideMenuItem(Resource.Id.menu_changeLauncher);
                }

                if (!mainActivity.PermissionsManager.DoesWirelessIntentExistOnDevice())
                {
                    menu.HideMenuItem(Resource.Id.menu_airplaneMode);
                }

                if (!mainActivity.PermissionsManager.DoesDoNotDisturbIntentExistOnDevice())
                {
                    menu.HideMenuItem(Resource.Id.menu_doNotDisturb);
                }

                menu.Show();
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"{nameof(OnPowerButtonClickAsync)}. Exception: {ex}");
            }
        }

        private async void OnPersonalizeButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                // A null sender means the call came from the Ctrl+P shortcut, so there is no
                // button to animate.
                if (sender != null)
                {
                    View button = (View)sender;
                    await BaseUtilities.ShowPressEffectAsync(button);
                }

                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;

                // Docks on the left for right-to-left layouts or when the taskbar is vertical on
                // the left; otherwise on the right.
                DesktopAffiliation affiliation = ((mainActivity.DeviceConstants.IsRtl ||
                    mainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.LeftVertical)) ?
                    DesktopAffiliation.Left : DesktopAffiliation.Right;

                BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out bool newHiddenTabFoundOnThisCycle, false);
                await mainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", affiliation);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"{nameof(OnPersonalizeButtonClickAsync)}. Exception: {ex}");
            }
        }

        /// <summary>
        /// Opens the resize dialog. If the panel was never initialized, OnPopulateView offers a
        /// launcher restart and the method returns. Otherwise it collapses the option panel,
        /// replaces any earlier resize control, picks the Windows 10 or Windows 11 control by mode,
        /// and shows it in a transparent dialog. Any failure shows a toast and sends an error
        /// report.
        /// </summary>
        public virtual async void OnResizeButtonClickAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            OnPopulateView();

            if (!initialized)
                return;

            await Task.Delay(0);

            try
            {
                ExpandOrContractOptionButtonsPanel(MainActivityBase, false);

                string dialogFragmentTag = "startViewResize_fragment";

                // Disposes the previous control first, so that only the new control is subscribed
                // to DialogClosed.
                DisposeResizeControl();

                // To avoid calling virtual method of base class from constructor of base class
                startViewResizeControl = !MainActivityBase.LauncherSettings.IsWindows11Mode ? 
                    new StartViewWin10ResizeControl(MainActivityBase) : 
                    new StartViewWin11ResizeControl(MainActivityBase);
                
                dialogFrag = new TransparentDialogFragment(startViewResizeControl);
                
                // Initialize is called after the fragment is built, and DialogClosed is subscribed
                // before the dialog is shown, so a close is never missed.
                startViewResizeControl.Initialize();
                startViewResizeControl.DialogClosed += StartViewResizeControl_DialogClosed;
                
                dialogFrag.Show(MainActivityBase.FragmentManager, dialogFragmentTag);
            }
            catch(Exception ex)
            {
                BaseUtilities.ShowToast(MainActivityBase, Resource.String.unableToResize, ToastLength.Long);
                BaseUtilities.SendEmailForBenignException(MainActivityBase, ex, "Error during OnResizeButtonClick");
            }
        }

        private void StartViewResizeControl_DialogClosed(object sender, EventArgs e)
        {
            // The dialog can close after this panel was disposed; in that case nothing is touched.
            if (IsDisposed)
                return;

            try
            {
                // Dismisses the fragment, then disposes the control. Exceptions from either step
                // are swallowed.
                dialogFrag.Dismiss();
                DisposeResizeControl();
            }
            catch
            {
                /* Ignored */
            }
        }

        private void DisposeResizeControl()
        {
            if (startViewResizeControl != null)
            {
                // Unsubscribes before disposing, so a close event from the disposed control cannot
                // call back into this panel.
                startViewResizeControl.DialogClosed -= StartViewResizeControl_DialogClosed;
                startViewResizeControl?.Dispose();
            }
        }

        private async void OnSettingsButtonClick(object sender, EventArgs e)
        {
            if (sender != null)
            {
                View button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);
            }

            MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;

            BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out bool newHiddenTabFoundOnThisCycle, false);

            // Opens the system Android Settings screen. If it cannot start, the
            // unableToOpenAndroidSettings message is shown through TryStartActivityForResult.
            Intent intent = new Intent(Android.Provider.Settings.ActionSettings);
            mainActivity.TryStartActivityForResult(intent, 0, Resource.String.unableToOpenAndroidSettings, "OnSettingsButtonClick");
        }

        protected virtual async Task NotificationDataList_NotificationDataChangedAsync(object sender, AppPackageListEventArgs e)
        {
            // Notification events can arrive after this panel was disposed, and the tile list must
            // not be touched then.
            if (IsDisposed)
            {
                return;
            }

            await Task.Delay(0);

            // Only tiles whose packages appear in the event are updated.
            UpdateBadgeCountFromTiles(tiledAppControlList, e.PackageNames);
        }

        /// <summary>
        /// Looks up each changed package among the tiles; packages without a tile are skipped. The
        /// badge update is posted to the UI thread, and the count is read inside that callback, so
        /// it reflects the state when the callback runs. Exceptions at both levels are swallowed,
        /// so one failing package does not stop the others.
        /// </summary>
        protected void UpdateBadgeCountFromTiles(List<TiledAppControl> tiles, List<string> packagesWithBadgeCountChange)
        {
            try
            {
                packagesWithBadgeCountChange.ForEach(t =>
                {
                    TiledAppControl tile = AppServiceBase.FindUniqueItem(tiles, new AppUniqueInfo(t));

                    if (tile != null)
                    {
                        ((Android.App.Activity)MainActivityBase).RunOnUiThread(() =>
                        {
                            try
                            {
                                tile.BadgeCount = MainActivityBase.NotificationDataList.GetBadgeCount(t);
                            }
                            catch
                            {
                                /* Ignored */
                            }
                        });
                    }
                });
            }
            catch
            {
                /* Ignored */
            }
        }

        /// <summary>
        /// Adds one tile for the app unless it is null or already has a tile. The duplicate check
        /// keeps repeated AppsTiled events from doubling tiles. The grid and tiledAppControlList
        /// receive the tile in the same order.
        /// </summary>
        private void InflateNewTiledApp(App app, bool checkRecycleBinIcon = false)
        {
            if (app == null)
                return;

            TiledAppControl appControl = AppServiceBase.FindUniqueItem(tiledAppControlList, app);
            if (appControl != null)
            {
                return;
            }

            appControl = new TiledAppControl(MainActivityBase);
            appControl.Initialize(app, true);

            // Outside Windows 11 mode the tiles container is shown as soon as any tile exists; in
            // Windows 11 mode its visibility is left alone.
            if (!MainActivityBase.LauncherSettings.IsWindows11Mode)
            {
                tiledAppsLayout.Visibility = ViewStates.Visible;
            }

            pinnedAppsGridLayout.AddView(appControl);
            tiledAppControlList.Add(appControl);

            if (checkRecycleBinIcon)
            {
                // The rebuild path passes false and makes one recycle bin pass at the end, instead
                // of one pass per tile.
                RecycleBinMappingData_RecycleBinFillStateChanged(null, null);
            }
        }

        //---------------------------------------------------------------------------------------------------

        private void InitializeExpandableListView()
        {
            alphabetGridScrollView = FindViewById<ScrollView>(Resource.Id.alphabetGridScrollView);
            alphabetRowScrollView = FindViewById<ScrollView>(Resource.Id.alphabetRowScrollView);

            alphabetGridLayout = FindViewById<GridLayout>(Resource.Id.alphabetGridLayout);
            alphabetRowLayout = FindViewById<GridLayout>(Resource.Id.alphabetRowLayout);

            // Touches on the side index go to OnTouch, which turns the touch height into a group
            // index.
            alphabetRowLayout.SetOnTouchListener(this);

            appListViewLayout = FindViewById<LinearLayout>(Resource.Id.appListViewLayout);
            expandableListView = FindViewById<ExpandableListView>(Resource.Id.expandableListView);

            // The subclass sizes the panel before the adapter is attached.
            ReSetStartViewHeight();
            ReSetStartViewWidth();

            expandableListViewAdapter = new AppExpandableListAdapter(expandableListView, false);
            expandableListView.SetAdapter(expandableListViewAdapter);
            // The adapter handles group-header clicks itself.
            expandableListView.SetOnGroupClickListener(expandableListViewAdapter);

            expandableListViewAdapter.OnFreshAppsClearButtonPressed += Adapter_OnFreshAppsClearButtonPressed;
            expandableListViewAdapter.OnLabelButtonPressed += ExpandableListViewAdapter_OnLabelButtonPressed;
            // Every data change in the adapter, including search filtering, rebuilds the side
            // index so its letters match the visible groups.
            expandableListViewAdapter.DataSetChanged += ExpandableListViewAdapter_DataSetChanged;
        }

        private void ExpandableListViewAdapter_DataSetChanged(object sender, EventArgs e)
        {
            PopulateAlphabetLayout(alphabetRowLayout, false);
        }

        /// <summary>
        /// Pulls all apps, recently used apps (null in Windows 11 mode, so the adapter gets no
        /// recent list) and freshly installed apps. It updates FreshAppsAvailable and calls the
        /// subclass hook, then hands all three lists to the adapter. Any exception is swallowed and
        /// the list keeps its old data.
        /// </summary>
        private void UpdateExpandableListViewData()
        {
            try
            {
                List<App> appPackageList = MainActivityBase.AppService.GetUnsecuredAppPackages();
                
                List<App> appPackageListRecentlyUsed = MainActivityBase.LauncherSettings.IsWindows11Mode ? null : 
                        MainActivityBase.AppService.GetUnsecuredRecentlyUsedApps();

                List<App> appPackageListFreshlyInstalled = MainActivityBase.AppService.GetUnsecuredFreshApps();
                FreshAppsAvailable = (appPackageListFreshlyInstalled.Count > 0);

                OnFreshAppStatusChange();

                // The ?. lets this run before the adapter exists; in that case only the fresh-apps
                // flag and the hook are updated.
                expandableListViewAdapter?.UpdateAllLists(appPackageList, appPackageListRecentlyUsed, appPackageListFreshlyInstalled);
            }
            catch { }
        }

        /// <summary>
        /// Hook for subclasses, called each time FreshAppsAvailable is recomputed or cleared.
        /// </summary>
        protected virtual void OnFreshAppStatusChange()
        {
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                // Each time the panel becomes visible, a list that had been scrolled down is moved
                // back to the first group.
                if (value == ViewStates.Visible)
                {
                    if (expandableListView != null && expandableListView.FirstVisiblePosition > 0)
                    {
                        expandableListView.SetSelectionFromTop(0, 0);
                    }
                }

                base.Visibility = value;
            }
        }

        public bool FreshAppsAvailable { get; private set; }

        /// <summary>
        /// Tapping a group label swaps the list and side index for the full letter grid, which is
        /// rebuilt with clickable cells.
        /// </summary>
        protected virtual void ExpandableListViewAdapter_OnLabelButtonPressed(object sender, System.EventArgs e)
        {
            appListViewLayout.Visibility = ViewStates.Gone;

            SetAlphabetRowScrollViewVisibility(false);

            alphabetGridScrollView.Visibility = ViewStates.Visible;

            PopulateAlphabetLayout(alphabetGridLayout, true);
        }

        /// <summary>
        /// Disposes and removes the old cells, then creates one cell per filtered group name. Group
        /// names longer than one character are kept only when they equal the hash or star symbol
        /// strings, which are shown as their description strings; all other long names are skipped.
        /// The loop index still counts skipped groups, so each cell's Tag is the adapter group
        /// index. For example, if group 2 is skipped, the cells carry Tags 0, 1 and 3. Exceptions
        /// are logged.
        /// </summary>
        private void PopulateAlphabetLayout(GridLayout gridLayout, bool organizeColumns)
        {
            try
            {
                DeviceConstants deviceConstants = MainActivityBase.DeviceConstants;

                DisposeExistingAlphabetRowButtons(gridLayout);
                
                gridLayout.RemoveAllViews();

                List<string> filteredGroupNames = expandableListViewAdapter.FilteredGroupNames;

                int count = filteredGroupNames.Count;
                int tinyMargin = MainActivityBase.DeviceConstants.TinyMargin;
                // The grid uses square ButtonSize cells with medium text. The side index uses
                // indexLetterWidth by indexLetterHeight with tiny or small text, depending on the
                // small-font setting.
                int buttonWidth = organizeColumns ? deviceConstants.ButtonSize : indexLetterWidth;
                int buttonHeight = organizeColumns ? deviceConstants.ButtonSize : indexLetterHeight;
                int buttonTextSize = organizeColumns ? deviceConstants.MediumTextSize : MainActivityBase.LauncherSettings.MakeAppIndexFontSmall ? deviceConstants.TinyTextSize : deviceConstants.SmallTextSize;

                string hashSymbol = MainActivityBase.GetString(Resource.String.hashSymbol);
                string starSymbol = MainActivityBase.GetString(Resource.String.starSymbol);

                for (int i = 0; i < count; i++)
                {
                    string g = filteredGroupNames[i];

                    if(g.Length > 1)
                    {
                        if(g == hashSymbol)
                        {
                            g = MainActivityBase.GetString(Resource.String.hashSymbolDescription);
                        }
                        else if (g == starSymbol)
                        {
                            g = MainActivityBase.GetString(Resource.String.starSymbolDescription);
                        }      
                        else
                        {
                            continue;
                        }
                    }
                    
                    CustomFontTextView2 button = new CustomFontTextView2(MainActivityBase)
                    {
                        Text = g,
                        TextSize = buttonTextSize,
                        Tag = i
                    };

                    gridLayout.AddView(button);

                    // Layout params are read only after AddView, because AddView gives a new child
                    // default params when it has none.
                    ViewGroup.LayoutParams lp = button.LayoutParameters;
                    lp.Width = buttonWidth;
                    lp.Height = buttonHeight;
                    button.Gravity = GravityFlags.Center;
                    button.LayoutParameters = lp;

                    button.Tag = i;

                    if (organizeColumns)
                    {
                        // Only grid cells get click handlers; the side index is driven by the
                        // touch listener on its layout.
                        BaseUtilities.ConfigureAsyncButtonHandlers(button, OnLetterButtonClickAsync);
                    }
                }

                if(organizeColumns)
                {
                    // The space reserved to the right is the panel width plus two tiny margins.
                    // For a 600-pixel panel and a 4-pixel margin, that is 600 + 8 = 608.
                    int rightMargin = MainActivityBase.LauncherSettings.GetStartViewWidth() + (2 * tinyMargin);

                    BaseUtilities.OrganizeGridLayoutColumns(gridLayout, rightMargin, buttonWidth);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"{nameof(PopulateAlphabetLayout)}. Exception: {ex}");
            }
        }

        /// <summary>
        /// Down and Move events map the touch y to a group index by integer division. For a cell
        /// height of 40 and y = 130, 130/40 = 3, so group 3 is selected. The list jumps only when
        /// the index changes, and Up clears the stored index. It returns true for every event,
        /// because a false on Down would stop Android from sending the Move and Up events of the
        /// gesture.
        /// </summary>
        bool View.IOnTouchListener.OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    {
                        int y = (int)e.GetY();
                        int groupIndex = y / indexLetterHeight;
                        if (groupIndex != earlierGroupIndex)
                        {
                            OnLetterButtonClick(groupIndex);
                        }

                        earlierGroupIndex = groupIndex;
                    }
                    break;

                case MotionEventActions.Up:
                    earlierGroupIndex = -1;
                    break;
            }
            return true;
        }

        private async void OnLetterButtonClickAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            // The Tag holds the adapter group index set in PopulateAlphabetLayout, not the cell's
            // position in the grid.
            OnLetterButtonClick((int)button.Tag);
        }

        /// <summary>
        /// Returns from the letter grid to the list, shows the side index if settings allow it, and
        /// selects the chosen group.
        /// </summary>
        protected virtual void OnLetterButtonClick(int letterIndex)
        {
            alphabetGridScrollView.Visibility = ViewStates.Gone;

            appListViewLayout.Visibility = ViewStates.Visible;
            
            SetAlphabetRowScrollViewVisibility(true);

            expandableListView.SetSelectedGroup(letterIndex);
        }

        private void Adapter_OnFreshAppsClearButtonPressed(object sender, EventArgs e)
        {
            try
            {
                // Clears the fresh apps in the service and in the adapter, then resets the flag
                // and notifies subclasses, the same as a data refresh would.
                MainActivityBase.AppService.ClearFreshlyInstalledApps();
                expandableListViewAdapter.RemoveFreshApps();

                FreshAppsAvailable = false;
                OnFreshAppStatusChange();
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"{nameof(Adapter_OnFreshAppsClearButtonPressed)}. Exception: {ex}");
            }
        }

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");
            // Runs only after Initialize. It clears the search box without submitting, collapses
            // the option panel, and refreshes the greeting if a minute has passed.
            if (initialized)
            {
                await Task.Delay(0);
                
                startViewAppsSearchBox?.SetQuery(string.Empty, false);

                ExpandOrContractOptionButtonsPanel(MainActivityBase, false);

                SetUserName();
            }
        }

        protected override void OnPopulateView()
        {
            // A panel that failed to initialize shows a dialog offering a launcher restart instead
            // of populating.
            if (!initialized)
            {
                BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivityBase, Resource.String.initializationError);
            }
        }

        /// <summary>
        /// No recurring work; returns false right after a completed Task.Delay(0).
        /// </summary>
        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }

        bool SearchView.IOnQueryTextListener.OnQueryTextChange(string newText)
        {
            // Both typing and submitting filter the list at once.
            return ExecuteSearch(newText);
        }

        bool SearchView.IOnQueryTextListener.OnQueryTextSubmit(string query)
        {
            return ExecuteSearch(query);
        }

        /// <summary>
        /// Runs the adapter filter and then the subclass hook. Exceptions are swallowed. It returns
        /// false, so the SearchView still does its own default handling of a submit.
        /// </summary>
        private bool ExecuteSearch(string query)
        {
            try
            {
                expandableListViewAdapter.Filter.InvokeFilter(query);
                OnSearchKeyPressed();
            }
            catch
            {
                /* Ignored */
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose runs only once, and the base class is still called last.
            if (IsDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // Click handlers are removed before the buttons are disposed.
                BaseUtilities.RemoveButtonHandlers(paymentButton, OnPaymentButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(imagesButton, OnImagesButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(powerButton, OnPowerButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(personalizeButton, OnPersonalizeButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(settingsButton, OnSettingsButtonClick);
                BaseUtilities.RemoveButtonHandlers(resizeButton, OnResizeButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(editUserInfoIcon, OnEditUserInfoButtonClickAsync);

                // These views are found again by id instead of through the fields set in
                // Initialize.
                FindViewById<ImageView>(Resource.Id.userIcon)?.Dispose();
                FindViewById<TextView>(Resource.Id.userNameView)?.Dispose();
                FindViewById<CustomFontTextView>(Resource.Id.editUserInfoIcon)?.Dispose();
                FindViewById<CardView>(Resource.Id.userIconCard)?.Dispose();

                paymentButton?.Dispose();
                imagesButton?.Dispose();
                powerButton?.Dispose();
                personalizeButton?.Dispose();
                settingsButton?.Dispose();
                resizeButton?.Dispose();
                
                // MainActivityBase could be null while this object is being disposed, because static instance of main activity becomes null on app exit
                if (MainActivityBase != null && MainActivityBase.LauncherSettings != null)
                {
                    MainActivityBase.LauncherSettings.DoNotShowTilesInThemeColorSettingChanged -= LauncherSettings_TilesColorChanged;
                    MainActivityBase.LauncherSettings.TilesColorChanged -= LauncherSettings_TilesColorChanged;
                    MainActivityBase.LauncherSettings.PinnedAppsLabelHideSettingChanged -= LauncherSettings_TiledAppsSettingsChanged;
                    MainActivityBase.LauncherSettings.MakeProfilePicRoundSettingChanged -= LauncherSettings_MakeProfilePicRoundSettingChanged;
                    
                    MainActivityBase.LauncherSettings.HideUserProfileSettingChanged -= LauncherSettings_HideUserProfileSettingChanged;
                    MainActivityBase.LauncherSettings.ProfilePicSizeSettingChanged -= LauncherSettings_ProfilePicSizeSettingChanged;
                    
                    MainActivityBase.LauncherSettings.HideAppSearchViewSettingChanged -= LauncherSettings_HideAppSearchViewSettingChanged;
                    MainActivityBase.LauncherSettings.HideAppIndexSettingChanged -= LauncherSettings_HideAppIndexSettingChanged;
                    MainActivityBase.LauncherSettings.MakeAppIndexFontSmallSettingChanged -= LauncherSettings_MakeAppIndexFontSmallSettingChanged;
                    MainActivityBase.LauncherSettings.DesktopAppLabelSizeChanged -= LauncherSettings_StartPanelAppLabelSizeChanged;
                    MainActivityBase.LauncherSettings.DesktopAppSizeChanged -= LauncherSettings_StartPanelAppSizeChanged;
                    MainActivityBase.LauncherSettings.StartPanelAppLabelSizeChanged -= LauncherSettings_StartPanelAppLabelSizeChanged;
                    MainActivityBase.LauncherSettings.StartPanelAppSizeChanged -= LauncherSettings_StartPanelAppSizeChanged;
                    MainActivityBase.LauncherSettings.HideSubscriptionButtonOnTaskbarSettingChanged -= LauncherSettings_HideSubscriptionButtonOnTaskbarSettingChanged;
                    MainActivityBase.LauncherSettings.HideAndroidSettingsButtonSettingChanged -= LauncherSettings_HideAndroidSettingsButtonSettingChanged;
                }

                if (MainActivityBase != null && MainActivityBase.LauncherAgnosticSettings != null)
                {
                    MainActivityBase.LauncherAgnosticSettings.UserProfileNameChanged -= LauncherAgnosticSettings_UserProfileNameChanged;
                    MainActivityBase.LauncherAgnosticSettings.UserProfileIconChanged -= LauncherAgnosticSettings_UserProfileIconChanged;
                }

                if (MainActivityBase != null && MainActivityBase.KeyboardService != null)
                {
                    MainActivityBase.KeyboardService.CtrlPClicked -= KeyboardService_CtrlPClicked;
                    MainActivityBase.KeyboardService.CtrlIClicked -= KeyboardService_CtrlIClicked;
                }

                if (MainActivityBase != null && MainActivityBase.AppService != null)
                {
                    MainActivityBase.AppService.AppUninstalledBackgroundThread -= AppService_HiddenAppsStatusChanged;
                    MainActivityBase.AppService.AppsTiled -= AppService_AppsTiled;
                    MainActivityBase.AppService.AppsRemovedOrAddedAsync -= AppService_AppsRemovedOrAddedAsync;
                    MainActivityBase.AppService.AppUnhiddenOnBackgroundThread  -= AppService_HiddenAppsStatusChanged;
                    MainActivityBase.AppService.TiledAppsChanged -= AppService_TiledAppsChanged;
                    MainActivityBase.RecycleBinMappingData.RecycleBinFillStateChanged -= RecycleBinMappingData_RecycleBinFillStateChanged;

                    MainActivityBase.AppService.RecentlyUsedAppsChanged -= AppService_RecentlyUsedAppsChanged;
                    MainActivityBase.AppService.AppLabelChanged -= AppService_AppLabelChanged;
                }

                if (MainActivityBase != null && MainActivityBase.NotificationDataList != null)
                {
                    MainActivityBase.NotificationDataList.NotificationDataChangedAsync -= NotificationDataList_NotificationDataChangedAsync;
                }

                if (startViewResizeControl != null)
                {
                    startViewResizeControl.DialogClosed -= StartViewResizeControl_DialogClosed;
                }

                // Unhooks the adapter events and empties the list view before disposing the
                // adapter and the view, so no callback reaches a disposed adapter.
                if (expandableListView != null)
                {
                    expandableListViewAdapter.OnFreshAppsClearButtonPressed -= Adapter_OnFreshAppsClearButtonPressed;
                    expandableListViewAdapter.OnLabelButtonPressed -= ExpandableListViewAdapter_OnLabelButtonPressed;
                    expandableListViewAdapter.DataSetChanged -= ExpandableListViewAdapter_DataSetChanged;

                    expandableListView.DisposeAndRemoveChildren(false);
                    expandableListView.SetAdapter(null);
                    expandableListView.OnItemClickListener = null;
                    expandableListViewAdapter?.Dispose();
                    expandableListViewAdapter = null;
                    expandableListView?.Dispose();
                }

                startViewAppsSearchBox?.SetOnQueryTextListener(null);
                startViewAppsSearchBox?.Dispose();

                // Removes the letter click handlers and disposes the cells of both the grid and
                // the side index.
                DisposeExistingAlphabetRowButtons(alphabetGridLayout);
                DisposeExistingAlphabetRowButtons(alphabetRowLayout);

                // Disposes every tile and empties tiledAppControlList.
                ClearTileAppGrid(tiledAppControlList, pinnedAppsGridLayout);
                
                DisposeResizeControl();

                Log.Debug(TAG, "Disposed");
            }

            // Call back at end
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches the letter click handler from each child and disposes it. The children stay
        /// attached to the layout; PopulateAlphabetLayout removes them right after calling this.
        /// </summary>
        private void DisposeExistingAlphabetRowButtons(GridLayout gridLayout)
        {
            if (gridLayout == null)
                return;

            int childCount = gridLayout.ChildCount;
            for(int i=0; i<childCount; i++)
            {
                View viewChild = gridLayout.GetChildAt(i);
                BaseUtilities.RemoveButtonHandlers(viewChild, OnLetterButtonClickAsync);
                viewChild.Dispose();
            }
        }

        /// <summary>
        /// Removes the tiles from the grid first, then disposes each one, then empties the list. If
        /// either argument is null, nothing is changed.
        /// </summary>
        protected static void ClearTileAppGrid(List<TiledAppControl> tilesList, GridLayout tilesGrid)
        {
            if (tilesGrid == null || tilesList == null)
                return;

            tilesGrid.RemoveAllViews();

            foreach (TiledAppControl control in tilesList)
            {
                control.Dispose();
            }

            tilesList.Clear();
        }

        //-----------------------------------------------------------------

        public abstract void ExpandOrContractOptionButtonsPanel(MainActivityBase MainActivity, bool? expandNullable);
        /// <summary>
        /// Subclasses size the panel. They are called at setup and whenever the search box is shown
        /// or hidden.
        /// </summary>
        protected abstract void ReSetStartViewHeight();
        /// <summary>
        /// Subclasses recompute the panel width. They are called at setup and whenever the side
        /// index setting changes.
        /// </summary>
        protected abstract void ReSetStartViewWidth();
        /// <summary>
        /// Called after each search filter runs.
        /// </summary>
        protected abstract void OnSearchKeyPressed();

        //-----------------------------------------------------------------
    }
}
