/*
 * Shows a volume panel with ringer-mode radio buttons, a do-not-disturb switch and one
 * VolumeControl per audio type. Initialize looks up the child views and wires their handlers only
 * when the device has a do-not-disturb intent; otherwise the radio group and switch are hidden and
 * stay inert. One-time population checks permission, syncs the switch with the system state and
 * builds the volume controls once. Recurring population reselects the radio button that matches
 * the audio service's current ringer mode and repopulates every control. Dispose detaches the
 * handlers before it disposes the views they belong to.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Debug = System.Diagnostics.Debug;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class VolumeViewLayout : DynamicViewLayoutBase
    {
        #region Fields

        private static readonly string TAG = "TalmeRexWinX_" + typeof(VolumeViewLayout).Name;
        private NotificationManager notificationManager;
        private LinearLayout innerLayout;
        private RadioGroup volumeRadioGroup;
        private RadioButton silentRadioButton;
        private RadioButton vibrateRadioButton;
        private RadioButton normalRadioButton;
        /// <summary>
        /// Stays null until OneTimePopulationWorkAsync builds it, so recurring work and Dispose
        /// both test for null before using it.
        /// </summary>
        private Dictionary<AudioType, VolumeControl> volumeControlDictionary;
        /// <summary>
        /// The order of this list sets the order in which the volume controls are added to
        /// innerLayout.
        /// </summary>
        private List<AudioType> audioTypes;
        private IconizedSwitch doNotDisturbSwitch;

        #endregion

        #region Constructors

        public VolumeViewLayout(Context context) : base(context)
        {
        }

        public VolumeViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public VolumeViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        protected VolumeViewLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        #endregion

        #region Overrides of DynamicViewLayoutBase

        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            base.Initialize();
            // Comes from MainActivityBase, not from this view's Context; every do-not-disturb read
            // and write below goes through this instance.
            notificationManager = (NotificationManager) MainActivityBase.GetSystemService(Context.NotificationService);
            innerLayout = FindViewById<LinearLayout>(Resource.Id.innerLayout);
            volumeRadioGroup = FindViewById<RadioGroup>(Resource.Id.radioGroupVolume);
            doNotDisturbSwitch = FindViewById<IconizedSwitch>(Resource.Id.doNotDisturbSwitch);
            silentRadioButton = FindViewById<RadioButton>(Resource.Id.silentRadioButton);
            vibrateRadioButton = FindViewById<RadioButton>(Resource.Id.vibrateRadioButton);
            normalRadioButton = FindViewById<RadioButton>(Resource.Id.normalRadioButton);
            // With no do-not-disturb intent, no handlers are attached. SetRingerModeRadioButtons
            // and UpdateLatchingStatusOfDoNotDisturbButton check visibility, so both do nothing in
            // that case.
            if (!MainActivityBase.PermissionsManager.DoesDoNotDisturbIntentExistOnDevice())
            {
                volumeRadioGroup.Visibility = ViewStates.Gone;
                doNotDisturbSwitch.Visibility = ViewStates.Gone;
            }
            else
            {
                doNotDisturbSwitch.CheckedChange += DoNotDisturbSwitch_CheckedChange;
                // The vibrate option is offered only when the audio service reports that vibration
                // is supported.
                vibrateRadioButton.Visibility = MainActivityBase.LauncherAudioService.IsVibrationSupported
                    ? ViewStates.Visible
                    : ViewStates.Gone;
                silentRadioButton.SetTextColor(ThemeUtilities.MyTextColor);
                vibrateRadioButton.SetTextColor(ThemeUtilities.MyTextColor);
                normalRadioButton.SetTextColor(ThemeUtilities.MyTextColor);
                // Dispose removes these with RemoveButtonHandlers, so it must pass the same method
                // groups used here.
                silentRadioButton.ConfigureAsyncButtonHandlers(SilentRadioButton_Click);
                vibrateRadioButton.ConfigureAsyncButtonHandlers(VibrateRadioButton_Click);
                normalRadioButton.ConfigureAsyncButtonHandlers(NormalRadioButton_Click);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// ToggleDoNotDisturbFeature reads the switch's new Checked value, so the handler forwards
        /// no arguments.
        /// </summary>
        private void DoNotDisturbSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ToggleDoNotDisturbFeature();
        }

        private async void NormalRadioButton_Click(object sender, EventArgs e)
        {
            // Marks the clicked button checked. A null sender skips this, so the method can also
            // be called directly.
            if (sender != null) ((RadioButton) sender).Checked = true;
            // Order matters: the mode is set first, the view is refreshed to show it, and only
            // then are listeners told of the change.
            MainActivityBase.LauncherAudioService.RingerMode = RingerMode.Normal;
            await PopulateViewAsync();
            MainActivityBase.LauncherAudioService.OnRingerSettingChanged();
        }

        private async void VibrateRadioButton_Click(object sender, EventArgs e)
        {
            if (sender != null) ((RadioButton) sender).Checked = true;
            MainActivityBase.LauncherAudioService.RingerMode = RingerMode.Vibrate;
            await PopulateViewAsync();
            MainActivityBase.LauncherAudioService.OnRingerSettingChanged();
        }

        private async void SilentRadioButton_Click(object sender, EventArgs e)
        {
            if (sender != null) ((RadioButton) sender).Checked = true;
            // Silent mode goes through MakeDeviceSilentAsync instead of assigning RingerMode. The
            // view is then refreshed by a direct recurring pass, and OnRingerSettingChanged is not
            // called.
            await MainActivityBase.LauncherAudioService.MakeDeviceSilentAsync();
            await RecurringPopulationWorkAsync();
        }

        /// <summary>
        /// Pulls the real do-not-disturb state into the switch and its caption. It is a no-op when
        /// the switch was hidden in Initialize.
        /// </summary>
        private void UpdateLatchingStatusOfDoNotDisturbButton()
        {
            if (doNotDisturbSwitch.Visibility == ViewStates.Visible)
            {
                var newValue = BaseUtilities.IsDoNotDisturbModeOn(notificationManager);
                doNotDisturbSwitch.Checked = newValue;
                doNotDisturbSwitch.SwitchIconText = MainActivityBase.GetString(doNotDisturbSwitch.Checked
                    ? Resource.String.doNotDisturbDescription_On
                    : Resource.String.doNotDisturbDescription_Off);
            }
        }

        /// <summary>
        /// Pushes the switch's current Checked value to the system. If the permission check fails,
        /// it returns before the system state or the caption is changed. Any exception, including
        /// one from the permission check, is shown as a long permission-error toast.
        /// </summary>
        private void ToggleDoNotDisturbFeature()
        {
            try
            {
                //Check for any problems that would prevent the toggle from succeeding
                if (!MainActivityBase.PermissionsManager.CheckDontDisurbPermission(PermissionsManager.DoNotDisturbPermissionRequestId))
                {
                    return;
                }

                BaseUtilities.UpdateDoNotDisturbMode(notificationManager, doNotDisturbSwitch.Checked);
                var message = doNotDisturbSwitch.Checked
                    ? Resource.String.doNotDisturbDescription_On
                    : Resource.String.doNotDisturbDescription_Off;
                doNotDisturbSwitch.SwitchIconText = MainActivityBase.GetString(message);
            }
            catch
            {
                BaseUtilities.ShowToast(MainActivityBase, Resource.String.permissionErrorMessage, ToastLength.Long);
            }
        }

        /// <summary>
        /// Assigns Checked only when the button is not already checked. Ringer modes other than the
        /// three listed leave the buttons unchanged. Exceptions are reported through
        /// SendEmailForBenignException and not rethrown, so a failure here does not stop the
        /// recurring pass.
        /// </summary>
        private void SetRingerModeRadioButtons()
        {
            try
            {
                if (volumeRadioGroup.Visibility == ViewStates.Gone) return;
                var ringerMode = MainActivityBase.LauncherAudioService.RingerMode;
                switch (ringerMode)
                {
                    case RingerMode.Normal:
                        if (!normalRadioButton.Checked) normalRadioButton.Checked = true;
                        break;
                    case RingerMode.Vibrate:
                        if (!vibrateRadioButton.Checked) vibrateRadioButton.Checked = true;
                        break;
                    case RingerMode.Silent:
                        if (!silentRadioButton.Checked) silentRadioButton.Checked = true;
                        break;
                }
            }
            catch (Exception e)
            {
                BaseUtilities.SendEmailForBenignException(MainActivityBase, e, nameof(SetRingerModeRadioButtons));
            }
        }

        /// <summary>
        /// The recurring interval for this view is 1000 ms.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 1000;

        protected override async System.Threading.Tasks.Task OneTimePopulationWorkAsync()
        {
            // Awaiting Delay(0) awaits an already completed task, so execution simply continues.
            await System.Threading.Tasks.Task.Delay(0);
            // This check uses the VolumeView-specific request id, not the one in
            // ToggleDoNotDisturbFeature. On failure the whole panel is hidden and no volume
            // controls are created.
            if (!MainActivityBase.PermissionsManager.CheckDontDisurbPermission(PermissionsManager.DoNotDisturbPermissionRequestIdFromVolumeView))
            {
                Visibility = ViewStates.Gone;
                return;
            }

            UpdateLatchingStatusOfDoNotDisturbButton();

            // The null test keeps controls from being created twice if one-time work runs again.
            // For example, if GetAudioTypes returns three types, three controls are added in that
            // order. A duplicate type would make Dictionary.Add throw.
            if (volumeControlDictionary == null)
            {
                volumeControlDictionary = new Dictionary<AudioType, VolumeControl>();
                audioTypes = MainActivityBase.LauncherAudioService.GetAudioTypes();

                foreach (var audioType in audioTypes)
                {
                    var volumeControl = new VolumeControl(MainActivityBase) {AudioType = audioType};
                    volumeControlDictionary.Add(audioType, volumeControl);
                    innerLayout.AddView(volumeControl);
                }
            }
        }

        /// <summary>
        /// Returns false once disposed and true after a completed pass.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> RecurringPopulationWorkAsync()
        {
            if (IsDisposed) return false;
            await System.Threading.Tasks.Task.Delay(0);
            SetRingerModeRadioButtons();

            if (volumeControlDictionary != null)
            {
                foreach (var volumeControl in volumeControlDictionary.Values)
                {
                    volumeControl.Populate();
                }
            }

            return true;
        }

        /// <summary>
        /// Forces end alignment before the base class handles the settings change.
        /// </summary>
        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.End);
            base.WinXSettingsChanged(sender, e);
        }

        /// <summary>
        /// The IsDisposed guard makes repeated calls return at once. Handlers are removed before
        /// the buttons and switch are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                notificationManager = null;
                silentRadioButton.RemoveButtonHandlers(SilentRadioButton_Click);
                vibrateRadioButton.RemoveButtonHandlers(VibrateRadioButton_Click);
                normalRadioButton.RemoveButtonHandlers(NormalRadioButton_Click);
                doNotDisturbSwitch.CheckedChange -= DoNotDisturbSwitch_CheckedChange;
                silentRadioButton?.Dispose();
                vibrateRadioButton?.Dispose();
                normalRadioButton?.Dispose();

                // Every volume control is disposed, then the dictionary is emptied so it holds no
                // disposed instances.
                if (volumeControlDictionary != null)
                {
                    foreach (var t in volumeControlDictionary.Values)
                    {
                        t.Dispose();
                    }

                    volumeControlDictionary.Clear();
                }

                audioTypes?.Clear();
                doNotDisturbSwitch?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            // The base class runs for both disposing and finalizer paths.
            base.Dispose(disposing);
        }

        #endregion
    }
}
