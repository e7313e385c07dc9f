/*
 * Builds the premium settings page. It inflates the page's layout, binds switches, radio groups
 * and a payment button to LauncherSettings, and makes most changes depend on an active
 * subscription. Each switch handler hands off to a static update method: that method compares the
 * switch with the stored value, reverts the switch when the subscription is missing (for calendar
 * events, also the write-calendar permission), and otherwise stores the new value. The radio
 * groups are first checked from the stored launcher style and color scheme. They then run once
 * through their update methods in check-only mode, before their click handlers are attached.
 * Dispose unhooks all handlers and releases the controls' Java peers.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Views;
using static Android.Graphics.ColorSpace;
using static Com.TalmeRex.Launcher.WinX.Utility.BaseUtilities;
namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizePremiumSettings : PersonalizeSettingsBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(PersonalizePremiumSettings);

        /// <summary>
        /// Launcher style radios; of these, only the Win11 choice needs a subscription.
        /// </summary>
        private RadioButton radioWin10ClssicStyle;
        private RadioButton radioWin10ModernStyle;
        private RadioButton radioWin11Style;

        /// <summary>
        /// Color scheme radios; without a subscription, only Dark stays checked.
        /// </summary>
        private RadioButton colorSchemeRadioDarkMode;
        private RadioButton colorSchemeRadioLightMode;
        private RadioButton colorSchemeRadioSystemMode;
        
        private IconizedSwitch showEventsInCalendarSwitch;
        private IconizedSwitch useOneDriveForBackupAndRestoreSwitch;
        private IconizedSwitch superDarkModeSwitch;
        private IconizedButton paymentButton;
        
        /// <summary>
        /// Link control set up from the welcome-video entry keyed by the premium features video id.
        /// </summary>
        private DemoAppControl premiumFeaturesLink;
        /// <summary>
        /// Shown inverted against HideSubscriptionButtonOnStartPanel.
        /// </summary>
        private IconizedSwitch showSubscriptionButtonOnStartPanelSwitch;
        public PersonalizePremiumSettings(Context context) : base(context)
        {
        }

        public PersonalizePremiumSettings(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PersonalizePremiumSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected PersonalizePremiumSettings(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);

            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflating into this view makes the children reachable by FindViewById in
            // InitializeView, so this must run first.
            inflater.Inflate(Resource.Layout.personalize_premium_settings, this);

            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        protected override void InitializeView()
        {
            Log.Info(TAG, $"Inside {nameof(InitializeView)}");

            showEventsInCalendarSwitch = FindViewById<IconizedSwitch>(Resource.Id.showEventsInCalendarSwitch);            
            // Each switch is loaded from its stored setting before its handler is attached, so
            // loading writes nothing back.
            showEventsInCalendarSwitch.Checked = LauncherSettings.ShowEventsInCalendar;            
            showEventsInCalendarSwitch.CheckedChange += ShowEventsInCalendarSwitch_CheckedChange;

            useOneDriveForBackupAndRestoreSwitch = FindViewById<IconizedSwitch>(Resource.Id.useOneDriveForBackupAndRestoreSwitch);
            useOneDriveForBackupAndRestoreSwitch.Checked = LauncherSettings.UseOneDriveForBackup;
            useOneDriveForBackupAndRestoreSwitch.CheckedChange += UseOneDriveForBackupAndRestoreSwitch_CheckedChange;

            premiumFeaturesLink = FindViewById<DemoAppControl>(Resource.Id.premiumFeaturesLink);
            // The key must exist in WelcomeVideoApps, or this throws here.
            premiumFeaturesLink.Initialize(MainActivity.AppService.WelcomeVideoApps[BaseConstants.YoutubePremiumFeaturesVideoId], true);

            showSubscriptionButtonOnStartPanelSwitch = FindViewById<IconizedSwitch>(Resource.Id.showSubscriptionButtonOnStartPanelSwitch);
            // Inverted: a stored HideSubscriptionButtonOnStartPanel of true shows the switch off.
            showSubscriptionButtonOnStartPanelSwitch.Checked = !LauncherSettings.HideSubscriptionButtonOnStartPanel;
            showSubscriptionButtonOnStartPanelSwitch.CheckedChange += ShowSubscriptionButtonOnStartPanelSwitch_CheckedChange;

            paymentButton = FindViewById<IconizedButton>(Resource.Id.paymentButton);
            // Colors the payment button from the current theme's gradient.
            paymentButton.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
            ConfigureAsyncButtonHandlers(paymentButton, PaymentButton_Click);

            // The radio groups and the super dark switch are set up last, through
            // InitializeRadioButtons and the dark mode method it calls.
            InitializeRadioButtons();
        }

        private void UseOneDriveForBackupAndRestoreSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            UpdateOneDriveForBackupAndRestore(MainActivity, useOneDriveForBackupAndRestoreSwitch);
        }

        private void ShowSubscriptionButtonOnStartPanelSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            UpdateHideSubscriptionButtonOnStartPanelSetting(MainActivity, showSubscriptionButtonOnStartPanelSwitch);
        }

        private void PaymentButton_Click(object sender, EventArgs e)
        {
            // Opens the billing service's payment dialog; no control on this page is refreshed
            // afterwards.
            MainActivity.BillingService.ShowPaymentDialog();
        }

        private void ShowEventsInCalendarSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ShowEventsInCalendarUpdate(MainActivity, showEventsInCalendarSwitch);
        }

        /// <summary>
        /// Applies a calendar-events toggle. If the switch already matches the stored value, the
        /// method returns. This also ends the second pass caused by a revert, because setting
        /// Checked raises CheckedChange again and the reverted state equals the stored one.
        /// Example: stored value false, and the user turns the switch on without a subscription.
        /// The switch is set back to false, the handler runs again, finds false equal to false, and
        /// stops. Storing the change needs both a subscription and the write-calendar permission.
        /// </summary>
        public static void ShowEventsInCalendarUpdate(MainActivityBase mainActivity, IconizedSwitch showEventsInCalendarSwitch)
        {
            var chekedStatus = showEventsInCalendarSwitch.Checked;
            if (mainActivity.LauncherSettings.ShowEventsInCalendar == chekedStatus)
            {
                return;
            }
            if (!mainActivity.BillingService.DoesUserHaveActiveSubscription() || !mainActivity.PermissionsManager.CheckWriteCalendarPermission())
            {
                showEventsInCalendarSwitch.Checked = !chekedStatus;
                return;
            }

            mainActivity.LauncherSettings.UpdateShowEventsInCalendarSetting(chekedStatus);
        }

        /// <summary>
        /// Same pattern for front screen independence, which is stored in LauncherAgnosticSettings
        /// and needs only the subscription.
        /// </summary>
        internal static void UpdateEnableFrontScreenIndependenceSetting(MainActivityBase mainActivity, IconizedSwitch enableFrontScreenIndependenceSwitch)
        {
            var chekedStatus = enableFrontScreenIndependenceSwitch.Checked;
            if (mainActivity.LauncherAgnosticSettings.EnableFrontScreenIndependence == chekedStatus)
            {
                return;
            }
            if (!mainActivity.BillingService.DoesUserHaveActiveSubscription())
            {
                enableFrontScreenIndependenceSwitch.Checked = !chekedStatus;
                return;
            }

            mainActivity.LauncherAgnosticSettings.UpdateEnableFrontScreenIndependenceSetting(chekedStatus);
        }

        /// <summary>
        /// Same pattern for OneDrive backup: an unchanged value returns, a missing subscription
        /// reverts the switch, and otherwise the new state is stored.
        /// </summary>
        internal static void UpdateOneDriveForBackupAndRestore(MainActivityBase mainActivity, IconizedSwitch useOneDriveForBackupAndRestoreSwitch)
        {
            var chekedStatus = useOneDriveForBackupAndRestoreSwitch.Checked;
            if (mainActivity.LauncherSettings.UseOneDriveForBackup == chekedStatus)
            {
                return;
            }
            if (!mainActivity.BillingService.DoesUserHaveActiveSubscription())
            {
                useOneDriveForBackupAndRestoreSwitch.Checked = !chekedStatus;
                return;
            }

            mainActivity.LauncherSettings.UpdateOneDriveForBackupSetting(chekedStatus);
        }

        /// <summary>
        /// Works on an inverted setting: the switch shows the button and the setting hides it. Only
        /// hiding needs a subscription; turning the switch on is always stored. Example: Hide is
        /// stored as false and the user turns the switch off. chekedStatus is false and its
        /// inverse, true, differs from the stored false, so the method goes on. Without a
        /// subscription the switch is set back on; with one, Hide is stored as true.
        /// </summary>
        internal static void UpdateHideSubscriptionButtonOnStartPanelSetting(MainActivityBase mainActivity, IconizedSwitch showSubscriptionButtonOnTaskbarSwitch)
        {
            var chekedStatus = showSubscriptionButtonOnTaskbarSwitch.Checked;
            if (mainActivity.LauncherSettings.HideSubscriptionButtonOnStartPanel == !chekedStatus)
            {
                return;
            }
            if (!chekedStatus && !mainActivity.BillingService.DoesUserHaveActiveSubscription())
            {
                showSubscriptionButtonOnTaskbarSwitch.Checked = !chekedStatus;
                return;
            }

            mainActivity.LauncherSettings.UpdateHideSubscriptionButtonOnStartPanelSetting(!chekedStatus);
        }

        /// <summary>
        /// Same pattern for super dark mode, which needs only the subscription.
        /// </summary>
        internal static void SuperDarkModeSettingUpdate(MainActivityBase mainActivity, IconizedSwitch superDarkModeSwitch)
        {
            var chekedStatus = superDarkModeSwitch.Checked;
            if (mainActivity.LauncherSettings.SuperDarkMode == chekedStatus)
            {
                return;
            }
            if (!mainActivity.BillingService.DoesUserHaveActiveSubscription())
            {
                superDarkModeSwitch.Checked = !chekedStatus;
                return;
            }

            mainActivity.LauncherSettings.UpdateSuperDarkModeSetting(chekedStatus);
        }

        public void InitializeRadioButtons()
        {
            radioWin10ClssicStyle = FindViewById<RadioButton>(Resource.Id.radioWin10ClssicStyle);
            radioWin10ModernStyle = FindViewById<RadioButton>(Resource.Id.radioWin10ModernStyle);
            radioWin11Style = FindViewById<RadioButton>(Resource.Id.radioWin11Style);

            radioWin10ClssicStyle.SetTextColor(ThemeUtilities.MyTextColor);
            radioWin10ModernStyle.SetTextColor(ThemeUtilities.MyTextColor);
            radioWin11Style.SetTextColor(ThemeUtilities.MyTextColor);

            // Checks the radio that matches the stored style; for any other style value, none is
            // checked here.
            switch (LauncherSettings.LauncherStyle)
            {
                case LauncherStyle.Win10Legacy:
                    radioWin10ClssicStyle.Checked = true;
                    break;
                case LauncherStyle.Win10Modern:
                    radioWin10ModernStyle.Checked = true;
                    break;
                case LauncherStyle.Win11:
                    radioWin11Style.Checked = true;
                    break;
            }

            // Runs the update once with a null sender and null args. No radio is re-checked and
            // updateSettings is false, so the call only validates the radios and stores nothing.
            // For example, it moves a Win11 selection back to a Win10 radio when there is no
            // subscription.
            OnWindowsStyleRadioButtonClicked(null, null);

            ConfigureAsyncButtonHandlers(radioWin10ClssicStyle, OnWindowsStyleRadioButtonClicked);
            ConfigureAsyncButtonHandlers(radioWin10ModernStyle, OnWindowsStyleRadioButtonClicked);
            ConfigureAsyncButtonHandlers(radioWin11Style, OnWindowsStyleRadioButtonClicked);

            // The color scheme radios and the super dark switch are set up in the same way.
            InitializeDarknessModeRadioButtons();
        }

        private void InitializeDarknessModeRadioButtons()
        {
            colorSchemeRadioDarkMode = FindViewById<RadioButton>(Resource.Id.colorSchemeRadioDarkMode);
            colorSchemeRadioLightMode = FindViewById<RadioButton>(Resource.Id.colorSchemeRadioLightMode);
            colorSchemeRadioSystemMode = FindViewById<RadioButton>(Resource.Id.colorSchemeRadioSystemMode);

            colorSchemeRadioDarkMode.SetTextColor(ThemeUtilities.MyTextColor);
            colorSchemeRadioLightMode.SetTextColor(ThemeUtilities.MyTextColor);
            colorSchemeRadioSystemMode.SetTextColor(ThemeUtilities.MyTextColor);

            // Checks the radio that matches the stored color scheme.
            switch (LauncherSettings.ColorScheme)
            {
                case ColorScheme.Dark:
                    colorSchemeRadioDarkMode.Checked = true;
                    break;
                case ColorScheme.Light:
                    colorSchemeRadioLightMode.Checked = true;
                    break;
                case ColorScheme.System:
                    colorSchemeRadioSystemMode.Checked = true;
                    break;
            }

            // Check-only pass, as for the style radios; without a subscription it forces the Dark
            // radio on, whatever scheme was stored.
            OnColorSchemeRadioButtonClicked(null, null);

            ConfigureAsyncButtonHandlers(colorSchemeRadioDarkMode, OnColorSchemeRadioButtonClicked);
            ConfigureAsyncButtonHandlers(colorSchemeRadioLightMode, OnColorSchemeRadioButtonClicked);
            ConfigureAsyncButtonHandlers(colorSchemeRadioSystemMode, OnColorSchemeRadioButtonClicked);

            superDarkModeSwitch = FindViewById<IconizedSwitch>(Resource.Id.superDarkModeSwitch);            
            // Loaded before its handler is attached, so the initial value is not written back.
            superDarkModeSwitch.Checked = LauncherSettings.SuperDarkMode;            
            superDarkModeSwitch.CheckedChange += SuperDarkModeSwitch_CheckedChange;
        }

        private void SuperDarkModeSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SuperDarkModeSettingUpdate(MainActivity, superDarkModeSwitch);
        }

        /// <summary>
        /// Shared by all three color radios. A real click marks its sender checked before the group
        /// is read. The initial call passes null for both arguments, and a null e turns off
        /// settings updates.
        /// </summary>
        private void OnColorSchemeRadioButtonClicked(object sender, EventArgs e)
        {
            if (sender != null)
            {
                ((RadioButton)sender).Checked = true;
            }

            LauncheColorSchemeUpdate(MainActivity, colorSchemeRadioDarkMode, colorSchemeRadioLightMode, colorSchemeRadioSystemMode, e != null);
        }
        
        /// <summary>
        /// Shared by all three style radios, with the same sender and null e handling as the color
        /// scheme handler.
        /// </summary>
        private void OnWindowsStyleRadioButtonClicked(object sender, EventArgs e)
        {
            if (sender != null)
            {
                ((RadioButton)sender).Checked = true;
            }

            LauncherThemeStyleUpdate(MainActivity, radioWin10ClssicStyle, radioWin10ModernStyle, radioWin11Style, e != null);
        }

        /// <summary>
        /// Reads which radio is checked and stores the matching style when updateSettings is true.
        /// IsWindows11Mode is captured on entry, so that after a stored change the restart prompt
        /// appears only if that value now differs. A Win11 choice without an active subscription is
        /// undone: the Legacy radio is checked when the stored style is Win10Legacy, and the Modern
        /// radio for any other stored style, including a stored Win11. Nothing is stored in that
        /// case.
        /// </summary>
        public static void LauncherThemeStyleUpdate(MainActivityBase mainActivity, RadioButton radioWin10LegacyStyle, RadioButton radioWin10ModernStyle, RadioButton radioWin11Style, bool updateSettings)
        {
            var isWin11StyleEnabled = mainActivity.LauncherSettings.IsWindows11Mode;
            var currSelection = mainActivity.LauncherSettings.LauncherStyle;
            if (radioWin10LegacyStyle.Checked)
            {
                if (updateSettings)
                {
                    mainActivity.LauncherSettings.UpdateLauncherStyleSetting(LauncherStyle.Win10Legacy);
                }
            }
            else if (radioWin10ModernStyle.Checked)
            {
                if (updateSettings)
                {
                    mainActivity.LauncherSettings.UpdateLauncherStyleSetting(LauncherStyle.Win10Modern);
                }
            }
            else if (radioWin11Style.Checked)
            {
                // The updateSettings flag is passed on to the subscription check as well.
                if (!mainActivity.BillingService.DoesUserHaveActiveSubscription(updateSettings))
                {
                    // Example: stored style Win10Legacy, and the user picks Win11 without a
                    // subscription. The Legacy radio is checked again and the setting stays
                    // Win10Legacy.
                    if (currSelection == LauncherStyle.Win10Legacy)
                    {
                        radioWin10LegacyStyle.Checked = true;
                    }
                    else
                    {
                        radioWin10ModernStyle.Checked = true;
                    }
                }
                else
                {
                    if (updateSettings)
                    {
                        mainActivity.LauncherSettings.UpdateLauncherStyleSetting(LauncherStyle.Win11);
                    }
                }
            }

            // A check-only pass never prompts.
            if (!updateSettings)
            {
                return;
            }

            // A change that leaves IsWindows11Mode as it was read on entry needs no restart
            // prompt.
            if (mainActivity.LauncherSettings.IsWindows11Mode == isWin11StyleEnabled)
            {
                return;
            }

            ShowConfirmationDialogForRestartingLauncher(mainActivity, Resource.String.message_relaunch_launcher_for_windows10style);
        }

        /// <summary>
        /// Without an active subscription, the Dark radio is forced on and the method returns
        /// before anything is stored, so only Dark is available. With a subscription, the checked
        /// radio's scheme is stored when updateSettings is true. The restart prompt is then shown
        /// on every such call, even when the stored scheme was already the same.
        /// </summary>
        internal static void LauncheColorSchemeUpdate(MainActivityBase mainActivity, RadioButton colorSchemeRadioDarkMode, RadioButton colorSchemeRadioLightMode, RadioButton colorSchemeRadioSystemMode, bool updateSettings)
        {
            if (!mainActivity.BillingService.DoesUserHaveActiveSubscription(updateSettings))
            {
                // Dark is checked only when it is not already on.
                if(!colorSchemeRadioDarkMode.Checked)
                {
                    colorSchemeRadioDarkMode.Checked = true;
                }
                return;
            }
            else
            {
                if (colorSchemeRadioDarkMode.Checked)
                {
                    if (updateSettings)
                    {
                        mainActivity.LauncherSettings.UpdateColorSchemeSetting(ColorScheme.Dark);
                    }
                }
                else if (colorSchemeRadioLightMode.Checked)
                {
                    if (updateSettings)
                    {
                        mainActivity.LauncherSettings.UpdateColorSchemeSetting(ColorScheme.Light);
                    }
                }
                else if (colorSchemeRadioSystemMode.Checked)
                {
                    if (updateSettings)
                    {
                        mainActivity.LauncherSettings.UpdateColorSchemeSetting(ColorScheme.System);
                    }
                }

                if (updateSettings)
                {
                    ShowConfirmationDialogForRestartingLauncher(mainActivity, Resource.String.message_relaunch_launcher_for_windows10style);
                }
            }
        }

        public override void OnViewClosed()
        {
            // Disposing on close runs Dispose(true) below.
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, string.Format("Disposing"));

                // Handlers come off before any peer is disposed, because detaching them needs live
                // controls.
                showEventsInCalendarSwitch.CheckedChange -= ShowEventsInCalendarSwitch_CheckedChange;
                RemoveButtonHandlers(paymentButton, PaymentButton_Click);
                useOneDriveForBackupAndRestoreSwitch.CheckedChange -= UseOneDriveForBackupAndRestoreSwitch_CheckedChange;
                showSubscriptionButtonOnStartPanelSwitch.CheckedChange -= ShowSubscriptionButtonOnStartPanelSwitch_CheckedChange;


                RemoveButtonHandlers(radioWin10ClssicStyle, OnWindowsStyleRadioButtonClicked);
                RemoveButtonHandlers(radioWin10ModernStyle, OnWindowsStyleRadioButtonClicked);
                RemoveButtonHandlers(radioWin11Style, OnWindowsStyleRadioButtonClicked);

                RemoveButtonHandlers(colorSchemeRadioDarkMode, OnColorSchemeRadioButtonClicked);
                RemoveButtonHandlers(colorSchemeRadioLightMode, OnColorSchemeRadioButtonClicked);
                RemoveButtonHandlers(colorSchemeRadioSystemMode, OnColorSchemeRadioButtonClicked);

                superDarkModeSwitch.CheckedChange -= SuperDarkModeSwitch_CheckedChange;


                // The taskbar keyboard setting control is not held in a field; it is found in the
                // inflated layout by its id and disposed here.
                FindViewById<KeyboardSettingControl>(Resource.Id.taskbarKeyboardSetting).Dispose();

                (superDarkModeSwitch as Java.Lang.Object)?.Dispose();
                (showEventsInCalendarSwitch as Java.Lang.Object)?.Dispose();
                (paymentButton as Java.Lang.Object)?.Dispose();
                (useOneDriveForBackupAndRestoreSwitch as Java.Lang.Object)?.Dispose();
                (showSubscriptionButtonOnStartPanelSwitch as Java.Lang.Object)?.Dispose();
                (premiumFeaturesLink as Java.Lang.Object)?.Dispose();

                // A second keyboard setting control from the layout is disposed the same way,
                // after the page's own fields.
                FindViewById<KeyboardSettingControl>(Resource.Id.keyboardSettingControl).Dispose();

                Log.Debug(TAG, string.Format("Disposed"));
            }

            // Base disposal runs after this page's controls have been released.
            base.Dispose(disposing);
        }
    }
}
