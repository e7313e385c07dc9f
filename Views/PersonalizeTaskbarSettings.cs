/*
 * Builds the taskbar section of the personalization screen and keeps its controls in step with the
 * launcher settings. DrawViews inflates the layout into this view, and InitializeView then finds
 * each switch, the transparency seek bar, the position spinner and the resize button, seeds them
 * from the stored settings and attaches handlers that write changes back. Several switches show
 * the inverse of a stored Hide flag. The tray-item switches are shown or hidden according to the
 * collapse-tray setting and to which hardware features the device reports. Dispose detaches every
 * handler and releases the views when the page closes.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using System;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Implements the seek bar and item-selected listener interfaces explicitly, so this view is
    /// registered as the listener for the transparency bar and the position spinner.
    /// </summary>
    public class PersonalizeTaskbarSettings : PersonalizeSettingsBase, SeekBar.IOnSeekBarChangeListener, AdapterView.IOnItemSelectedListener
    {
        /// <summary>
        /// Switches named "show..." that are backed by a Hide setting hold the inverse of that
        /// setting: checked means the Hide flag is false.
        /// </summary>
        private IconizedSwitch hideTaskbarSwitch, showCellSignalButtonSwitch, showBluetoothButtonSwitch, showWifiButtonSwitch,
            showVolumeButtonSwitch, showBatteryButtonSwitch, showContactsButtonSwitch, leaveSpaceForRoundedCornersSwitch,
            collapseSystemTraySwitch, showDateTimeButtonSwitch, showCortanaButtonSwitch, showRecentAppsSwitch;
        private IconizedButton resizeTaskBarButton;
        private TextView transarencyScoreView;
        private AppCompatSeekBar transparencyBar;
        private IconizedSwitch alignAppTrayToCenterSwitch;
        private CustomSpinner spinner;
        private static readonly string TAG = $"TalmeRexWinX_{nameof(PersonalizeTaskbarSettings)}";
        /// <summary>
        /// One seek bar unit equals this many percent. Progress 4 becomes 20%, and a stored 37% is
        /// shown as progress 7 because of integer division.
        /// </summary>
        private static readonly int TASKBAR_TRANSPARENCY_PERCENTAGE_STEP = 5;
        public PersonalizeTaskbarSettings(Context context) : base(context)
        {
        }

        public PersonalizeTaskbarSettings(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PersonalizeTaskbarSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java object. It runs no
        /// setup of its own.
        /// </summary>
        protected PersonalizeTaskbarSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Runs the base drawing first, then adds this page's own layout as children of this view.
        /// InitializeView depends on those children existing.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);

            LayoutInflater layoutInflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated views directly to this layout.
            layoutInflater.Inflate(Resource.Layout.personalize_taskbar_view, this);
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Each control gets its stored value before its handler is attached. Assigning Checked
        /// raises CheckedChange when the value differs, so attaching handlers first would write the
        /// same values straight back.
        /// </summary>
        protected override void InitializeView()
        {
            Log.Info(TAG, $"Inside {nameof(InitializeView)}");
            transarencyScoreView = FindViewById<TextView>(Resource.Id.taskBarTransparencybarscore);
            transparencyBar = FindViewById<AppCompatSeekBar>(Resource.Id.taskBarTransparencyProgressBar);
            // The label and the progress are set before the listener is attached. Otherwise
            // setting Progress would call OnProgressChanged and store the rounded value, for
            // example 35 in place of 37.
            SetTransparency(LauncherSettings.TaskbarTransparencyPercentage);
            transparencyBar.Progress = LauncherSettings.TaskbarTransparencyPercentage / TASKBAR_TRANSPARENCY_PERCENTAGE_STEP;
            transparencyBar.SetOnSeekBarChangeListener(this);

            hideTaskbarSwitch = FindViewById<IconizedSwitch>(Resource.Id.hideTaskbarSwitch);
            hideTaskbarSwitch.Checked = LauncherSettings.HideTaskBar;
            hideTaskbarSwitch.CheckedChange += HideTaskbarSwitch_CheckedChange;
            // Keeps the switch in step when the hide setting changes elsewhere. Dispose removes
            // this subscription so the settings object stops calling into a closed view.
            LauncherSettings.HideTaskBarSettingChanged += LauncherSettings_HideTaskBarSettingChanged;

            showCellSignalButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showCellSignalIndicatorSwitch);
            // Whether the switch is shown depends on the device reporting telephony support; it is
            // decided before the switch state is set.
            SetShowCellSignalButtonVisibility(showCellSignalButtonSwitch);
            showCellSignalButtonSwitch.Checked = LauncherSettings.ShowCellSignalButton;
            showCellSignalButtonSwitch.CheckedChange += ShowCellSignalButtonSwitch_CheckedChange;

            showBluetoothButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showBluetoothIndicatorSwitch);
            SetShowBluetoothButtonVisibility(showBluetoothButtonSwitch);
            showBluetoothButtonSwitch.Checked = LauncherSettings.ShowBluetoothButton;
            showBluetoothButtonSwitch.CheckedChange += ShowBluetoothButtonSwitch_CheckedChange;

            alignAppTrayToCenterSwitch = FindViewById<IconizedSwitch>(Resource.Id.alignAppTrayToCenterSwitch);
            SetAlignAppTrayToCenterSwitchVisibility();
            // Inverted mapping: checked means centered, which is stored as
            // AlignWin11AppTrayToStart = false.
            alignAppTrayToCenterSwitch.Checked = !LauncherSettings.AlignWin11AppTrayToStart;
            alignAppTrayToCenterSwitch.CheckedChange += AlignAppTrayToCenterSwitch_CheckedChange;

            showContactsButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showContactsIndicatorSwitch);
            showContactsButtonSwitch.Checked = !LauncherSettings.HideContactsButton;
            showContactsButtonSwitch.CheckedChange += ShowContactsButtonSwitch_CheckedChange;

            leaveSpaceForRoundedCornersSwitch = FindViewById<IconizedSwitch>(Resource.Id.leaveSpaceForRoundedCornersSwitch);
            leaveSpaceForRoundedCornersSwitch.Checked = LauncherSettings.LeaveSpaceForRoundedCorners;
            leaveSpaceForRoundedCornersSwitch.CheckedChange += LeaveSpaceForRoundedCornersSwitch_CheckedChange;

            showCortanaButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showCortanaButtonSwitch);
            showCortanaButtonSwitch.Checked = !LauncherSettings.HideCortanaButton;
            showCortanaButtonSwitch.CheckedChange += ShowCortanaButtonSwitch_CheckedChange;

            showWifiButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showWifiIndicatorSwitch);
            showWifiButtonSwitch.Checked = !LauncherSettings.HideWifiButton;
            showWifiButtonSwitch.CheckedChange += ShowWifiButtonSwitch_CheckedChange;

            showRecentAppsSwitch = FindViewById<IconizedSwitch>(Resource.Id.showRecentAppsSwitch);
            showRecentAppsSwitch.Checked = LauncherSettings.ShowRecentAppsOnTaskbar;
            showRecentAppsSwitch.CheckedChange += ShowRecentAppsSwitch_CheckedChange;

            showVolumeButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showVolumeIndicatorSwitch);
            showVolumeButtonSwitch.Checked = !LauncherSettings.HideVolumeButton;
            showVolumeButtonSwitch.CheckedChange += ShowVolumeButtonSwitch_CheckedChange;

            showBatteryButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showBatteryIndicatorSwitch);
            showBatteryButtonSwitch.Checked = !LauncherSettings.HideBatteryButton;
            showBatteryButtonSwitch.CheckedChange += ShowBatteryButtonSwitch_CheckedChange;

            showDateTimeButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.showDateTimeIndicatorSwitch);
            showDateTimeButtonSwitch.Checked = !LauncherSettings.HideDateTimeButton;
            showDateTimeButtonSwitch.CheckedChange += ShowDateTimeButtonSwitch_CheckedChange;

            collapseSystemTraySwitch = FindViewById<IconizedSwitch>(Resource.Id.collapseSystemTraySwitch);
            collapseSystemTraySwitch.Checked = LauncherSettings.CollapseSystemTray;
            // Must run after every tray switch above has been found, because it sets their
            // visibility and would otherwise act on null fields.
            UpdateSwitchesVisibilityBasedOnCollapseSystemTraySetting();
            collapseSystemTraySwitch.CheckedChange += CollapseSystemTraySwitch_CheckedChange;

            InitializeSpinner();

            resizeTaskBarButton = FindViewById<IconizedButton>(Resource.Id.resizeTaskbarButton);
            // The click handler is attached through the shared utility, and Dispose removes it
            // with the matching RemoveButtonHandlers call.
            BaseUtilities.ConfigureAsyncButtonHandlers(resizeTaskBarButton, ResizeTaskBarButton_Click);
        }

        /// <summary>
        /// The spinner item index is cast straight to and from TaskbarPosition, so the order of the
        /// taskbar_position array must match the enum's numeric values.
        /// </summary>
        private void InitializeSpinner()
        {
            spinner = FindViewById<CustomSpinner>(Resource.Id.taskbarPositionSpinner);
            spinner.OnItemSelectedListener = this;
            spinner.Initialize(MainActivity, Resource.Array.taskbar_position);
            spinner.SetSelection((int)MainActivity.LauncherSettings.CurrentTaskbarPosition);
        }

        /// <summary>
        /// Picks the Windows 11 or Windows 10 start view by mode, makes sure it is shown, and hands
        /// the resize off to it, passing the button as the sender.
        /// </summary>
        private void ResizeTaskBarButton_Click(object sender, EventArgs e)
        {
            var dynamicViewId = MainActivity.LauncherSettings.IsWindows11Mode ? Resource.Id.StartMenu_X_Win11 : Resource.Id.StartMenu_X_Win10;
            // show is passed so a taskbar view that is already visible stays visible for the
            // resize. The returned view is cast to WindowsStartViewLayoutBase, so
            // both taskbar views must derive from it.
            View dynamicView = BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, dynamicViewId, out _, show: true);
            ((WindowsStartViewLayoutBase)dynamicView).OnResizeButtonClickAsync(resizeTaskBarButton, null);
        }

        /// <summary>
        /// Stores the new collapse state before recomputing visibility, because the visibility
        /// helper reads the stored setting rather than the switch.
        /// </summary>
        private void CollapseSystemTraySwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateCollpaseSystemTraySetting(collapseSystemTraySwitch.Checked);
            UpdateSwitchesVisibilityBasedOnCollapseSystemTraySetting();
        }

        /// <summary>
        /// Inverted: an unchecked "show" switch stores Hide = true.
        /// </summary>
        private void ShowDateTimeButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideDateTimeButtonSetting(!showDateTimeButtonSwitch.Checked);
        }

        private void ShowBatteryButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideBatteryButtonSetting(!showBatteryButtonSwitch.Checked);
        }

        private void ShowVolumeButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideVolumeButtonSetting(!showVolumeButtonSwitch.Checked);
        }

        /// <summary>
        /// Not inverted: this setting is stored as a Show flag, so the switch value is written as
        /// is.
        /// </summary>
        private void ShowRecentAppsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateShowRecentAppsOnTaskbarSetting(showRecentAppsSwitch.Checked);
        }

        private void ShowWifiButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideWifiButtonSetting(!showWifiButtonSwitch.Checked);
        }

        private void ShowCortanaButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideCortanaButtonSetting(!showCortanaButtonSwitch.Checked);
        }

        private void LeaveSpaceForRoundedCornersSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateLeaveSpaceForRoundedCornersSetting(leaveSpaceForRoundedCornersSwitch.Checked);
        }

        private void ShowContactsButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideContactsButtonSetting(!showContactsButtonSwitch.Checked);
        }

        /// <summary>
        /// Bluetooth, like cell signal, is stored as a Show flag, unlike the Hide flags used by the
        /// other tray items.
        /// </summary>
        private void ShowBluetoothButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateShowBluetoothButtonSetting(showBluetoothButtonSwitch.Checked);
        }

        private void AlignAppTrayToCenterSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateAlignWin11AppTrayToStartSetting(!alignAppTrayToCenterSwitch.Checked);
        }

        /// <summary>
        /// The switch appears only in Windows 11 mode. It is evaluated once, at initialization.
        /// </summary>
        private void SetAlignAppTrayToCenterSwitchVisibility()
        {
            alignAppTrayToCenterSwitch.Visibility = MainActivity.LauncherSettings.IsWindows11Mode ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ShowCellSignalButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateShowCellSignalButtonSetting(showCellSignalButtonSwitch.Checked);
        }

        /// <summary>
        /// Assigning Checked here can raise CheckedChange, which runs
        /// HideTaskbarSwitch_CheckedChange and writes the same value back.
        /// </summary>
        private void LauncherSettings_HideTaskBarSettingChanged(object sender, EventArgs e)
        {
            hideTaskbarSwitch.Checked = LauncherSettings.HideTaskBar;
        }

        /// <summary>
        /// Fills the localized format string with the percentage to produce the label text.
        /// </summary>
        private void SetTransparency(int transparencyPercentage)
        {
            transarencyScoreView.Text = string.Format(Context.GetString(Resource.String.taskbar_transparency_value_string), transparencyPercentage);
        }

        /// <summary>
        /// When the tray is collapsed, six tray-item switches are hidden. When it is expanded, four
        /// are shown unconditionally, and cell signal and Bluetooth are shown only if the device
        /// supports them. Date/time, Cortana and recent apps are never affected.
        /// </summary>
        private void UpdateSwitchesVisibilityBasedOnCollapseSystemTraySetting()
        {
            if (LauncherSettings.CollapseSystemTray)
            {
                showBatteryButtonSwitch.Visibility = ViewStates.Gone;
                showVolumeButtonSwitch.Visibility = ViewStates.Gone;
                showWifiButtonSwitch.Visibility = ViewStates.Gone;
                showCellSignalButtonSwitch.Visibility = ViewStates.Gone;
                showBluetoothButtonSwitch.Visibility = ViewStates.Gone;
                showContactsButtonSwitch.Visibility = ViewStates.Gone;
            }
            else
            {
                showContactsButtonSwitch.Visibility = ViewStates.Visible;
                showBatteryButtonSwitch.Visibility = ViewStates.Visible;
                showVolumeButtonSwitch.Visibility = ViewStates.Visible;
                showWifiButtonSwitch.Visibility = ViewStates.Visible;
                SetShowCellSignalButtonVisibility(showCellSignalButtonSwitch);
                SetShowBluetoothButtonVisibility(showBluetoothButtonSwitch);
            }
        }

        /// <summary>
        /// The parameter shares the field's name and hides it, so the switch that is passed in is
        /// the one updated.
        /// </summary>
        private void SetShowCellSignalButtonVisibility(IconizedSwitch showCellSignalButtonSwitch)
        {
            showCellSignalButtonSwitch.Visibility = MainActivity.PermissionsManager.IsTelephonyFeatureAvailable() ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetShowBluetoothButtonVisibility(IconizedSwitch showBluetoothButtonSwitch)
        {
            showBluetoothButtonSwitch.Visibility = MainActivity.PermissionsManager.IsBluetoothFeatureAvailable() ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The toast check reads the setting back through MainActivity.LauncherSettings after the
        /// update, so the tip appears only once hiding has taken effect.
        /// </summary>
        private void HideTaskbarSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideTaskBarSetting(hideTaskbarSwitch.Checked);

            if (MainActivity.LauncherSettings.HideTaskBar)
            {
                BaseUtilities.ShowToast(MainActivity, Resource.String.secret_gesture_tips_one_text, ToastLength.Long);
            }
        }

        /// <summary>
        /// Converts units to percent, for example progress 12 gives 60. The label shows the value
        /// read back from the settings rather than the computed one. fromUser is ignored, so
        /// changes made in code also reach this method.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            int taskbarTransparencyPercentage = progress * TASKBAR_TRANSPARENCY_PERCENTAGE_STEP;
            // Stores the new percentage before the label is refreshed, so the label reflects what
            // the settings now hold.
            LauncherSettings.SetTaskbarTransparency(taskbarTransparencyPercentage);
            SetTransparency(LauncherSettings.TaskbarTransparencyPercentage);
        }

        /// <summary>
        /// Nothing needs to happen when a drag starts, because each progress change is stored as it
        /// arrives.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Stores the chosen position as the enum value with the same number as the item index.
        /// </summary>
        void AdapterView.IOnItemSelectedListener.OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            MainActivity.LauncherSettings.UpdateCurrentTaskbarPosition((TaskbarPosition)position);
        }

        /// <summary>
        /// Clearing the selection leaves the stored position unchanged.
        /// </summary>
        void AdapterView.IOnItemSelectedListener.OnNothingSelected(AdapterView parent)
        {
        }

        /// <summary>
        /// Closing the page releases the whole view and its handlers.
        /// </summary>
        public override void OnViewClosed()
        {
            Dispose();
        }

        /// <summary>
        /// Handlers and listeners are detached first and the child views disposed afterwards, and
        /// base.Dispose runs last for both values of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                transparencyBar.SetOnSeekBarChangeListener(null);
                hideTaskbarSwitch.CheckedChange -= HideTaskbarSwitch_CheckedChange;
                // Removing this subscription stops the settings object from keeping a reference to
                // this disposed view.
                LauncherSettings.HideTaskBarSettingChanged -= LauncherSettings_HideTaskBarSettingChanged;
                showCellSignalButtonSwitch.CheckedChange -= ShowCellSignalButtonSwitch_CheckedChange;
                showBluetoothButtonSwitch.CheckedChange -= ShowBluetoothButtonSwitch_CheckedChange;
                showContactsButtonSwitch.CheckedChange -= ShowContactsButtonSwitch_CheckedChange;
                leaveSpaceForRoundedCornersSwitch.CheckedChange -= LeaveSpaceForRoundedCornersSwitch_CheckedChange;
                showCortanaButtonSwitch.CheckedChange -= ShowCortanaButtonSwitch_CheckedChange;
                showWifiButtonSwitch.CheckedChange -= ShowWifiButtonSwitch_CheckedChange;
                showRecentAppsSwitch.CheckedChange -= ShowRecentAppsSwitch_CheckedChange;
                showVolumeButtonSwitch.CheckedChange -= ShowVolumeButtonSwitch_CheckedChange;
                showBatteryButtonSwitch.CheckedChange -= ShowBatteryButtonSwitch_CheckedChange;
                showDateTimeButtonSwitch.CheckedChange -= ShowDateTimeButtonSwitch_CheckedChange;
                collapseSystemTraySwitch.CheckedChange -= CollapseSystemTraySwitch_CheckedChange;
                alignAppTrayToCenterSwitch.CheckedChange -= AlignAppTrayToCenterSwitch_CheckedChange;
                // Pairs with ConfigureAsyncButtonHandlers in InitializeView, using the same click
                // method.
                BaseUtilities.RemoveButtonHandlers(resizeTaskBarButton, ResizeTaskBarButton_Click);
                // The listener is cleared before the spinner's children are disposed, so no
                // selection callback reaches this view during teardown.
                spinner.OnItemSelectedListener = null;
                spinner?.DisposeAndRemoveChildren(true);

                // Releases the managed wrappers of the child views once nothing refers to their
                // handlers any longer.
                hideTaskbarSwitch?.Dispose();
                showCellSignalButtonSwitch?.Dispose();
                showBluetoothButtonSwitch?.Dispose();
                showWifiButtonSwitch?.Dispose();
                showVolumeButtonSwitch?.Dispose();
                showBatteryButtonSwitch?.Dispose();
                showContactsButtonSwitch?.Dispose();
                leaveSpaceForRoundedCornersSwitch?.Dispose();
                collapseSystemTraySwitch?.Dispose();
                showDateTimeButtonSwitch?.Dispose();
                showCortanaButtonSwitch?.Dispose();
                showRecentAppsSwitch?.Dispose();
                resizeTaskBarButton?.Dispose();
                alignAppTrayToCenterSwitch?.Dispose();
                transparencyBar?.Dispose();
                Log.Debug(TAG, $"Disposed");
            }
            base.Dispose(disposing);
        }
    }
}
