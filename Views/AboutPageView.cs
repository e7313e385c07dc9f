/*
 * Shows the launcher's About page: a version line, a device identifier, and six buttons that open
 * the store review page, a share sheet, the help window, two community pages and an uninstall
 * flow. Initialize looks up each control, colours the link buttons and wires each button through
 * ConfigureAsyncButtonHandlers. It also subscribes to the keyboard service's Ctrl+H event, so the
 * help window can be opened without a tap. WinXSettingsChanged restyles the header and content
 * panels when settings change, and Dispose undoes each handler and subscription made in Initialize
 * before disposing the controls.
 */
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using static Com.TalmeRex.Launcher.WinX.Utility.BaseUtilities;
using static Com.TalmeRex.Launcher.WinX.Utility.ThemeUtilities;
using View = Android.Views.View;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class AboutPageView : DynamicViewLayoutBase
    {
        /// <summary>
        /// Log tag used by every message from this view; the shared prefix lets the launcher's logs
        /// be filtered together.
        /// </summary>
        private readonly static string TAG = "TalmeRexWinX_" + nameof(AboutPageView);

        /// <summary>
        /// Controls are kept in fields rather than looked up again, so Dispose can detach the same
        /// handlers from the same instances and then dispose them.
        /// </summary>
        private KeyboardSettingControl reviewButton;
        private KeyboardSettingControl shareLauncherButton;
        private KeyboardSettingControl helpButton;
        private KeyboardSettingControl redditButton;
        private KeyboardSettingControl deviceIdentifierTextView;
        private KeyboardSettingControl facebookButton;
        private KeyboardSettingControl uninstallLauncherButton;

        /// <summary>
        /// The constructors only forward to the base class; all view lookup and wiring happens in
        /// Initialize.
        /// </summary>
        public AboutPageView(Android.Content.Context context) : base(context)
        {
        }

        public AboutPageView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AboutPageView(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java object; it adds no state
        /// here.
        /// </summary>
        protected AboutPageView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int RecurringIntervalInMilliSeconds => 0; //No need to schedule recurring work.

        protected override void Initialize()
        {
            Log.Info(TAG, $"Inside {nameof(Initialize)}");
            // Base initialization runs before any lookup or any read of MainActivityBase below.
            base.Initialize();
            reviewButton = FindViewById<KeyboardSettingControl>(Resource.Id.reviewAppButton);
            reviewButton.TextColor = MainActivityBase.DeviceConstants.HyperLinkColor;
            ConfigureAsyncButtonHandlers(reviewButton, OnReviewButtonClick);

            // Builds the suffix from code version, device size and culture name, giving a shape
            // like "<version>:<size> (en-US)" for a culture named en-US; string.Format then
            // inserts it at the app_name_version resource's placeholder.
            string appIdentifier = $"{GetLauncherCodeVersion(MainActivityBase)}:{MainActivityBase.DeviceConstants.DeviceSize} ({MainActivityBase.CurrentCulture.Name})";
            string versionText = string.Format(MainActivityBase.GetString(Resource.String.app_name_version), appIdentifier);
            TextView appName = FindViewById<TextView>(Resource.Id.appName);
            appName.Text = versionText;

            deviceIdentifierTextView = FindViewById<KeyboardSettingControl>(Resource.Id.deviceIdentifierTextView);

            // Joins the numeric SDK level and the stored device identifier with a hyphen, so an
            // API 33 device shows "33-" followed by the identifier, formatted into the
            // DeviceIdentifier resource.
            deviceIdentifierTextView.Description = string.Format(MainActivityBase.GetString(Resource.String.DeviceIdentifier), ((int)Build.VERSION.SdkInt) + "-" + MainActivityBase.LocalStorageService.GetDeviceIdentifer());

            shareLauncherButton = FindViewById<KeyboardSettingControl>(Resource.Id.shareLauncherButton);
            ConfigureAsyncButtonHandlers(shareLauncherButton, OnShareButtonClick);

            helpButton = FindViewById<KeyboardSettingControl>(Resource.Id.helpButton);
            ConfigureAsyncButtonHandlers(helpButton, OnHelpButtonClickAsync);

            uninstallLauncherButton = FindViewById<KeyboardSettingControl>(Resource.Id.uninstallLauncherButton);
            ConfigureAsyncButtonHandlers(uninstallLauncherButton, OnUninstallLauncherButtonClickAsync);

            // Paired with the unsubscription in Dispose; without that, the keyboard service would
            // keep this view reachable and keep calling it after disposal.
            MainActivityBase.KeyboardService.CtrlHClicked += KeyboardService_CtrlHClicked;
            // The community link buttons are wired in a separate method; Dispose detaches them
            // together with the other buttons.
            InitializeExternalLinks();
        }

        private void InitializeExternalLinks()
        {
            redditButton = FindViewById<KeyboardSettingControl>(Resource.Id.redditButton);
            facebookButton = FindViewById<KeyboardSettingControl>(Resource.Id.facebookButton);

            redditButton.TextColor = MainActivityBase.DeviceConstants.HyperLinkColor;
            facebookButton.TextColor = MainActivityBase.DeviceConstants.HyperLinkColor;

            ConfigureAsyncButtonHandlers(redditButton, OnRedditButtonClick);
            ConfigureAsyncButtonHandlers(facebookButton, OnFacebookButtonClick);
        }

        /// <summary>
        /// Awaits the press animation before opening the community page in the browser, so the
        /// feedback plays before the browser takes over.
        /// </summary>
        private async void OnRedditButtonClick(object sender, EventArgs e)
        {
            View button = (View)sender;
            await button.ShowPressEffectAsync();
            await MainActivityBase.OpenBrowserAsync("https://www.reddit.com/r/WinXLauncherCommunity/");
        }

        /// <summary>
        /// Passes a null sender, which OnHelpButtonClickAsync checks, so the press effect that
        /// needs a real view is skipped.
        /// </summary>
        private void KeyboardService_CtrlHClicked(object sender, EventArgs e)
        {
            //Launch Help Center.
            OnHelpButtonClickAsync(null, null);
        }

        private async void OnFacebookButtonClick(object sender, EventArgs e)
        {
            View button = (View)sender;
            await button.ShowPressEffectAsync();
            await MainActivityBase.OpenBrowserAsync("https://www.facebook.com/groups/winxlaunchercommunity");
        }

        /// <summary>
        /// Only the press effect is awaited; UninstallLauncher is then called synchronously with
        /// the activity.
        /// </summary>
        private async void OnUninstallLauncherButtonClickAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await button.ShowPressEffectAsync();
            UninstallLauncher(MainActivityBase);
        }

        /// <summary>
        /// The whole body sits inside an empty catch, so any failure ends silently; as an async
        /// void method, it has no caller that could observe an escaping exception.
        /// </summary>
        private async void OnHelpButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                if (sender is not null)
                {
                    View button = (View)sender;
                    await button.ShowPressEffectAsync();
                }
                // Reads the activity from the static MainActivityInstance here, while the other
                // handlers use the MainActivityBase property. UpdateDynamicViewsVisibility is
                // called with null and its out value discarded before the help window is created,
                // with HelpPageWindow passed for both arguments.
                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
                mainActivity.UpdateDynamicViewsVisibility(null, out _);
                await mainActivity.WindowsManagerBase.CreateNewWindowAsync(Services.WindowsManagerBase.HelpPageWindow, Services.WindowsManagerBase.HelpPageWindow);
            }
            catch
            { }
        }

        private async void OnShareButtonClick(object sender, EventArgs e)
        {
            View button = (View)sender;
            await button.ShowPressEffectAsync();
            // The shared text is the localized message, a platform newline, and the store listing
            // address on its own line.
            string shareMessage = MainActivityBase.GetString(Resource.String.share_app_text) + System.Environment.NewLine + "https://play.google.com/store/apps/details?id=com.TalmeRex.Launcher.WinX";
            string shareTitle = MainActivityBase.GetString(Resource.String.share_app_title);
            // Share.RequestAsync from the MAUI data-transfer API opens the system share sheet with
            // this text and title.
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = shareMessage,
                Title = shareTitle
            });
        }

        /// <summary>
        /// Opens the same store listing address that the share text includes.
        /// </summary>
        private async void OnReviewButtonClick(object sender, EventArgs e)
        {
            View button = (View)sender;
            await button.ShowPressEffectAsync();
            await MainActivityBase.OpenBrowserAsync("https://play.google.com/store/apps/details?id=com.TalmeRex.Launcher.WinX");
        }

        /// <summary>
        /// There is nothing to load; Task.Delay(0) completes at once and only gives the async
        /// method something to await.
        /// </summary>
        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, $"Inside {nameof(OneTimePopulationWorkAsync)}");
            await Task.Delay(0);
        }

        /// <summary>
        /// Returns false without doing any work, matching the zero recurring interval above.
        /// </summary>
        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }

        /// <summary>
        /// In legacy Windows 10 mode, both the padding and the corner radius drop to zero;
        /// otherwise each side gets SideMargin and the panels get WideRadius.
        /// </summary>
        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.Center);
            var isLegacyMode = MainActivityBase.LauncherSettings.IsLegacyWindows10Mode;
            var sideMargin = isLegacyMode ? 0 : MainActivityBase.DeviceConstants.SideMargin;
            SetPaddingRelative(sideMargin, sideMargin, sideMargin, sideMargin);
            // Runs after the padding is set, so the margin update sees the current padding.
            UpdateMarginsBasedOnTaskbarPosition(false);
            var outerRadius = isLegacyMode ? 0 : MainActivityBase.DeviceConstants.WideRadius;
            Color outerColor = ThemeColorWithTransparency;
            // Header and content panels get identical colour, radius and outline values.
            SetRoundedViewColorAndRadius(FindViewById<LinearLayout>(Resource.Id.aboutPageHeader),
                outerColor, outerRadius, DynamicViewOutlineColor);

            SetRoundedViewColorAndRadius(FindViewById<LinearLayout>(Resource.Id.aboutPageContent), outerColor,
                outerRadius, DynamicViewOutlineColor);
        }

        #region IDisposableMembers

        /// <summary>
        /// The IsDisposed guard makes a repeated call a no-op. Handlers are removed before the
        /// controls are disposed, so no click can reach a handler of a disposed page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed) return;

            if (disposing)
            {
                Log.Debug(TAG, $"Disposing");
                RemoveButtonHandlers(reviewButton, OnReviewButtonClick);
                RemoveButtonHandlers(shareLauncherButton, OnShareButtonClick);
                RemoveButtonHandlers(helpButton, OnHelpButtonClickAsync);
                RemoveButtonHandlers(redditButton, OnRedditButtonClick);
                RemoveButtonHandlers(facebookButton, OnFacebookButtonClick);
                RemoveButtonHandlers(uninstallLauncherButton, OnUninstallLauncherButtonClickAsync);
                MainActivityBase.KeyboardService.CtrlHClicked -= KeyboardService_CtrlHClicked;
                reviewButton?.Dispose();
                uninstallLauncherButton?.Dispose();
                shareLauncherButton?.Dispose();
                helpButton?.Dispose();
                redditButton?.Dispose();
                facebookButton?.Dispose();
                deviceIdentifierTextView?.Dispose();

                // These two controls have no fields; they are looked up by id, and the
                // null-conditional calls cover a layout that lacks them.
                KeyboardSettingControl keyboardSettingControl = FindViewById<KeyboardSettingControl>(Resource.Id.toggleMouseCloseButton);
                keyboardSettingControl?.Dispose();

                KeyboardSettingControl keyboardSettingControl2 = FindViewById<KeyboardSettingControl>(Resource.Id.desktopThumbnailMouseButton);
                keyboardSettingControl2?.Dispose();
                Log.Debug(TAG, $"Disposed");
            }
            // The base dispose runs last, after this class has released what it holds, on both the
            // disposing and the finalizer paths.
            base.Dispose(disposing);
        }

        #endregion
    }
}
