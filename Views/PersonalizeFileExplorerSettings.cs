/*
 * Builds the file explorer personalization page. DrawViews inflates the layout into this vertical
 * LinearLayout, and InitializeView needs that layout because it finds each control there.
 * InitializeView seeds each control from LauncherSettings or LauncherAgnosticSettings and wires
 * handlers that write every change straight back. Most switches show the inverse of a Hide*
 * setting, so a checked switch stores false. FTP field edits are saved at once and hide the last
 * validation result; the validate button locks the FTP controls until its check ends. OneDrive
 * buttons follow whether an account is registered, and Dispose detaches the switch and button
 * handlers before releasing the Java peers.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Microsoft.Identity.Client;
using System;
using System.Threading;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Each control field below is null! until InitializeView assigns it. Any handler or helper
    /// that runs before InitializeView would dereference null.
    /// </summary>
    public class PersonalizeFileExplorerSettings : PersonalizeSettingsBase
    {
        public PersonalizeFileExplorerSettings(Context context) : base(context)
        {
        }

        public PersonalizeFileExplorerSettings(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PersonalizeFileExplorerSettings(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Constructor the Android binding uses when it wraps a Java object that already exists,
        /// taking the handle and how its ownership passes.
        /// </summary>
        protected PersonalizeFileExplorerSettings(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Calls the base drawing first and then adds this page's own layout beneath whatever the
        /// base produced.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);

            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)!;
            // Passing this as the root attaches the inflated children directly to this view. That
            // is why the plain FindViewById calls in InitializeView can find them.
            layoutInflater.Inflate(Resource.Layout.personalize_file_explorer_settings, this);

            // Fills the parent in both directions; the children stack top to bottom.
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Order matters here. The three FTP edit controls are assigned before
        /// UpdateFTPControlsVisibility, which sets their edit mode. validationResultIcon is
        /// assigned before UpdateFtpAccountsView and the FTP callbacks, which hide it.
        /// </summary>
        protected override void InitializeView()
        {
            Log.Info(TAG, $"Inside InitializeView");

            // Only the lookup happens here. Its Checked value and handler are set further down,
            // but still before the handler is attached.
            useSystemViewerForMediaFiles = FindViewById<IconizedSwitch>(Resource.Id.useSystemMediaViewSwitch)!;

            showFtpDriveSwitch = FindViewById<IconizedSwitch>(Resource.Id.showFtpDriveSwitch)!;
            // Checked is set before CheckedChange is subscribed, so seeding the switch does not
            // write the same value back to settings. The switches below follow the same order.
            showFtpDriveSwitch.Checked = !LauncherSettings.HideFtpShortcut;
            showFtpDriveSwitch.CheckedChange += ShowFtpDriveSwitch_CheckedChange;

            ftpServerEditableControl = FindViewById<EditableTextControl>(Resource.Id.ftpServerName)!;
            ftpServerEditableControl.CallbackOnEditComplete = (newServerName) => FtpServerNameChangeCallBack(newServerName);

            ftpServerUsername = FindViewById<EditableTextControl>(Resource.Id.ftpUsername)!;
            ftpServerUsername.CallbackOnEditComplete = (newUsername) => FtpUsernameChangeCallBack(newUsername);

            ftpServerPassword = FindViewById<EditableTextControl>(Resource.Id.ftpPassword)!;
            ftpServerPassword.CallbackOnEditComplete = (newPassword) => FtpPasswordChangeCallBack(newPassword);

            signOutFtpAccountButton = FindViewById<IconizedButton>(Resource.Id.signoutFtpAccount)!;
            // The button gets an async press handler. Dispose removes the handler with the same
            // method group.
            signOutFtpAccountButton.ConfigureAsyncButtonHandlers(OnSignoutFtpAccountClick);

            validateFtpConnectionButton = FindViewById<IconizedButton>(Resource.Id.validateFtpConnection)!;
            validateFtpConnectionButton.ConfigureAsyncButtonHandlers(OnValidateFtpConnectionAsync);

            ftpValidationProgressBar = FindViewById<ProgressBar>(Resource.Id.ftpValidationProgressBar)!;

            validationResultIcon = FindViewById<RoundedIcon>(Resource.Id.validationResultsIcon)!;
            validationResultIcon.ConfigureAsyncButtonHandlers(OnValidationResultIconClickAsync);

            // Shows or hides the FTP section to match the stored setting, before the user touches
            // the switch.
            UpdateFTPControlsVisibility();

            // This switch and the checkbox switch map their settings directly; the other switches
            // invert a Hide* setting.
            useSystemViewerForMediaFiles.Checked = LauncherSettings.UseSystemViewerForMediaFiles;
            useSystemViewerForMediaFiles.CheckedChange += UseSystemViewerForMediaFiles_CheckedChange;

            showRibbonControlSwitch = FindViewById<IconizedSwitch>(Resource.Id.showRibbonControlSwitch)!;
            showRibbonControlSwitch.Checked = !LauncherSettings.HideFileExplorerRibbon;
            showRibbonControlSwitch.CheckedChange += ShowRibbonControlSwitch_CheckedChange;

            showFilesHeaderSwitch = FindViewById<IconizedSwitch>(Resource.Id.showFilesHeaderSwitch)!;
            showFilesHeaderSwitch.Checked = !LauncherSettings.HideFileListHeader;
            showFilesHeaderSwitch.CheckedChange += ShowFilesHeaderSwitch_CheckedChange;

            showFilesFooterSwitch = FindViewById<IconizedSwitch>(Resource.Id.showFilesFooterSwitch)!;
            showFilesFooterSwitch.Checked = !LauncherSettings.HideFilesFooter;
            showFilesFooterSwitch.CheckedChange += ShowFilesFooterSwitch_CheckedChange;

            showOneDriveShortcutSwitch = FindViewById<IconizedSwitch>(Resource.Id.showOneDriveShortcutSwitch)!;
            showOneDriveShortcutSwitch.Checked = !LauncherSettings.HideOneDriveShortcut;
            showOneDriveShortcutSwitch.CheckedChange += ShowOneDriveShortcutSwitch_CheckedChange;

            showCheckboxesSwitch = FindViewById<IconizedSwitch>(Resource.Id.showCheckboxesInFileExplorerSwitch)!;
            showCheckboxesSwitch.Checked = LauncherSettings.ShowFileExploreCheckBoxes;
            showCheckboxesSwitch.CheckedChange += ShowCheckboxesSwitch_CheckedChange;

            showAudioShortcutSwitch = FindViewById<IconizedSwitch>(Resource.Id.showAudioShortcutSwitch)!;
            showAudioShortcutSwitch.Checked = !LauncherSettings.HideAudioShortcut;
            showAudioShortcutSwitch.CheckedChange += ShowAudioShortcutSwitch_CheckedChange;

            showImagesShortcutSwitch = FindViewById<IconizedSwitch>(Resource.Id.showImagesShortcutSwitch)!;
            showImagesShortcutSwitch.Checked = !LauncherSettings.HidePicturesShortcut;
            showImagesShortcutSwitch.CheckedChange += ShowImagesShortcutSwitch_CheckedChange;

            showVideoShortcutSwitch = FindViewById<IconizedSwitch>(Resource.Id.showVideoShortcutSwitch)!;
            showVideoShortcutSwitch.Checked = !LauncherSettings.HideVideoShortcut;
            showVideoShortcutSwitch.CheckedChange += ShowVideoShortcutSwitch_CheckedChange;

            showDocumentsShortcutSwitch = FindViewById<IconizedSwitch>(Resource.Id.showDocumentsShortcutSwitch)!;
            showDocumentsShortcutSwitch.Checked = !LauncherSettings.HideDocumentsShortcut;
            showDocumentsShortcutSwitch.CheckedChange += ShowDocumentsShortcutSwitch_CheckedChange;

            showDownloadsShortcutSwitch = FindViewById<IconizedSwitch>(Resource.Id.showDownloadsShortcutSwitch)!;
            showDownloadsShortcutSwitch.Checked = !LauncherSettings.HideDownloadsShortcut;
            showDownloadsShortcutSwitch.CheckedChange += ShowDownloadsShortcutSwitch_CheckedChange;

            registerNewOneDriveAccount = FindViewById<IconizedButton>(Resource.Id.registerOneDriveAccount)!;
            registerNewOneDriveAccount.ConfigureAsyncButtonHandlers(OnRegisterNewOneDriveAccountClickAsync);

            signOutOneDriveAccount = FindViewById<IconizedButton>(Resource.Id.signoutOneDriveAccount)!;
            signOutOneDriveAccount.ConfigureAsyncButtonHandlers(OnSignoutOneDriveAccountClickAsync);

            // Seeds the column count control with its bounds, its default and the stored count.
            InitializeGridViewColumnCountSettings();

            // Fills the FTP fields from stored values and hides any validation result.
            UpdateFtpAccountsView();

            // The returned task is discarded, so InitializeView returns before the OneDrive lookup
            // ends. The isDisposed checks in that method cover a page that closes meanwhile.
            _ = InitializeOneDriveAccountsListAsync();
        }

        private bool FtpServerNameChangeCallBack(string newServerName)
        {
            // Lowercasing before StartsWith makes the scheme check match any letter case.
            newServerName = newServerName.ToLower().Trim();
            if (newServerName.StartsWith("ftp://"))
            {
                newServerName = newServerName.Replace("ftp://", string.Empty);
            }

            // Any FTP change hides the last result below, because that result no longer matches
            // the saved settings.
            MainActivity.LauncherAgnosticSettings.UpdateFtpHostNameSetting(newServerName);

            // On change of any FTP Properties, hide the validation results button
            validationResultIcon.Visibility = ViewStates.Gone;

            return true;
        }

        private bool FtpUsernameChangeCallBack(string newUsername)
        {
            // Only trimmed, not lowercased, so the username keeps its letter case.
            newUsername = newUsername.Trim();
            MainActivity.LauncherAgnosticSettings.UpdateFtpUserNameSetting(newUsername);

            // On change of any FTP Properties, hide the validation results button
            validationResultIcon.Visibility = ViewStates.Gone;

            return true;
        }

        private bool FtpPasswordChangeCallBack(string newPassword)
        {
            // Stored exactly as typed, with no trim, so leading and trailing spaces stay part of
            // the password.
            MainActivity.LauncherAgnosticSettings.UpdateFtpPasswordSetting(newPassword);

            // On change of any FTP Properties, hide the validation results button
            validationResultIcon.Visibility = ViewStates.Gone;

            return true;
        }

        private void ShowFtpDriveSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The setting must be written first, because UpdateFTPControlsVisibility reads it back
            // rather than reading the switch.
            LauncherSettings.UpdateHideFtpShortcutSetting(!showFtpDriveSwitch.Checked);
            UpdateFTPControlsVisibility();
        }

        /// <summary>
        /// Hides the whole ftpSettings section when HideFtpShortcut is true and shows it otherwise.
        /// Each time it runs, it also takes all three FTP fields out of edit mode, whichever way
        /// the section turns.
        /// </summary>
        private void UpdateFTPControlsVisibility()
        {
            LinearLayout ftpSettingsLayout = FindViewById<LinearLayout>(Resource.Id.ftpSettings)!;
            // isSwitchChecked holds HideFtpShortcut, which is true when the FTP switch is off. A
            // true value therefore hides the section.
            bool isSwitchChecked = MainActivity!.LauncherSettings.HideFtpShortcut;
            ftpSettingsLayout.Visibility = isSwitchChecked ? ViewStates.Gone : ViewStates.Visible;

            ftpServerEditableControl.InEditMode = false;
            ftpServerUsername.InEditMode = false;
            ftpServerPassword.InEditMode = false;
        }

        private void InitializeGridViewColumnCountSettings()
        {
            gridViewColumnCountChangeControl = FindViewById<CountChangeControl>(Resource.Id.gridViewColumnCountChangeControl)!;
            // The two constants bound the count, the third is its default, and the stored count is
            // the starting value. Every change is passed to GridViewColumnCountChangeCallback.
            gridViewColumnCountChangeControl.Initialize(BaseConstants.DefaultGridViewColumnCountMinValue, BaseConstants.DefaultGridViewColumnCountMaxValue, BaseConstants.DefaultGridViewColumnCountValue, LauncherSettings.FileExplorerGridViewColumnCount, (newSize) => GridViewColumnCountChangeCallback(newSize));
        }

        private bool GridViewColumnCountChangeCallback(int newSize)
        {
            // Saves the new count as given and always returns true.
            LauncherSettings.SetFileExplorerGridViewColumnCountSetting(newSize);
            return true;
        }

        /// <summary>
        /// This handler and the other Show* handlers below store the inverse of their switch in the
        /// matching Hide* setting. Turning a shortcut on therefore saves Hide = false.
        /// </summary>
        private void ShowDownloadsShortcutSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideDownloadsShortcutSetting(!showDownloadsShortcutSwitch.Checked);
        }

        private void ShowDocumentsShortcutSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideDocumentsShortcutSetting(!showDocumentsShortcutSwitch.Checked);
        }

        private void ShowVideoShortcutSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideVideoShortcutSetting(!showVideoShortcutSwitch.Checked);
        }

        private void ShowImagesShortcutSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHidePicturesShortcutSetting(!showImagesShortcutSwitch.Checked);
        }

        private void ShowAudioShortcutSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideAudioShortcutSetting(!showAudioShortcutSwitch.Checked);
        }

        private void ShowCheckboxesSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Stored as is, so checked means checkboxes are shown.
            LauncherSettings.UpdateShowFileExploreCheckBoxesSetting(showCheckboxesSwitch.Checked);
        }

        private void ShowOneDriveShortcutSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideOneDriveShortcutSetting(!showOneDriveShortcutSwitch.Checked);
        }

        private void ShowFilesFooterSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideFilesFooterSetting(!showFilesFooterSwitch.Checked);
        }

        private void ShowFilesHeaderSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideFileListHeaderSetting(!showFilesHeaderSwitch.Checked);
        }

        private void ShowRibbonControlSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateHideFileExplorerRibbonSetting(!showRibbonControlSwitch.Checked);
        }

        private void UseSystemViewerForMediaFiles_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateUseSystemViewerForMediaFilesSetting(useSystemViewerForMediaFiles.Checked);
        }

        /// <summary>
        /// Waits for the press effect, then runs the OneDrive sign-in. The account list is reloaded
        /// afterwards, so the buttons switch over once an account exists.
        /// </summary>
        private async void OnRegisterNewOneDriveAccountClickAsync(object? sender, EventArgs e)
        {
            View button = (View)sender!;
            await button.ShowPressEffectAsync();

            // Begin Auth
            await MainActivity.OneDriveService.GetTokenForUserAsync();
            await InitializeOneDriveAccountsListAsync();
        }

        /// <summary>
        /// Signs the OneDrive user out, then reloads the list, which clears the account row and
        /// shows the register button again.
        /// </summary>
        private async void OnSignoutOneDriveAccountClickAsync(object? sender, EventArgs e)
        {
            View button = (View)sender!;
            await button.ShowPressEffectAsync();

            // remove cached user and token
            await MainActivity.OneDriveService.SignOutUserAsync();
            await InitializeOneDriveAccountsListAsync();
        }

        private void OnSignoutFtpAccountClick(object? sender, EventArgs e)
        {
            // The sign-out and field refresh run only inside the confirm callback; the second
            // argument is null. The refresh reloads the fields from LauncherAgnosticSettings, so
            // they show whatever SignOutUser left stored.
            MainActivity.ShowDialogForConfirmation(() =>
            {
                MainActivity.FTPService.SignOutUser();
                UpdateFtpAccountsView();
            },
            null,
            Resource.String.fileExplorer_ftpDrive,
            Resource.String.fileExplorer_logoutConfirmationMessage);
        }

        /// <summary>
        /// Does nothing until a validation run has set a message, including the null the field
        /// starts with. Otherwise it shows that message in a dialog under the FTP drive title, with
        /// no callbacks.
        /// </summary>
        private async void OnValidationResultIconClickAsync(object? sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ftpValidationMessage))
            {
                View button = (View)sender!;
                await button!.ShowPressEffectAsync();

                MainActivity.ShowDialogForConfirmation(null,
                null,
                Resource.String.fileExplorer_ftpDrive,
                -1,
                0,
                -1,
                ftpValidationMessage);
            }
        }

        /// <summary>
        /// Runs one FTP connection check and shows its outcome. The press effect comes first, then
        /// the controls lock and the progress bar shows. The result icon, colour and message are
        /// set from the outcome, and the controls unlock again in finally.
        /// </summary>
        private async void OnValidateFtpConnectionAsync(object? sender, EventArgs e)
        {
            View button = (View)sender!;
            await button.ShowPressEffectAsync();

            // Starting icon and colour; the try and catch branches below replace them.
            int validationIconResource = Resource.String.icon_rocket;

            // Reset the message here
            ftpValidationMessage = string.Empty;

            // Toggle Visibility of progress bar, while removing validations icon same time
            validateFtpConnectionButton.Enabled = false;
            // Locking the fields and the sign-out button keeps the stored FTP settings fixed while
            // the check runs. The finally block re-enables the same five controls.
            ftpServerEditableControl.Enabled = false;
            ftpServerUsername.Enabled = false;
            ftpServerPassword.Enabled = false;
            signOutFtpAccountButton.Enabled = false;

            var validationIconColor = Color.Gray;

            ftpValidationProgressBar.Visibility = ViewStates.Visible;
            // The spinner replaces the result icon until the check ends.
            validationResultIcon.Visibility = ViewStates.Gone;

            // The token comes from the base class and is passed to the check.
            CancellationToken cancellationToken = GetCancellationToken();

            try
            {
                await MainActivity.FTPService.ValidateFtpConnectionAsync(false, cancellationToken);
                // Success shows a dark green check mark and the localized success message.
                validationIconResource = Resource.String.icon_checkMark;
                validationIconColor = Color.DarkGreen;
                ftpValidationMessage = MainActivity.GetString(Resource.String.fileExplorer_ftpValidationSuccessMessage);
            }
            catch (Exception ex)
            {
                // Every exception lands here, including cancellation, since its exception type
                // derives from Exception. The red dismiss icon shows, and the exception's own
                // message becomes the dialog text.
                validationIconResource = Resource.String.icon_dismiss;
                validationIconColor = Color.Red;
                ftpValidationMessage = ex.Message;
            }
            finally
            {
                // The check can end after the page has been disposed. The disposed Java views are
                // then left alone, and only the message field is updated.
                if (!isDisposed)
                {
                    validateFtpConnectionButton.Enabled = true;
                    ftpServerEditableControl.Enabled = true;
                    ftpServerUsername.Enabled = true;
                    ftpServerPassword.Enabled = true;
                    signOutFtpAccountButton.Enabled = true;

                    ftpValidationProgressBar.Visibility = ViewStates.Gone;
                    // ButtonIcon takes text, so the chosen icon resource is read as a string.
                    validationResultIcon.ButtonIcon = MainActivity.GetString(validationIconResource);
                    validationResultIcon.ButtonColor = validationIconColor;
                    validationResultIcon.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Copies the stored FTP host, username and password into the three fields. InitializeView
        /// calls it, and so does the FTP sign-out confirmation, which reloads the fields.
        /// </summary>
        private void UpdateFtpAccountsView()
        {
            LauncherAgnosticSettings settings = MainActivity.LauncherAgnosticSettings;
            ftpServerEditableControl.CurrentValue = settings.FtpHostName;
            ftpServerUsername.CurrentValue = settings.FtpUsername;
            ftpServerPassword.CurrentValue = settings.FtpPassword;

            // Hide the result. Its only keyed in properly in LauncherAgnostic Settings.
            validationResultIcon.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Checks isDisposed before and after the await, because the lookup may finish after the
        /// page has closed. Without the second check, FindViewById and the button fields would be
        /// used on a disposed view.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeOneDriveAccountsListAsync()
        {
            if (isDisposed)
            {
                return;
            }

            // A null result means no account is registered and leads to the else branch.
            IAccount account = await MainActivity.OneDriveService.GetRegisteredOneDriveAccountAsync();

            if (isDisposed)
            {
                return;
            }

            if (account != null)
            {
                LinearLayout registeredOnedriveAccountsLayout = FindViewById<LinearLayout>(Resource.Id.registeredOneDriveAccounts)!;
                // Clearing before adding replaces the row instead of appending. Repeated calls,
                // such as after sign-in, never show duplicate rows.
                registeredOnedriveAccountsLayout.RemoveAllViews();

                CreateViewAndAddToLayout(account, registeredOnedriveAccountsLayout);

                // By default only 1 is supported by MSAL client
                registerNewOneDriveAccount.Visibility = ViewStates.Gone;
                signOutOneDriveAccount.Visibility = ViewStates.Visible;
            }
            else
            {
                // With no account, the list is emptied, registering is offered and sign-out is
                // hidden.
                FindViewById<LinearLayout>(Resource.Id.registeredOneDriveAccounts)!.RemoveAllViews();
                registerNewOneDriveAccount.Visibility = ViewStates.Visible;
                signOutOneDriveAccount.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Builds one row with the account's username and the OneDrive glyph, then adds it to the
        /// container. The row is kept in oneDriveAccountView so Dispose can release it. Each call
        /// overwrites that field, so only the latest row is held.
        /// </summary>
        private void CreateViewAndAddToLayout(IAccount oneDriveAccount, LinearLayout oneDriveAccountContainer)
        {
            oneDriveAccountView = new KeyboardSettingControl(MainActivity!)
            {
                Description = oneDriveAccount.Username,
                ShortcutIcon = MainActivity!.GetString(Resource.String.icon_onedrive)!,
            };

            oneDriveAccountContainer.AddView(oneDriveAccountView);
        }

        /// <summary>
        /// The isDisposed check makes a second call do nothing. With disposing true, all handlers
        /// are removed before the wrappers are disposed, so no handler fires on a released control.
        /// The base runs last, after the fields are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // The same method groups given to ConfigureAsyncButtonHandlers are passed here, so
                // the removal matches the handler that was added.
                registerNewOneDriveAccount.RemoveButtonHandlers(OnRegisterNewOneDriveAccountClickAsync);

                signOutOneDriveAccount.RemoveButtonHandlers(OnSignoutOneDriveAccountClickAsync);

                signOutFtpAccountButton.RemoveButtonHandlers(OnSignoutFtpAccountClick);

                validateFtpConnectionButton.RemoveButtonHandlers(OnValidateFtpConnectionAsync);

                validationResultIcon.RemoveButtonHandlers(OnValidationResultIconClickAsync);

                // Each CheckedChange subscription made in InitializeView is undone here.
                useSystemViewerForMediaFiles.CheckedChange -= UseSystemViewerForMediaFiles_CheckedChange;
                showRibbonControlSwitch.CheckedChange -= ShowRibbonControlSwitch_CheckedChange;
                showFilesHeaderSwitch.CheckedChange -= ShowFilesHeaderSwitch_CheckedChange;
                showFilesFooterSwitch.CheckedChange -= ShowFilesFooterSwitch_CheckedChange;
                showOneDriveShortcutSwitch.CheckedChange -= ShowOneDriveShortcutSwitch_CheckedChange;
                showCheckboxesSwitch.CheckedChange -= ShowCheckboxesSwitch_CheckedChange;
                showAudioShortcutSwitch.CheckedChange -= ShowAudioShortcutSwitch_CheckedChange;
                showImagesShortcutSwitch.CheckedChange -= ShowImagesShortcutSwitch_CheckedChange;
                showVideoShortcutSwitch.CheckedChange -= ShowVideoShortcutSwitch_CheckedChange;
                showDocumentsShortcutSwitch.CheckedChange -= ShowDocumentsShortcutSwitch_CheckedChange;
                showDownloadsShortcutSwitch.CheckedChange -= ShowDownloadsShortcutSwitch_CheckedChange;
                showFtpDriveSwitch.CheckedChange -= ShowFtpDriveSwitch_CheckedChange;

                ((Java.Lang.Object)showFtpDriveSwitch)?.Dispose();
                ((Java.Lang.Object)validationResultIcon)?.Dispose();
                ((Java.Lang.Object)gridViewColumnCountChangeControl)?.Dispose();
                ((Java.Lang.Object)registerNewOneDriveAccount)?.Dispose();
                ((Java.Lang.Object)signOutOneDriveAccount)?.Dispose();
                ((Java.Lang.Object)signOutFtpAccountButton)?.Dispose();
                ((Java.Lang.Object)ftpValidationProgressBar)?.Dispose();
                ((Java.Lang.Object)validateFtpConnectionButton)?.Dispose();
                ((Java.Lang.Object)useSystemViewerForMediaFiles)?.Dispose();
                ((Java.Lang.Object)showRibbonControlSwitch)?.Dispose();
                ((Java.Lang.Object)showFilesHeaderSwitch)?.Dispose();
                ((Java.Lang.Object)showFilesFooterSwitch)?.Dispose();
                ((Java.Lang.Object)showOneDriveShortcutSwitch)?.Dispose();
                ((Java.Lang.Object)showCheckboxesSwitch)?.Dispose();
                ((Java.Lang.Object)showAudioShortcutSwitch)?.Dispose();
                ((Java.Lang.Object)showImagesShortcutSwitch)?.Dispose();
                ((Java.Lang.Object)showVideoShortcutSwitch)?.Dispose();
                ((Java.Lang.Object)showDocumentsShortcutSwitch)?.Dispose();
                ((Java.Lang.Object)showDownloadsShortcutSwitch)?.Dispose();
                ((Java.Lang.Object)oneDriveAccountView)?.Dispose();
                ((Java.Lang.Object)ftpServerEditableControl)?.Dispose();
                ((Java.Lang.Object)ftpServerUsername)?.Dispose();
                ((Java.Lang.Object)ftpServerPassword)?.Dispose();
                ((Java.Lang.Object)FindViewById<KeyboardSettingControl>(Resource.Id.winGAllSettingsShortcut)!).Dispose();

                Log.Debug(TAG, "Disposed");
            }

            // Runs on both paths, also when disposing is false and the handler cleanup was
            // skipped.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Closing the page disposes it: the base Dispose() goes through the standard pattern into
        /// the Dispose(bool) override above.
        /// </summary>
        public override void OnViewClosed()
        {
            base.Dispose();
        }

        private IconizedButton registerNewOneDriveAccount = null!;

        private IconizedButton signOutOneDriveAccount = null!;

        private IconizedSwitch useSystemViewerForMediaFiles = null!;

        private IconizedSwitch showFtpDriveSwitch = null!;

        private IconizedSwitch showRibbonControlSwitch = null!;

        private IconizedSwitch showFilesHeaderSwitch = null!;

        private IconizedSwitch showFilesFooterSwitch = null!;

        private IconizedSwitch showOneDriveShortcutSwitch = null!;

        private IconizedSwitch showCheckboxesSwitch = null!;

        private IconizedSwitch showAudioShortcutSwitch = null!;

        private IconizedSwitch showImagesShortcutSwitch = null!;

        private IconizedSwitch showVideoShortcutSwitch = null!;

        private IconizedSwitch showDocumentsShortcutSwitch = null!;

        private IconizedSwitch showDownloadsShortcutSwitch = null!;

        /// <summary>
        /// Holds only the most recently created account row.
        /// </summary>
        private KeyboardSettingControl oneDriveAccountView = null!;

        private EditableTextControl ftpServerUsername = null!;

        private EditableTextControl ftpServerPassword = null!;

        private ProgressBar ftpValidationProgressBar = null!;

        /// <summary>
        /// Hidden whenever an FTP field changes or the fields are reloaded, and shown again at the
        /// end of a validation run on a live page.
        /// </summary>
        private RoundedIcon validationResultIcon = null!;

        private EditableTextControl ftpServerEditableControl = null!;

        private IconizedButton signOutFtpAccountButton = null!;

        private IconizedButton validateFtpConnectionButton = null!;

        /// <summary>
        /// Null until the first validation run, then the success text or the exception message. The
        /// result icon's click handler treats null and empty alike.
        /// </summary>
        private string ftpValidationMessage = null!;

        private CountChangeControl gridViewColumnCountChangeControl = null!;

        /// <summary>
        /// Prefix for this class's log entries.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + nameof(PersonalizeFileExplorerSettings);
    }
}
