/*
 * Provides the launcher settings panel, with backup, restore and reset buttons and switches for
 * cloud backup, device admin, layout freezing and animations. InitializeView wires each control to
 * a handler and seeds each switch from the current settings or admin state. Backup and restore
 * first get a directory from the memory service, then run the storage service with a callback that
 * feeds their progress bar, keeping both buttons disabled meanwhile. isDisposed is rechecked after
 * each await because the panel can close mid-operation. Restore and reset mark the app and icon
 * pack services for disposal before restart.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Threading.Tasks;
using static Android.Views.ViewGroup;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeLauncherSettings : PersonalizeSettingsBase
    {
        private ProgressBar backupProgressBar;
        private ProgressBar restoreProgressBar;
        private IconizedButton backupLauncherSettingsButton;
        private IconizedButton restoreLauncherSettingsButton;
        private IconizedButton resetLauncherSettingsButton;
        private IconizedSwitch makeMeAdminSwitch;
        private IconizedSwitch useOneDriveForBackupAndRestoreSwitch;
        private IconizedSwitch freezeLayoutSwitch;
        private IconizedSwitch disableAnimationsSwitch;
        private static readonly string TAG = TAG_PREFIX + typeof(PersonalizeLauncherSettings).Name;
        public PersonalizeLauncherSettings(Context context) : base(context) { }
        public PersonalizeLauncherSettings(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PersonalizeLauncherSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected PersonalizeLauncherSettings(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Inflates the layout into this view itself, which supplies the children that
        /// InitializeView finds by id.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.layout_personalize_launcher_settings, this);
            LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }
        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");
            backupLauncherSettingsButton = FindViewById<IconizedButton>(Resource.Id.backupLauncherDataButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(backupLauncherSettingsButton, OnBackupButtonClickedAsync);
            restoreLauncherSettingsButton = FindViewById<IconizedButton>(Resource.Id.restoreLauncherSettingsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(restoreLauncherSettingsButton, OnRestoreButtonClickedAsync);
            resetLauncherSettingsButton = FindViewById<IconizedButton>(Resource.Id.resetLauncherSettingsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(resetLauncherSettingsButton, OnResetButtonClickedAsync);
            useOneDriveForBackupAndRestoreSwitch = FindViewById<IconizedSwitch>(Resource.Id.useOneDriveForBackupAndRestoreSwitch);
            backupProgressBar = FindViewById<ProgressBar>(Resource.Id.backupLauncherDataProgressBar);
            restoreProgressBar = FindViewById<ProgressBar>(Resource.Id.restoreLauncherDataProgressBar);
            // Each switch gets its Checked value before its handler is attached, so seeding the
            // initial state does not fire the handler and rewrite the setting.
            useOneDriveForBackupAndRestoreSwitch.Checked = LauncherSettings.UseOneDriveForBackup;
            useOneDriveForBackupAndRestoreSwitch.CheckedChange += UseOneDriveForBackupAndRestoreSwitch_CheckedChange;

            makeMeAdminSwitch = FindViewById<IconizedSwitch>(Resource.Id.makeMeAdminSwitch);
            makeMeAdminSwitch.Checked = MainActivity.DeviceAdminService.IsAdminActive();
            makeMeAdminSwitch.CheckedChange += MakeMeAdminSwitch_CheckedChange;
            freezeLayoutSwitch = FindViewById<IconizedSwitch>(Resource.Id.freezeAppsLayoutSwitch);
            freezeLayoutSwitch.Checked = MainActivity.LauncherSettings.FreezeAppLayout;
            freezeLayoutSwitch.CheckedChange += FreezeLayoutSwitch_CheckedChange;
            disableAnimationsSwitch = FindViewById<IconizedSwitch>(Resource.Id.disableAnimSwitch);
            disableAnimationsSwitch.Checked = MainActivity.LauncherSettings.DisableAnimations;
            disableAnimationsSwitch.CheckedChange += DisableAnimationsSwitch_CheckedChange;
        }

        /// <summary>
        /// Reads the switch's own Checked property, which holds the same value as e.IsChecked at
        /// this point.
        /// </summary>
        private void DisableAnimationsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateDisableAnimationsSetting(disableAnimationsSwitch.Checked);
        }

        private void FreezeLayoutSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateFreezeLayoutSetting(freezeLayoutSwitch.Checked);
        }

        /// <summary>
        /// When enabling admin fails, the switch is turned back off. That assignment raises
        /// CheckedChange again with IsChecked false, which runs DisableActiveAdmin.
        /// </summary>
        private void MakeMeAdminSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                bool isSuccessful = MainActivity.DeviceAdminService.EnableActiveAdmin();
                if(!isSuccessful) makeMeAdminSwitch.Checked = false;
            }
            else 
            {
                MainActivity.DeviceAdminService.DisableActiveAdmin();
            }
        }

        /// <summary>
        /// Passes the switch to a shared helper in the premium settings panel, which applies the
        /// cloud backup choice.
        /// </summary>
        private void UseOneDriveForBackupAndRestoreSwitch_CheckedChange(object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            PersonalizePremiumSettings.UpdateOneDriveForBackupAndRestore(MainActivity, useOneDriveForBackupAndRestoreSwitch);
        }

        /// <summary>
        /// The press effect is awaited first. The permission check may prompt the user, and the
        /// backup runs only when it returns true.
        /// </summary>
        private async void OnBackupButtonClickedAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            if (MainActivity.PermissionsManager.CheckWriteStoragePermission()) //we may prompt the user to allow access, if not done already
            {
                try
                {
                    // Both buttons are disabled so that a backup and a restore cannot overlap.
                    backupLauncherSettingsButton.Enabled = false;
                    restoreLauncherSettingsButton.Enabled = false;
                    string directoryLocation = string.Empty;
                    // isDisposed is checked again after each await. If the panel closes during the
                    // path lookup, the backup step is skipped.
                    if (!isDisposed)
                    {
                        // Backup passes true to the same path lookup that restore calls with
                        // false.
                        directoryLocation = await MainActivity.MemoryService.GetLauncherBackupPathAsync(GetCancellationToken(), true);
                    }
                    if (!isDisposed)
                    {
                        await MainActivity.LocalStorageService.BackupSettingsAsync(GetCancellationToken(), directoryLocation, BackupProgressHander);
                    }
                }
                catch
                {
                    // Any exception from either step, the path lookup or the backup, ends in the
                    // same error toast.
                    BaseUtilities.ShowToast(MainActivity, Resource.String.message_error);
                }
                finally
                {
                    // The buttons are re-enabled only while the panel is alive, so disposed
                    // controls are never touched.
                    if (!isDisposed)
                    {
                        backupLauncherSettingsButton.Enabled = true;
                        restoreLauncherSettingsButton.Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// The storage service calls this with a percentage, which is forwarded to the backup bar.
        /// RestoreProgressHander does the same for the restore bar.
        /// </summary>
        private void BackupProgressHander(int progressPercentage)
        {
            BaseUtilities.UpdateProgressBarProgress(progressPercentage, backupProgressBar);
        }
        private void RestoreProgressHander(int progressPercentage)
        {
            BaseUtilities.UpdateProgressBarProgress(progressPercentage, restoreProgressBar);
        }
        /// <summary>
        /// Asks for confirmation first. RestoreSettingsAsync starts inside the callback and is not
        /// awaited, so its failures are handled only by its own catch.
        /// </summary>
        private async void OnRestoreButtonClickedAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            BaseUtilities.ShowDialogForConfirmation(MainActivity, () =>
            {
                RestoreSettingsAsync();
            }, null, Resource.String.message_restore_launcher_data, Resource.String.message_are_you_sure_restore);
        }
        private async Task RestoreSettingsAsync()
        {
            try
            {
                restoreLauncherSettingsButton.Enabled = false;
                backupLauncherSettingsButton.Enabled = false;
                string directoryLocation = string.Empty;
                if (!isDisposed)
                {
                    directoryLocation = await MainActivity.MemoryService.GetLauncherBackupPathAsync(GetCancellationToken(), false);
                }
                if (!isDisposed)
                {
                    // Both disposal flags are set only after the path lookup succeeds and just
                    // before the restore starts.
                    MainActivity.AppServiceNeedsDisposingBeforeRestart = true;
                    MainActivity.IconPackServiceNeedsDisposingBeforeRestart = true;
                    await MainActivity.LocalStorageService.RestoreSettingsAsync(GetCancellationToken(), directoryLocation, RestoreProgressHander);
                }
            }
            catch
            {
                BaseUtilities.ShowToast(MainActivity, Resource.String.message_restore_failed);
            }
            finally
            {
                if (!isDisposed)
                {
                    restoreLauncherSettingsButton.Enabled = true;
                    backupLauncherSettingsButton.Enabled = true;
                }
            }
        }
        private async void OnResetButtonClickedAsync(object sender, EventArgs e)
        {
            // Unlike backup and restore, no press effect runs here, and the confirmation dialog
            // opens right away.
            await Task.Delay(0);
            BaseUtilities.ShowDialogForConfirmation(MainActivity, () => 
            {
                // The flags and the reset apply only when the user confirms in the dialog.
                MainActivity.AppServiceNeedsDisposingBeforeRestart = true;
                MainActivity.IconPackServiceNeedsDisposingBeforeRestart = true;
                MainActivity.LocalStorageService.ResetSettings();
            }, null, Resource.String.message_restore_default_settings, Resource.String.message_are_you_sure_reset);
        }
        public override void OnViewClosed()
        {
            Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            // Returns at once when isDisposed is already true, so a second call does no more
            // cleanup.
            if (isDisposed) return;
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                BaseUtilities.RemoveButtonHandlers(backupLauncherSettingsButton, OnBackupButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(restoreLauncherSettingsButton, OnRestoreButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(resetLauncherSettingsButton, OnResetButtonClickedAsync);
                // Every switch handler is detached before the controls below are disposed.
                useOneDriveForBackupAndRestoreSwitch.CheckedChange -= UseOneDriveForBackupAndRestoreSwitch_CheckedChange;
                disableAnimationsSwitch.CheckedChange -= DisableAnimationsSwitch_CheckedChange;
                makeMeAdminSwitch.CheckedChange -= MakeMeAdminSwitch_CheckedChange;
                freezeLayoutSwitch.CheckedChange -= FreezeLayoutSwitch_CheckedChange;

                backupLauncherSettingsButton?.Dispose();
                restoreLauncherSettingsButton?.Dispose();
                resetLauncherSettingsButton?.Dispose();
                makeMeAdminSwitch?.Dispose();
                useOneDriveForBackupAndRestoreSwitch?.Dispose();
                freezeLayoutSwitch?.Dispose();
                disableAnimationsSwitch?.Dispose();
                // Two keyboard setting controls from the layout have no fields, so they are found
                // by id and disposed here as well.
                FindViewById<KeyboardSettingControl>(Resource.Id.keyboardLauncherSettings)?.Dispose();
                FindViewById<KeyboardSettingControl>(Resource.Id.keyboardAppearanceSettings)?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }
    }
}
