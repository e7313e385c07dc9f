/*
 * A settings page for the launcher's start panel. It inflates a layout, fills each switch, seek
 * bar and size control from the stored launcher settings, and writes every user change straight
 * back through LauncherSettings or LauncherAgnosticSettings. InitializeView needs the layout that
 * DrawViews inflates, because every FindViewById looks up a child of it. The page also listens for
 * launcher style changes so the column controls can be hidden in Windows 11 mode. Closing the page
 * disposes it, which detaches every handler before the child controls are disposed.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// The class is also the seek bar listener, so both seek bars report to one OnProgressChanged
    /// and are told apart by their Tag strings.
    /// </summary>
    public class PersonalizeStartPanelSettings : PersonalizeSettingsBase, SeekBar.IOnSeekBarChangeListener
    {
        /// <summary>
        /// Log tag built from the class name, used by the Info and Debug log calls below.
        /// </summary>
        static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeStartPanelSettings).Name;

        /// <summary>
        /// Tag strings put on the two seek bars in InitializeView and compared in OnProgressChanged
        /// to tell which bar moved.
        /// </summary>
        private const string TiledAppColumnsSeekbarTag = "Tiled";
        private const string RecentviewAppsCountBarTag = "Recent";

        private TextView tiledAppsColumnsCountView;
        private AndroidX.AppCompat.Widget.AppCompatSeekBar tiledAppsColumnsCountBar;

        private TextView recentViewAppsCountView;
        private AndroidX.AppCompat.Widget.AppCompatSeekBar recentviewAppsCountBar;

        /// <summary>
        /// Column bounds are copied from DeviceConstants in InitializeView. A seek bar starts at
        /// zero, so its progress is offset by the minimum.
        /// </summary>
        private int pinnedAppsColumnsCountMax;
        private int pinnedAppsColumnsCountMin;

        private IconizedSwitch showPinningAppsLabel;
        private IconizedSwitch showAppSearchViewSwitch;
        private IconizedButton resizeStartPannelButton;
        private IconizedSwitch showAppIndexSwitch;
        private IconizedSwitch makeAppIndexFontSmallSwitch;
        private IconizedSwitch lockTiledAppsSwitch;
        private IconizedSwitch showWin11RecentApps;
        /// <summary>
        /// The recent-apps count runs from 0 to 10, so progress equals the count with no offset.
        /// </summary>
        private readonly int recentViewAppsCountMax = 10;
        private readonly int recentViewAppsCountMin = 0;
        private CountChangeControl profilePictureSizeChangeControl;
        private CountChangeControl appsIconSizeChangeControl;
        private CountChangeControl appLabelSizeChangeControl;
        private IconizedSwitch closeStartPanelOnAppOpenSwitch;
        private IconizedSwitch showUserProfileSwitch;
        private IconizedSwitch makeProfilePicRoundSwitch;
        private LinearLayout userProfileIconSettingLayout;
        private IconizedSwitch showAndroidSettingsButtonSwitch;
        private IconizedSwitch showSubscriptionButtonSwitch;
        private EditableTextControl userProfileName;

        public PersonalizeStartPanelSettings(Context context) : base(context)
        {

        }

        public PersonalizeStartPanelSettings(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            
        }

        public PersonalizeStartPanelSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            
        }

        protected PersonalizeStartPanelSettings(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            // Inflating with this as the root attaches the layout's children directly to this
            // LinearLayout, so FindViewById on this view can find them.
            var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflater.Inflate(Resource.Layout.personalize_start_panel_settings, this);
            // The page fills its parent and stacks its inflated children vertically.
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");

            // Must run before UpdateGreetingsControlsVisibility, which sets the visibility of the
            // name, icon layout and picture size controls assigned here.
            InitializeUserProfileIconSettingContorl();

            closeStartPanelOnAppOpenSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_startPanelAppCloseSwitch);
            // Each switch is given its stored value before its handler is attached, so this first
            // assignment does not trigger a write back to the settings.
            closeStartPanelOnAppOpenSwitch.Checked = LauncherSettings.CloseStartPanelOnAppOpen;
            closeStartPanelOnAppOpenSwitch.CheckedChange += CloseStartPanelOnAppOpenSwitch_CheckedChange;

            showUserProfileSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_showUserprofile);
            // Switches labelled "show" hold the opposite of a stored "Hide" flag, so the value is
            // negated on read here and again on write in the handler.
            showUserProfileSwitch.Checked = !LauncherSettings.HideUserProfile;
            showUserProfileSwitch.CheckedChange += ShowUserProfileSwitch_CheckedChange;

            makeProfilePicRoundSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_makeProfilePicRoundSwitch);
            makeProfilePicRoundSwitch.Checked = LauncherSettings.MakeProfilePicRound;
            makeProfilePicRoundSwitch.CheckedChange += MakeProfilePicRoundSwitch_CheckedChange;

            // Called only after makeProfilePicRoundSwitch is assigned, since it sets that switch's
            // visibility too; calling it earlier would hit a null field.
            UpdateGreetingsControlsVisibility();

            showAppSearchViewSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_showAppSearchViewSwitch);
            showAppSearchViewSwitch.Checked = !LauncherSettings.HideAppSearchView;
            showAppSearchViewSwitch.CheckedChange += ShowAppSearchViewSwitch_CheckedChange;

            makeAppIndexFontSmallSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_makeAppIndexFontSmallSwitch);
            makeAppIndexFontSmallSwitch.Checked = LauncherSettings.MakeAppIndexFontSmall;
            makeAppIndexFontSmallSwitch.CheckedChange += MakeAppIndexFontSmallSwitch_CheckedChange;

            showAppIndexSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_showAppIndexSwitch);
            // The visibility is taken from the stored HideAppIndex flag, not from
            // showAppIndexSwitch, so it can run before that switch's Checked value is set.
            UpdateVisibilityOfMakeAppIndexFontSmallSwitch(makeAppIndexFontSmallSwitch);
            showAppIndexSwitch.Checked = !LauncherSettings.HideAppIndex;
            showAppIndexSwitch.CheckedChange += ShowAppIndexSwitch_CheckedChange;

            showWin11RecentApps = FindViewById<IconizedSwitch>(Resource.Id.control_showWin11StartPanelRecentAppsButton);
            // The recent-apps switch is shown only in Windows 11 mode. Its checked state and
            // handler are still set up in either mode.
            showWin11RecentApps.Visibility = LauncherSettings.IsWindows11Mode ? ViewStates.Visible : ViewStates.Gone;
            showWin11RecentApps.Checked = !LauncherSettings.HideWin11RecentApps;
            showWin11RecentApps.CheckedChange += ShowWin11RecentApps_CheckedChange;

            lockTiledAppsSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_tiledAppsLockSwitch);
            lockTiledAppsSwitch.Checked = LauncherSettings.LockTiledApps;
            lockTiledAppsSwitch.CheckedChange += LockTiledAppsSwitch_CheckedChange;

            showAndroidSettingsButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_showAndroidSettingsButtonSwitch);
            showAndroidSettingsButtonSwitch.Checked = !LauncherSettings.HideAndroidSettingsButton;
            showAndroidSettingsButtonSwitch.CheckedChange += ShowAndroidSettingsButtonSwitch_CheckedChange;

            showSubscriptionButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.control_showSubscriptionButtonSwitch);
            showSubscriptionButtonSwitch.Checked = !LauncherSettings.HideSubscriptionButtonOnStartPanel;
            showSubscriptionButtonSwitch.CheckedChange += ShowSubscriptionButtonSwitch_CheckedChange;

            pinnedAppsColumnsCountMax = MainActivity.DeviceConstants.PinnedAppsColumnsCountMax;
            pinnedAppsColumnsCountMin = MainActivity.DeviceConstants.PinnedAppsColumnsCountMin;

            showPinningAppsLabel = FindViewById<IconizedSwitch>(Resource.Id.control_pinnedAppsLabelSwitch);
            showPinningAppsLabel.Checked = !LauncherSettings.HidePinnedAppsLabel;
            showPinningAppsLabel.CheckedChange += ShowPinningAppsLabel_CheckedChange;

            tiledAppsColumnsCountView = FindViewById<TextView>(Resource.Id.control_pinnedAppsColumnsTextView);
            tiledAppsColumnsCountBar = FindViewById<AndroidX.AppCompat.Widget.AppCompatSeekBar>(Resource.Id.control_pinnedAppsColumnsSeekbarView);
            tiledAppsColumnsCountBar.Tag = TiledAppColumnsSeekbarTag;
            // The label shows the stored count directly, while the bar works in offset units. For
            // example, with min 2 and max 6 the bar's Max is 4, and a stored 3 columns gives
            // progress 1.
            SetPinnedAppsColumnsCount(LauncherSettings.TiledAppsColumnsCount);
            tiledAppsColumnsCountBar.Max = pinnedAppsColumnsCountMax - pinnedAppsColumnsCountMin;
            tiledAppsColumnsCountBar.Progress = LauncherSettings.TiledAppsColumnsCount - pinnedAppsColumnsCountMin;
            // The listener is attached after Progress is set, so loading the stored value does not
            // call OnProgressChanged and write it back.
            tiledAppsColumnsCountBar.SetOnSeekBarChangeListener(this);

            recentViewAppsCountView = FindViewById<TextView>(Resource.Id.control_recentviewAppsCountTextView);
            recentviewAppsCountBar = FindViewById<AndroidX.AppCompat.Widget.AppCompatSeekBar>(Resource.Id.control_recentviewAppsCountSeekbarView);
            recentviewAppsCountBar.Tag = RecentviewAppsCountBarTag;
            SetRecentViewAppsCount(LauncherSettings.RecentViewAppsCount);
            // With the fixed 0..10 bounds, Max is 10 and a stored count of 5 gives progress 5.
            recentviewAppsCountBar.Max = (recentViewAppsCountMax - recentViewAppsCountMin);
            recentviewAppsCountBar.Progress = LauncherSettings.RecentViewAppsCount - recentViewAppsCountMin;
            recentviewAppsCountBar.SetOnSeekBarChangeListener(this);

            resizeStartPannelButton = FindViewById<IconizedButton>(Resource.Id.control_resizeStartPanelPannelButton);
            // The click handler is attached through a helper, and Dispose detaches it with the
            // matching RemoveButtonHandlers call.
            BaseUtilities.ConfigureAsyncButtonHandlers(resizeStartPannelButton, ResizeStartPannelButton_Click);

            // Calls the style handler once by hand to apply the current mode; the null sender and
            // arguments are not read by the handler.
            LauncherSettings_LauncherStyleChanged(null, null);
            RegisterOrUnRegisterEvents(true);
            // The icon and label size controls are set up last. Their callbacks write straight to
            // LauncherSettings.
            InitializeAppSizeSettings();
        }

        private void InitializeUserProfileIconSettingContorl()
        {
            userProfileName = FindViewById<EditableTextControl>(Resource.Id.control_userName);
            // The callback's bool return reports whether the edited name was accepted;
            // UsernameChangeCallBack returns false for a blank name.
            userProfileName.CallbackOnEditComplete = UsernameChangeCallBack;
            userProfileName.CurrentValue = MainActivity.LauncherAgnosticSettings.UserProfileName;

            userProfileIconSettingLayout = FindViewById<LinearLayout>(Resource.Id.control_userProfileIcon);

            // Describes the profile icon picker. The chosen bitmap comes back through
            // IconSelectionChangeCallBack with this Id.
            var iconSettingData = new IconChangeSettingData()
            {
                Id = BaseConstants.UserProfileIconSettingsId,
                HeaderTextResource = Resource.String.header_userProfileIcon,
                DefaultIconResource = Resource.Drawable.ic_action_profile,
                CurrentImage = MainActivity.LauncherAgnosticSettings.UserProfileIcon,
                CallbackFunction = IconSelectionChangeCallBack,
                StartLauncher = false
            };

            // Unlike the other controls, this one is built in code and added to the layout, so
            // Dispose removes it with DisposeAndRemoveChildren.
            IconChangeSettingControl iconChangeSettingControl = new IconChangeSettingControl(MainActivity);
            iconChangeSettingControl.Initialize(iconSettingData);
            userProfileIconSettingLayout.AddView(iconChangeSettingControl);

            profilePictureSizeChangeControl = FindViewById<CountChangeControl>(Resource.Id.control_userProfilePicSize);
            // Arguments follow the same order as the app size controls: lower bound, upper bound,
            // default, current stored size and change callback. Here the lower bound is
            // ButtonSize.
            profilePictureSizeChangeControl.Initialize(MainActivity.DeviceConstants.ButtonSize, MainActivity.DeviceConstants.AppMaxSize, MainActivity.DeviceConstants.DefaultProfilePicSize, LauncherSettings.ProfilePicSize, UserProfilePicSizeChangeCallback);
        }

        private void IconSelectionChangeCallBack(int controlId, Bitmap selectedBitmap)
        {
            // The chosen bitmap is stored through LauncherAgnosticSettings, not LauncherSettings,
            // like the profile name.
            MainActivity.LauncherAgnosticSettings.SetUserProfileIcon(selectedBitmap);
        }

        private void InitializeAppSizeSettings()
        {
            appsIconSizeChangeControl = FindViewById<CountChangeControl>(Resource.Id.control_appsIconSizeChangeControl);
            appLabelSizeChangeControl = FindViewById<CountChangeControl>(Resource.Id.control_appLabelSizeChangeControl);

            // Each control gets its own device-specific min, max and default, and starts at the
            // stored start panel value.
            appsIconSizeChangeControl.Initialize(MainActivity.DeviceConstants.AppMinSize, MainActivity.DeviceConstants.AppMaxSize, MainActivity.DeviceConstants.AppDefaultSize, LauncherSettings.StartPanelAppSize, AppsIconSizeChangeCallback);
            appLabelSizeChangeControl.Initialize(MainActivity.DeviceConstants.AppLabelMinSize, MainActivity.DeviceConstants.AppLabelMaxSize, MainActivity.DeviceConstants.AppLabelDefaultSize, LauncherSettings.StartPanelAppLabelSize, AppsLabelSizeChangeCallback);
        }

        private void UpdateGreetingsControlsVisibility()
        {
            // Reads the stored flag, so when called from ShowUserProfileSwitch_CheckedChange it
            // sees the value that handler has just written.
            var hideControls = MainActivity.LauncherSettings.HideUserProfile;
            userProfileName.Visibility = hideControls ? ViewStates.Gone : ViewStates.Visible;
            // Leaves edit mode each time visibility is recomputed, so the name field is never
            // hidden while still being edited.
            userProfileName.InEditMode = false;
            // The icon layout, picture size control and round-picture switch all copy the name
            // field's visibility, so the four are always shown or hidden together.
            userProfileIconSettingLayout.Visibility = userProfileName.Visibility;
            profilePictureSizeChangeControl.Visibility = userProfileName.Visibility;
            makeProfilePicRoundSwitch.Visibility = userProfileName.Visibility;
        }

        /// <summary>
        /// Resolves the start view that matches the current style and forwards the resize request
        /// to it. OnResizeButtonClickAsync is async void, so this handler does not wait for it to
        /// finish.
        /// </summary>
        private void ResizeStartPannelButton_Click(object sender, System.EventArgs e)
        {
            // The start view's layout id depends on the current style mode, so the resize goes to
            // whichever start panel is in use.
            var startPanelLayoutId = MainActivity.LauncherSettings.IsWindows11Mode ? Resource.Id.StartMenu_X_Win11 : Resource.Id.StartMenu_X_Win10;
            // The returned view is cast below to WindowsStartViewLayoutBase; any other type would
            // throw an InvalidCastException.
            var startView = BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, startPanelLayoutId, out _, true);
            ((WindowsStartViewLayoutBase)startView).OnResizeButtonClickAsync(resizeStartPannelButton, null);
        }

        private void ShowPinningAppsLabel_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Stores the inverse of the switch, since the setting records hiding rather than
            // showing.
            LauncherSettings.UpdateHidePinningAppsLabelSetting(!showPinningAppsLabel.Checked);
        }

        private void ShowSubscriptionButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The switch itself is passed, not a bool, so the premium settings code reads its
            // state directly.
            PersonalizePremiumSettings.UpdateHideSubscriptionButtonOnStartPanelSetting(MainActivity, showSubscriptionButtonSwitch);
        }

        private void ShowAndroidSettingsButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideAndroidSettingsButtonSetting(!showAndroidSettingsButtonSwitch.Checked);
        }

        private void LockTiledAppsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateLockTiledAppsSetting(lockTiledAppsSwitch.Checked);
        }

        private void ShowAppIndexSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideAppIndexSetting(!showAppIndexSwitch.Checked);
            // Must come after the setting update, because the visibility is read from the stored
            // HideAppIndex flag.
            UpdateVisibilityOfMakeAppIndexFontSmallSwitch(makeAppIndexFontSmallSwitch);
        }

        private void ShowWin11RecentApps_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideWin11RecentAppsSetting(!showWin11RecentApps.Checked);
        }

        private void MakeAppIndexFontSmallSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateMakeAppIndexFontSmallSetting(makeAppIndexFontSmallSwitch.Checked);
        }

        private void CloseStartPanelOnAppOpenSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateCloseStartPanelOnAppOpenSetting(closeStartPanelOnAppOpenSwitch.Checked);
        }

        private void ShowUserProfileSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideUserProfileSetting(!showUserProfileSwitch.Checked);
            // Re-reads HideUserProfile after it was written, so the profile controls appear or
            // vanish with the switch.
            UpdateGreetingsControlsVisibility();
        }

        private void MakeProfilePicRoundSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateMakeProfilePicRoundSetting(makeProfilePicRoundSwitch.Checked);
        }

        private void ShowAppSearchViewSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideAppSearchViewSetting(!showAppSearchViewSwitch.Checked);
        }

        private void UpdateVisibilityOfMakeAppIndexFontSmallSwitch(IconizedSwitch makeAppIndexFontSmallSwitch)
        {
            // The small-font option only matters while the index is shown, so it is hidden
            // whenever HideAppIndex is true.
            makeAppIndexFontSmallSwitch.Visibility = MainActivity.LauncherSettings.HideAppIndex ? ViewStates.Gone : ViewStates.Visible;
        }

        private void SetPinnedAppsColumnsCount(int columnsCount)
        {
            // The count is put into the localized format string, which keeps the label in the
            // device language.
            tiledAppsColumnsCountView.Text = string.Format(Context.GetString(Resource.String.settings_tiledAppsColumnCount), columnsCount);
        }

        private void SetRecentViewAppsCount(int appsCount)
        {
            recentViewAppsCountView.Text = string.Format(Context.GetString(Resource.String.settings_recentviewAppsCount), appsCount);
        }

        private void LauncherSettings_LauncherStyleChanged(object sender, System.EventArgs e)
        {
            // The column controls are only ever hidden here, never made visible again, so after
            // switching back from Windows 11 mode they stay hidden until the page is built again.
            if (LauncherSettings.IsWindows11Mode)
            {
                tiledAppsColumnsCountView.Visibility = ViewStates.Gone;
                tiledAppsColumnsCountBar.Visibility = ViewStates.Gone;
            }
        }

        private bool UsernameChangeCallBack(string newProfileName)
        {
            // Surrounding whitespace is dropped before saving, so "  abc " is stored as "abc", and
            // a name of only spaces becomes empty and is refused.
            newProfileName = newProfileName.Trim();
            if (!string.IsNullOrEmpty(newProfileName))
            {
                MainActivity.LauncherAgnosticSettings.UpdateUserProfileNameSetting(newProfileName);
                return true;
            }
            else
            {
                // A refused name shows a long toast and returns false. The stored name stays as it
                // was.
                BaseUtilities.ShowToast(MainActivity, Resource.String.errorMessage_userNameEmpty, ToastLength.Long);
                return false;
            }
        }

        private bool UserProfilePicSizeChangeCallback(int newSize)
        {
            // Size callbacks always accept the value; the range is left to the CountChangeControl
            // bounds set at initialization.
            LauncherSettings.UpdateProfilePicSize(newSize);
            return true;
        }

        private bool AppsIconSizeChangeCallback(int newSize)
        {
            LauncherSettings.SetStartPanelAppSize(newSize);
            return true;
        }

        private bool AppsLabelSizeChangeCallback(int newSize)
        {
            LauncherSettings.SetStartPanelAppLabelSize(newSize);
            return true;
        }

        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // The Tag set in InitializeView picks the branch; a seek bar with any other tag is
            // ignored.
            var seekBarTag = (string)seekBar.Tag;
            if (seekBarTag == TiledAppColumnsSeekbarTag)
            {
                // Turns offset progress back into a column count. For example, progress 2 with a
                // minimum of 3 gives 5 columns, which is both stored and shown.
                var colCount = progress + pinnedAppsColumnsCountMin;
                // fromUser is not checked, so a change made from code after the listener is
                // attached is stored too.
                LauncherSettings.SetPinnedAppsColumnsCount(colCount);
                SetPinnedAppsColumnsCount(colCount);
            }
            else if (seekBarTag == RecentviewAppsCountBarTag)
            {
                var recentviewAppsCount = progress + recentViewAppsCountMin;
                LauncherSettings.SetRecentViewAppsCount(recentviewAppsCount);
                SetRecentViewAppsCount(recentviewAppsCount);
            }
        }

        /// <summary>
        /// Required by the listener interface; only progress changes are used.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
        {
            //Do Nothing
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
        {
            //Do Nothing
        }

        /// <summary>
        /// Keeps the style change subscription in one place so InitializeView and Dispose add and
        /// remove the same handler.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                LauncherSettings.LauncherStyleChanged += LauncherSettings_LauncherStyleChanged;
            }
            else
            {
                LauncherSettings.LauncherStyleChanged -= LauncherSettings_LauncherStyleChanged;
            }
        }

        public override void OnViewClosed()
        {
            // Closing the page disposes it, so the page cannot be reused after OnViewClosed.
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; base.Dispose is called either way.
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // Handlers and listeners are detached first so no callback reaches this page while
                // its controls are being disposed.
                closeStartPanelOnAppOpenSwitch.CheckedChange -= CloseStartPanelOnAppOpenSwitch_CheckedChange;
                showUserProfileSwitch.CheckedChange -= ShowUserProfileSwitch_CheckedChange;
                showAppSearchViewSwitch.CheckedChange -= ShowAppSearchViewSwitch_CheckedChange;
                makeAppIndexFontSmallSwitch.CheckedChange -= MakeAppIndexFontSmallSwitch_CheckedChange;
                showAppIndexSwitch.CheckedChange -= ShowAppIndexSwitch_CheckedChange;
                lockTiledAppsSwitch.CheckedChange -= LockTiledAppsSwitch_CheckedChange;
                showPinningAppsLabel.CheckedChange -= ShowPinningAppsLabel_CheckedChange;
                showAndroidSettingsButtonSwitch.CheckedChange -= ShowAndroidSettingsButtonSwitch_CheckedChange;
                showSubscriptionButtonSwitch.CheckedChange -= ShowSubscriptionButtonSwitch_CheckedChange;
                // Passing null removes this page as the seek bars' listener.
                tiledAppsColumnsCountBar.SetOnSeekBarChangeListener(null);
                recentviewAppsCountBar.SetOnSeekBarChangeListener(null);
                BaseUtilities.RemoveButtonHandlers(resizeStartPannelButton, ResizeStartPannelButton_Click);
                LauncherSettings.LauncherStyleChanged -= LauncherSettings_LauncherStyleChanged;
                showWin11RecentApps.CheckedChange -= ShowWin11RecentApps_CheckedChange;
                // Disposes and removes the icon control that was added in code; what the false
                // argument controls is not explained here.
                userProfileIconSettingLayout.DisposeAndRemoveChildren(false);
                makeProfilePicRoundSwitch.CheckedChange -= MakeProfilePicRoundSwitch_CheckedChange;
                RegisterOrUnRegisterEvents(false);
                // The child controls are disposed only after every handler has been detached.
                showUserProfileSwitch?.Dispose();
                profilePictureSizeChangeControl?.Dispose();
                appsIconSizeChangeControl?.Dispose();
                appLabelSizeChangeControl?.Dispose();
                userProfileName?.Dispose();
                tiledAppsColumnsCountBar?.Dispose();
                recentviewAppsCountBar?.Dispose();
                showWin11RecentApps?.Dispose();
                showPinningAppsLabel?.Dispose();
                closeStartPanelOnAppOpenSwitch?.Dispose();
                showAppSearchViewSwitch?.Dispose();
                resizeStartPannelButton?.Dispose();
                showAppIndexSwitch?.Dispose();
                makeProfilePicRoundSwitch?.Dispose();
                makeAppIndexFontSmallSwitch?.Dispose();
                lockTiledAppsSwitch?.Dispose();
                showAndroidSettingsButtonSwitch?.Dispose();
                showSubscriptionButtonSwitch?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
           
            // Always called last so the base view releases its own resources after this page's
            // controls.
            base.Dispose(disposing);
        }
    }
}
