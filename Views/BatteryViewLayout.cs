/*
 * A status panel that shows the battery percentage as an icon and a number, the charging state,
 * the screen brightness and whether power saver is on, and refreshes all of these on a fixed
 * interval. Initialize binds the child views and wires the two buttons, which open the display
 * settings or the battery saver settings. RecurringPopulationWorkAsync redraws every value on each
 * tick by calling the four Update helpers. Those helpers write into fields that Initialize sets,
 * so Initialize must run before the first refresh. Dispose removes the button handlers before
 * disposing the controls.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Utility;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class BatteryViewLayout : DynamicViewLayoutBase
    {
        private static readonly string TAG = $"TalmeRexWinX_{typeof(BatteryViewLayout).Name}";

        #region Member variables
        CustomFontTextView batteryPercentIcon;
        CustomFontTextView powerSaverOverlay;
        TextView batteryPercentView;
        TextView chargingView;
        CompoundButtonControl powerSaverToggleButton;
        CompoundButtonControl brightnessButton;
        #endregion //Member variables

        #region Construction, Initialization and Disposal Code Related methods
        public BatteryViewLayout(Context context) : base(context) { }
        public BatteryViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public BatteryViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected BatteryViewLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// base.Initialize runs first, and only then are the child views looked up by resource id.
        /// They are cached in fields so that the refresh helpers can write to them on every tick
        /// without another lookup.
        /// </summary>
        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            base.Initialize();

            batteryPercentIcon = FindViewById<CustomFontTextView>(Resource.Id.batteryIcon);
            powerSaverOverlay = FindViewById<CustomFontTextView>(Resource.Id.powerSaverOverlay);

            batteryPercentView = FindViewById<TextView>(Resource.Id.batteryValue);
            chargingView = FindViewById<TextView>(Resource.Id.chargingState);

            powerSaverToggleButton = FindViewById<CompoundButtonControl>(Resource.Id.powerSaverButton);
            // Dispose removes this same method group, so the handler wired here and the one
            // removed there must stay the same method.
            powerSaverToggleButton.ConfigureAsyncButtonHandlers(OnPowerSaverButtonClicked);

            brightnessButton = FindViewById<CompoundButtonControl>(Resource.Id.brightnessButton);
            brightnessButton.ConfigureAsyncButtonHandlers(OnBrightnessButtonClicked);

            //Remove the brightness control if there is no intent to handle this
            if (MainActivityBase.PermissionsManager.DoesDisplaySettingsIntentExistOnDevice() == false)
            {
                // Gone, rather than Invisible, takes the button out of the layout, so it leaves no
                // empty slot.
                brightnessButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The handler is async void because it is an event handler. It awaits the press effect
        /// before starting the settings activity, so the effect plays before the app leaves this
        /// view. Request code 0 is used, together with an error string resource for the case where
        /// no settings app is found.
        /// </summary>
        private async void OnBrightnessButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync();
            MainActivityBase.TryStartActivityForResult(new Intent(Android.Provider.Settings.ActionDisplaySettings), 0,
                    Resource.String.error_settings_app_not_found);
        }

        /// <summary>
        /// This first tries the generic battery saver settings action. The explicit Settings
        /// component is started only when that first attempt returns false. The not-found message
        /// is passed only to that second attempt.
        /// </summary>
        private async void OnPowerSaverButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync();
            bool activityStarted = MainActivityBase.TryStartActivityForResult(new Intent(Android.Provider.Settings.ActionBatterySaverSettings), 0);
            if(!activityStarted)
            {
                Intent battSaverIntent = new Intent();
                battSaverIntent.SetComponent(new ComponentName("com.android.settings", "com.android.settings.Settings$BatterySaverSettingsActivity"));
                MainActivityBase.TryStartActivityForResult(battSaverIntent, 0, Resource.String.error_settings_app_not_found);
            }
        }

        /// <summary>
        /// The value is read from the MAUI Battery API. Only On gives true, so both Off and Unknown
        /// report false.
        /// </summary>
        public static bool IsPowerSaverOn()
        {
            return (Battery.EnergySaverStatus == EnergySaverStatus.On);
        }
        #endregion // Construction, Initialization and Disposal Code Related methods

        #region Helper methods

        /// <summary>
        /// Refreshes the battery percent icon
        /// </summary>
        private void UpdateBatteryPercentIcon()
        {
            // BaseUtilities picks the icon string resource from the battery percentage. The
            // overlay is laid over the icon only while power saver is on.
            batteryPercentIcon.Text = MainActivityBase.GetString(BaseUtilities.GetIconResourceForBatteryPercent());
            powerSaverOverlay.Visibility = (IsPowerSaverOn()) ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdatePowerSaverStatus()
        {
            powerSaverToggleButton.Latched = IsPowerSaverOn();
        }

        private void UpdateBrightnessStatus()
        {
            // A brightness percentage of 57, for example, shows as "57%" on the button.
            brightnessButton.ButtonText = $"{BaseUtilities.GetScreenBrightnessPercentage(MainActivityBase)}%";
        }

        private void UpdateBatteryStatus()
        {
            batteryPercentView.Text = $"{BaseUtilities.BatteryCharge}%";
            // Discharging and NotCharging share one label. Any other state, such as Unknown or
            // NotPresent, matches no case, so the text from the previous tick stays in place.
            switch (BaseUtilities.BatteryState)
            {
                case BatteryState.Charging:
                    chargingView.Text = MainActivityBase.GetString(Resource.String.battery_charging);
                    break;
                case BatteryState.Full:
                    chargingView.Text = MainActivityBase.GetString(Resource.String.battery_full);
                    break;
                case BatteryState.Discharging:
                case BatteryState.NotCharging:
                    chargingView.Text = MainActivityBase.GetString(Resource.String.battery_not_charging);
                    break;
            }
        }

        #endregion // Helper methods

        #region Overridden base methods
        /// <summary>
        /// 10 * 1000 gives a 10000 ms interval.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds { get { return 10 * 1000; } }

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");

            // Nothing is loaded in advance. The log line is the only one-time work, and
            // Task.Delay(0) just satisfies the async signature.
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            // Once the view is disposed, this returns false without touching any child views.
            if (IsDisposed)
            {
                return false;
            }

            await Task.Delay(0);//To suppress await keyword error
            // Each helper reads current system values and writes one area of the panel. None
            // depends on another, so their order does not matter.
            UpdateBatteryPercentIcon();
            UpdateBrightnessStatus();
            UpdateBatteryStatus();
            UpdatePowerSaverStatus();

            return true;
        }

        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // The alignment is set to End before base.WinXSettingsChanged runs the shared settings
            // handling.
            AdjustLayoutAlignmentRules(DynamicViewAlignment.End);
            base.WinXSettingsChanged(sender, e);
        }
        #endregion // Overridden base methods

        #region Dispose Pattern implementation

        /// <summary>
        /// Handles cleanup of managed resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This early return makes a second call do nothing here.
            if (IsDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // The handlers are detached first, while the button controls are still alive, and
                // only then are the controls disposed.
                powerSaverToggleButton.RemoveButtonHandlers(OnPowerSaverButtonClicked);
                brightnessButton.RemoveButtonHandlers(OnBrightnessButtonClicked);

                powerSaverToggleButton?.Dispose();
                powerSaverOverlay?.Dispose();

                brightnessButton?.Dispose();
                batteryPercentIcon?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            // base.Dispose always runs last, after this class's own cleanup.
            base.Dispose(disposing);
        }
        #endregion // Dispose Pattern implementation

    }
}
