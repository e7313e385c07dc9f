/*
 * Builds the notifications page of the personalize settings. It inflates the page's layout, binds
 * three switches and two buttons to stored launcher settings or to system screens, and unhooks
 * them again when the page closes. DrawViews must run before InitializeView, because FindViewById
 * there can only find the children that the inflate added. Two switches write straight to
 * LauncherSettings, while the listener switch only opens the system listener screen. The buttons
 * open app settings or put the notification center into resize mode. OnViewClosed disposes the
 * view, which removes every handler before the Java peers are released.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Views;
using static Com.TalmeRex.Launcher.WinX.Utility.BaseUtilities;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeNotificationsSettings : PersonalizeSettingsBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(PersonalizeNotificationsSettings);

        /// <summary>
        /// Shows whether the notification listener service is on. Toggling it sends the user to
        /// system settings and changes no stored value.
        /// </summary>
        private IconizedSwitch listenToNotificationsSwitch;
        private IconizedButton appsNotificationsSettingsButton;
        private IconizedButton resizeNotificationCenterButton;
        private IconizedSwitch hideWhenNoNotificationSwitch;
        /// <summary>
        /// Shown inverted against KeepNotificationIntactOnAppOpen, so on means notifications are
        /// removed when their app opens.
        /// </summary>
        private IconizedSwitch removeNotificationOnAppOpenSwitch;
        public PersonalizeNotificationsSettings(Context context) : base(context)
        {
        }

        public PersonalizeNotificationsSettings(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PersonalizeNotificationsSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected PersonalizeNotificationsSettings(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);

            // The inflate attaches the layout's children to this view, which lets the later
            // FindViewById calls reach them.
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.personalize_notifications_settings, this);

            // Fills the parent in both directions and stacks the inflated rows from top to bottom.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        protected override void InitializeView()
        {
            Log.Info(TAG, $"Inside {nameof(InitializeView)}");

            hideWhenNoNotificationSwitch = FindViewById<IconizedSwitch>(Resource.Id.hideWhenNoNotificationSwitch);
            // Checked is set before the handler is attached, so loading the stored value does not
            // write it back.
            hideWhenNoNotificationSwitch.Checked = MainActivity.LauncherSettings.HideNotificationCenterWhenEmpty;
            hideWhenNoNotificationSwitch.CheckedChange += HideWhenNoNotificationSwitch_CheckedChange;

            listenToNotificationsSwitch = FindViewById<IconizedSwitch>(Resource.Id.listenToNotificationsSwitch);
            // The state comes from the system's listener status, not from a stored setting, so it
            // is read fresh each time the page is built.
            listenToNotificationsSwitch.Checked = MainActivity.PermissionsManager.IsNotificationServiceTurnedOn();
            // Hidden on devices where the listener settings intent has no target, since opening
            // that screen is the switch's only action.
            if (!MainActivity.PermissionsManager.DoesNotificationListenerIntentExistOnDevice())
            {
                listenToNotificationsSwitch.Visibility = ViewStates.Gone;
            }
            SetListenToNotificationsSwitchIcon();
            listenToNotificationsSwitch.CheckedChange += ListenToNotificationsSwitch_CheckedChange;


            removeNotificationOnAppOpenSwitch = FindViewById<IconizedSwitch>(Resource.Id.removeNotificationOnAppOpenSwitch);
            // Inverted: a stored KeepNotificationIntactOnAppOpen of true shows the switch off, and
            // turning the switch on later stores false.
            removeNotificationOnAppOpenSwitch.Checked = !MainActivity.LauncherSettings.KeepNotificationIntactOnAppOpen;
            removeNotificationOnAppOpenSwitch.CheckedChange += RemoveNotificationOnAppOpenSwitch_CheckedChange;

            appsNotificationsSettingsButton = FindViewById<IconizedButton>(Resource.Id.appsNotificationsSettingsButton);
            // Click handling goes through the base helper and is undone by RemoveButtonHandlers in
            // Dispose.
            ConfigureAsyncButtonHandlers(appsNotificationsSettingsButton, AppsNotificationsSettings_Click);

            resizeNotificationCenterButton = FindViewById<IconizedButton>(Resource.Id.resizeNotificationCenterButton);
            ConfigureAsyncButtonHandlers(resizeNotificationCenterButton, ResizeNotificationCenterButton_Click);
        }

        private void RemoveNotificationOnAppOpenSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Stores the inverse of the switch, matching the inverted load in InitializeView.
            MainActivity.LauncherSettings.UpdateKeepNotificationIntactOnAppOpenSetting(!removeNotificationOnAppOpenSwitch.Checked);
        }

        private void ListenToNotificationsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Opens the system notification-listener screen on every toggle, on or off. The switch
            // keeps the user's toggle and is not re-read from the permission state here.
            MainActivity.TryStartActivity(new Intent(Android.Provider.Settings.ActionNotificationListenerSettings), Resource.String.unable_to_launch_notification_service_settings);
            // The icon follows the new Checked value: a filled alert when on, alert-off when off.
            SetListenToNotificationsSwitchIcon();
        }

        private void HideWhenNoNotificationSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            MainActivity.LauncherSettings.UpdateHideNotificationCenterWhenEmptySetting(hideWhenNoNotificationSwitch.Checked);
        }

        private async void ResizeNotificationCenterButton_Click(object sender, EventArgs e)
        {
            // Any exception, for example when the found view is not a QuickActionViewLayout, ends
            // the click with no effect.
            try
            {
                var button = (View)sender;
                await ShowPressEffectAsync(button);
                // Makes the notification overlay, looked up by its id, visible through the shared
                // helper so that it can then be resized.
                var view = UpdateDynamicViewsVisibility(MainActivity, Resource.Id.NotificationOverlayMenu, out _, true);
                var quickActionView = (QuickActionViewLayout)view;
                // Starts the overlay's resize mode as if its own resize button had been pressed,
                // with this page's button as sender.
                quickActionView.OnResizeButtonClicked(button, EventArgs.Empty);
            }
            catch { }
        }

        private async void AppsNotificationsSettings_Click(object sender, EventArgs e)
        {
            var button = (View)sender;
            await ShowPressEffectAsync(button);
            // Opens the system application settings screen only after the press effect has
            // finished.
            MainActivity.TryStartActivity(new Intent(Android.Provider.Settings.ActionApplicationSettings), Resource.String.unable_to_launch_notification_service_settings);
        }

        private void SetListenToNotificationsSwitchIcon()
        {
            listenToNotificationsSwitch.SwitchIconText = MainActivity.GetString(listenToNotificationsSwitch.Checked ? Resource.String.ic_fluent_alert_filled : Resource.String.ic_fluent_alert_off_regular);
        }

        public override void OnViewClosed()
        {
            // Releases this view when it closes. The inherited Dispose() reaches Dispose(true)
            // below.
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, string.Format("Disposing"));

                // Each handler is detached before its control's Java peer is disposed, because
                // detaching needs a live control.
                RemoveButtonHandlers(appsNotificationsSettingsButton, AppsNotificationsSettings_Click);
                RemoveButtonHandlers(resizeNotificationCenterButton, ResizeNotificationCenterButton_Click);
                (appsNotificationsSettingsButton as Java.Lang.Object)?.Dispose();
                (resizeNotificationCenterButton as Java.Lang.Object)?.Dispose();
                hideWhenNoNotificationSwitch.CheckedChange -= HideWhenNoNotificationSwitch_CheckedChange;
                listenToNotificationsSwitch.CheckedChange -= ListenToNotificationsSwitch_CheckedChange;
                removeNotificationOnAppOpenSwitch.CheckedChange -= RemoveNotificationOnAppOpenSwitch_CheckedChange;
                (hideWhenNoNotificationSwitch as Java.Lang.Object)?.Dispose();
                (listenToNotificationsSwitch as Java.Lang.Object)?.Dispose();
                (removeNotificationOnAppOpenSwitch as Java.Lang.Object)?.Dispose();

                Log.Debug(TAG, string.Format("Disposed"));
            }

            // Base disposal runs last, after this page's own controls are released.
            base.Dispose(disposing);
        }
    }
}
