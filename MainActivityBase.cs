/*
 * Base activity for the launcher that builds, shares and tears down its services. OnCreate sets a
 * static instance pointer, the culture and the exception handler, then creates settings and device
 * services before base.OnCreate. Subclasses finish setup through
 * InitializeServicesOnBackgroundThread, InitializeStaticServices and OnCreateOnUIThread. App and
 * icon-pack services live in static dictionaries keyed by DeviceConstants.DeviceSize, so they
 * outlive Recreate. Per-size flags decide whether DisposeAllServices destroys those services or
 * only unhooks their events. Lifecycle, key presses, activity results and system UI changes are
 * forwarded to services or exposed as events.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content.Res;
using Com.TalmeRex.Launcher.WinX.Api.Services;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Widgets;
using Java.Lang;
using Java.Util;
using Microsoft.Identity.Client;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using Application = Android.App.Application;
using ApplicationInfo = Android.Content.PM.ApplicationInfo;
using Environment = System.Environment;
using File = Java.IO.File;

namespace Com.TalmeRex.Launcher.WinX
{
    public abstract class MainActivityBase : AppCompatActivity
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(MainActivityBase);

        /// <summary>
        /// Static pointer to the newest instance. Every OnCreate overwrites it, and nothing here
        /// clears it on destroy.
        /// </summary>
        public static MainActivityBase MainActivityInstance { get; private set; }

        public MainActivityBase() { }

        protected MainActivityBase(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Becomes true at the end of OnDestroy and is never reset on this instance.
        /// </summary>
        protected bool isDestroyed = false;

        protected ExceptionHandler UnhandledExceptionHandler;

        /// <summary>
        /// Kept so OnDestroy can unsubscribe from the same decor view that OnCreate subscribed to.
        /// </summary>
        private View decorView;

        /// <summary>
        /// Static, so cached services survive Recreate. Keyed by DeviceConstants.DeviceSize, so
        /// each screen size keeps its own instance.
        /// </summary>
        protected readonly static Dictionary<int, IconPackService> iconPackServiceCache = new Dictionary<int, IconPackService>();

        protected readonly static Dictionary<int, AppServiceBase> appServiceBaseCache = new Dictionary<int, AppServiceBase>();
        /// <summary>
        /// Per-size flags read by DisposeAppService and DisposeIconPackService. A missing key
        /// counts as false.
        /// </summary>
        private readonly static Dictionary<int, bool> appServiceNeedsDisposingBeforeRestart = new Dictionary<int, bool>();
        private readonly static Dictionary<int, bool> iconPackServiceNeedsDisposingBeforeRestart = new Dictionary<int, bool>();

        public bool AppServiceNeedsDisposingBeforeRestart { 
            // Reads the flag for the current size, and either no entry or false gives false. Needs
            // DeviceConstants, so it can't be used before InitializeServices or after
            // DisposeAllServices nulls it.
            protected get => appServiceNeedsDisposingBeforeRestart.TryGetValue(DeviceConstants.DeviceSize, out bool needsDisposing) && needsDisposing; 
            set => appServiceNeedsDisposingBeforeRestart[DeviceConstants.DeviceSize] = value;
        }

        public bool IconPackServiceNeedsDisposingBeforeRestart { 
            // Same lookup as AppServiceNeedsDisposingBeforeRestart, against the icon-pack flag
            // dictionary.
            protected get => iconPackServiceNeedsDisposingBeforeRestart.TryGetValue(DeviceConstants.DeviceSize, out bool needsDisposing) && needsDisposing;
            set => iconPackServiceNeedsDisposingBeforeRestart[DeviceConstants.DeviceSize] = value;
        }

        public CultureInfo CurrentCulture { get; private set; }
        public Android.Views.Animations.Animation SlideUpBottomAnimation { get; private set; }
        public Android.Views.Animations.Animation CollapseToBottomAnimation { get; private set; }
        public Android.Views.Animations.Animation SlideRightAnimation { get; private set; }
        public Android.Views.Animations.Animation SlideLeftAnimation { get; private set; }
        public Android.Views.Animations.Animation ShakeAnimation { get; private set; }
        public Android.Views.Animations.Animation CollapseToTopAnimation { get; private set; }
        public Android.Views.Animations.Animation SlideDownTopAnimation { get; private set; }
        public Android.Views.Animations.Animation CollapseToLeftAnimation { get; private set; }
        public Android.Views.Animations.Animation CollapseToRightAnimation { get; private set; }

        public OneDriveService OneDriveService { get; private set; }
        public FileExplorerService FileExplorerService { get; private set; }
        public CustomFontService CustomFontService { get; private set; }
        public DeviceConstants DeviceConstants { get; private set; }

        /// <summary>
        /// Subclasses must assign this before calling base.OnCreate, because InitializeServices
        /// dereferences it at once.
        /// </summary>
        public LocalStorageServiceBase LocalStorageService { get; protected set; }
        public LauncherSettings LauncherSettings { get; private set; }
        public RecycleBinSerializableData RecycleBinMappingData { get; private set; }
        public NotificationSerializableData NotificationDataList { get; private set; }
        public MemoryService MemoryService { get; private set; }
        public DeviceAdminService DeviceAdminService { get; private set; }
        public IBillingService BillingService { get; protected set; }

        /// <summary>
        /// Set by subclasses. OnCreateOnUIThread and DisposeAppService dereference it without a
        /// null check, while OnNewIntent uses one.
        /// </summary>
        public AppServiceBase AppService { get; protected set; }

        public NotificationSenderService NotificationSenderService { get; protected set; }

        public PermissionsManager PermissionsManager { get; private set; }
        public ContactsService ContactsService { get; private set; }
        public TelephoneService TelephoneService { get; private set; }
        public KeyboardService KeyboardService { get; private set; }


        public FTPService FTPService { get; private set; }

        public LauncherWifiService LauncherWifiService { get; private set; }

        public LauncherAudioService LauncherAudioService { get; private set; }

        public SecurityService FingerPrintService { get; private set; }

        public LauncherClipboardService LauncherClipboardService { get; private set; }

        public WindowsManagerBase WindowsManagerBase { get; protected set; }

        public IconPackService IconPackService { get; protected set; }

        public WinXWallpaperService WinXWallpaperService { get; private set; }

        public LauncherAppWidgetHost AppWidgetHost { get; private set; }

        public LauncherAgnosticSettings LauncherAgnosticSettings { get; private set; }

        public FoldingDeviceService FoldingDeviceService { get; private set; }

        protected abstract void PopulateLatestFeatureVersion();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Log.Debug(TAG, "Inside OnCreate");

            SupportActionBar?.Hide();

            // Set first, so it already points at this activity while the services below are
            // constructed.
            MainActivityInstance = this;

            SetCurrentCulture();
            SetUncaughtExceptionHandler();

            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // Runs before base.OnCreate and needs LocalStorageService already assigned by the
            // subclass.
            InitializeServices();

            base.OnCreate(savedInstanceState);

            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

            decorView = Window.DecorView;
            // Each system UI visibility change is re-raised as NavigationBarVisibilityChanged
            // until OnDestroy unsubscribes.
            decorView.SystemUiVisibilityChange += Decorview_SystemUiVisibilityChange;
        }

        private void Decorview_SystemUiVisibilityChange(object sender, View.SystemUiVisibilityChangeEventArgs e)
        {
            NavigationBarVisibilityChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Empty override without a base call, so nothing is written to the bundle and a recreated
        /// activity receives no saved state from it.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) { }

        protected virtual void InitializeStaticServices()
        {
            // $HACK: It's a hack, and a potential memory leak
            int deviceSize = DeviceConstants.DeviceSize;
            // A new IconPackService is built when this size has nothing cached or is flagged for
            // disposal, and it replaces the cache entry. The flag is not cleared here. Example:
            // first start at size 2 creates and caches one; a Recreate at size 2 without the flag
            // reuses that same instance.
            if (!iconPackServiceCache.TryGetValue(deviceSize, out IconPackService iconPackServiceInCache) || IconPackServiceNeedsDisposingBeforeRestart) {
                iconPackServiceInCache = new IconPackService();
                iconPackServiceCache[deviceSize] = iconPackServiceInCache;
            }

            IconPackService = iconPackServiceInCache;
            // A reused instance had its events unregistered in DisposeIconPackService, so events
            // are registered again on every initialization.
            IconPackService.RegisterOrUnRegisterEvents(true);
        }


        private void InitializeServices()
        {
            AppWidgetHost = new LauncherAppWidgetHost(this, Resource.Id.APPWIDGET_HOST_ID);

            // First use of LocalStorageService; the returned date is discarded.
            LocalStorageService.GetDateOfInstallInUtc();

            LauncherAgnosticSettings = LauncherAgnosticSettings.GetInstance(this.LocalStorageService);
            CustomFontService = new CustomFontService(this);
            // Must exist before anything reads DeviceSize, including the NeedsDisposing properties
            // and InitializeStaticServices.
            DeviceConstants = new DeviceConstants(this);
            LauncherSettings = LauncherSettings.GetInstance(this.LocalStorageService);
            // Both handlers are removed in DisposeAllServices before LauncherSettings is dropped.
            LauncherSettings.ShowAndroidNavigationBarSettingChanged += LauncherSettings_ShowAndroidNavigationBarSettingChanged;
            LauncherSettings.DisableAnimationsSettingChanged += LauncherSettings_DisableAnimationsSettingChanged;

            FoldingDeviceService = new FoldingDeviceService(this);
        }

        private void LauncherSettings_DisableAnimationsSettingChanged(object sender, EventArgs e)
        {
            // Reloads or drops the nine animation properties to match the new setting.
            DefineAnimations();
        }

        protected virtual void InitializeServicesOnBackgroundThread()
        {
            // Reads LauncherSettings and LocalStorageService, so this method must run after
            // InitializeServices.
            DefineAnimations();

            RecycleBinMappingData = RecycleBinSerializableData.GetInstance(this, this.LocalStorageService);

            NotificationDataList = NotificationSerializableData.GetInstance(this, this.LocalStorageService);

            OneDriveService = new OneDriveService(this);

            FileExplorerService = new FileExplorerService(this);

            MemoryService = new MemoryService(this);

            NotificationSenderService = new NotificationSenderService(this);

            PermissionsManager = new PermissionsManager(this);

            LauncherClipboardService = new LauncherClipboardService(this);

            WinXWallpaperService = new WinXWallpaperService(this);

            ContactsService = new ContactsService(this);

            LauncherWifiService = new LauncherWifiService(this);

            LauncherAudioService = new LauncherAudioService(this);

            FingerPrintService = new SecurityService(this);

            DeviceAdminService = new DeviceAdminService(this);

            KeyboardService = new KeyboardService(this);

            FTPService = new FTPService(this);

            ThemeUtilities.OnActivityCreateSetTheme(this);
        }

        protected virtual void InitializeLayouts() { }

        protected virtual void OnCreateOnUIThread()
        {
            // This was moved from OnCreate() method here, due to the 'Only the original thread that created a view hierarchy can touch its views' error that comes sometimes
            AppService.ProcessShortcutPinning(Intent);

            // Created here rather than with the other services. DisposeAllServices calls
            // TelephoneService.Dispose without a null check, so this method must run before
            // disposal.
            TelephoneService = new TelephoneService();
        }

        // The running launcher (single task) gets later pin requests here rather than at creation.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // If an intent arrives before the subclass has assigned AppService, the
            // null-conditional call skips pinning for that intent.
            AppService?.ProcessShortcutPinning(intent);
        }


        private void LauncherSettings_ShowAndroidNavigationBarSettingChanged(object sender, EventArgs e)
        {
            // Reapplies the immersive window flags so the changed navigation-bar setting takes
            // effect at once.
            FullScreenImmersive();
        }


        private void SetUncaughtExceptionHandler()
        {
            UnhandledExceptionHandler = new ExceptionHandler(this);
        }


        /// <summary>
        /// Call this method to allow the UI to fully use the entire screen in Fullscreen mode.
        /// </summary>
        public void FullScreenImmersive()
        {
            BaseUtilities.FullScreenImmersive(this, Window);
        }

        /// <summary>
        /// Marks the cached static services of every screen size as needing disposal before the next restart.
        /// </summary>
        public void AllStaticServicesNeedsDisposingBeforeRestartForAllScreens(bool disposeAppService = true, bool disposeIconPackService = true)
        {
            // Only sizes present in appServiceBaseCache are marked, and a size cached only in
            // iconPackServiceCache keeps its current flag. Example: both caches hold size 1 and
            // only the icon cache holds size 2, so only size 1 is marked.
            foreach (int screenSize in appServiceBaseCache.Keys) {
                appServiceNeedsDisposingBeforeRestart[screenSize] = disposeAppService;
                iconPackServiceNeedsDisposingBeforeRestart[screenSize] = disposeIconPackService;
            }
        }


        public void RestartLauncher()
        {
            // Recreate rebuilds the activity while the static caches remain, so any per-size flags
            // set beforehand decide whether cached services are reused.
            BaseUtilities.ResetCurrentVisibleViewId();

            Recreate();
        }

        protected void SetCurrentCulture()
        {
            try
            {
                Locale deviceLocale = BaseUtilities.DeviceLocale(this);
                string deviceLanguage = deviceLocale.ToLanguageTag(); // E.g.: in-ID
                                                                   // .NET compares and organizes culture names by the standard ISO names, which are defined as "id-ID", instead of "in-ID".
                deviceLanguage = deviceLanguage.Replace("in-", "id-");

                // Any failure, such as a tag .NET does not recognise, falls to the empty catch.
                // CurrentCulture then keeps its previous value, which is null on the first create.
                CurrentCulture = CultureInfo.CreateSpecificCulture(deviceLanguage);

                // Each calendar is constructed and immediately dropped. If one throws, the rest
                // are skipped by the empty catch, while CurrentCulture is already set.
                new ChineseLunisolarCalendar();
                new HebrewCalendar();
                new HijriCalendar();
                new JapaneseCalendar();
                new JapaneseLunisolarCalendar();
                new KoreanCalendar();
                new KoreanLunisolarCalendar();
                new PersianCalendar();
                new TaiwanCalendar();
                new TaiwanLunisolarCalendar();
                new ThaiBuddhistCalendar();
                new UmAlQuraCalendar();
            }
            catch { }
        }


        public void DefineAnimations(bool dispose = false)
        {
            // Trace: with animations enabled and dispose false, all nine are loaded and kept. With
            // animations disabled, nothing loads and all nine end null. With animations enabled
            // and dispose true, all nine load and are then disposed, ending null. Callers must
            // treat each property as possibly null.
            if (!LauncherSettings.DisableAnimations) {
                SlideUpBottomAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.slide_up);
                SlideRightAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.slide_right);
                SlideLeftAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.slide_left);
                SlideDownTopAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.slide_down_top);
                CollapseToTopAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.collapse_to_top);
                CollapseToBottomAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.collapse_to_bottom);
                CollapseToLeftAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.collapse_to_left);
                CollapseToRightAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.collapse_to_right);
                ShakeAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.shake_app);
            }
            if (LauncherSettings.DisableAnimations || dispose) {
                SlideUpBottomAnimation?.Dispose(); SlideUpBottomAnimation = null;
                SlideRightAnimation?.Dispose(); SlideRightAnimation = null;
                SlideLeftAnimation?.Dispose(); SlideLeftAnimation = null;
                SlideDownTopAnimation?.Dispose(); SlideDownTopAnimation = null;
                CollapseToTopAnimation?.Dispose(); CollapseToTopAnimation = null;
                CollapseToBottomAnimation?.Dispose(); CollapseToBottomAnimation = null;
                CollapseToLeftAnimation?.Dispose(); CollapseToLeftAnimation = null;
                CollapseToRightAnimation?.Dispose(); CollapseToRightAnimation = null;
                ShakeAnimation?.Dispose(); ShakeAnimation = null;
            }
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // KeyboardService gets the key first, and base handling runs only if it returns false.
            // Any exception, including a null KeyboardService before creation or after disposal,
            // is logged and the key is reported unhandled.
            try { return KeyboardService.OnKeyDown(keyCode, e) || base.OnKeyDown(keyCode, e); }
            catch (global::System.Exception ex)
            {
                Log.Error(TAG, $"OnKeyDown. Exception: {ex}");
            }
            return false;
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Same order and error handling as OnKeyDown.
            try { return KeyboardService.OnKeyUp(keyCode, e) || base.OnKeyUp(keyCode, e); }
            catch (global::System.Exception ex)
            {
                Log.Error(TAG, $"OnKeyUp. Exception: {ex}");
            }
            return false;
        }


        private void DisposeAppService() {
            // Flagged: the cached instance for this size is removed and disposed, and the flag is
            // cleared, so the next start builds a new one. Not flagged: the instance stays cached
            // and only its events are unregistered, ready for reuse after Recreate.
            if (AppServiceNeedsDisposingBeforeRestart) {
                int deviceSize = DeviceConstants.DeviceSize;

                if (appServiceBaseCache.TryGetValue(deviceSize, out AppServiceBase appServiceBase)) {
                    appServiceBaseCache.Remove(deviceSize);
                    appServiceBase.Dispose();
                }

                AppServiceNeedsDisposingBeforeRestart = false;
            }
            else {
                AppService.RegisterOrUnRegisterEvents(false);
            }
        }

        private void DisposeIconPackService() {
            // Same rule as DisposeAppService, applied to the icon-pack cache and flag.
            if (IconPackServiceNeedsDisposingBeforeRestart) {
                int deviceSize = DeviceConstants.DeviceSize;

                if (iconPackServiceCache.TryGetValue(deviceSize, out IconPackService iconPackServiceInCache)) {
                    iconPackServiceCache.Remove(deviceSize);
                    iconPackServiceInCache.Dispose();
                }

                IconPackServiceNeedsDisposingBeforeRestart = false;
            }
            else {
                IconPackService.RegisterOrUnRegisterEvents(false);
            }
        }

        /// <summary>
        /// Disposes views and services, essentially everything that could be causing memory leaks
        /// </summary>
        protected virtual void DisposeAllServices()
        {
            // Clearing the events drops every subscriber reference held by this activity.
            ActivityResultCalled = null;
            DoubleClickOnHomeButton = null;

            LocalStorageService = null;

            // The handlers are removed and DefineAnimations(true) runs while LauncherSettings is
            // still set, because DefineAnimations reads DisableAnimations.
            LauncherSettings.ShowAndroidNavigationBarSettingChanged -= LauncherSettings_ShowAndroidNavigationBarSettingChanged;
            LauncherSettings.DisableAnimationsSettingChanged -= LauncherSettings_DisableAnimationsSettingChanged;
            DefineAnimations(true);

            OneDriveService.Dispose();
            OneDriveService = null;

            FTPService.Dispose();
            FTPService = null;

            FileExplorerService.Dispose();
            FileExplorerService = null;

            MemoryService.Dispose();
            MemoryService = null;

            NotificationSenderService?.Dispose();
            NotificationSenderService = null;

            // Both helpers read DeviceConstants.DeviceSize, so they must run before
            // DeviceConstants is nulled below.
            DisposeAppService();
            DisposeIconPackService();
            AppServiceNeedsDisposingBeforeRestart = false;

            DeviceConstants = null;

            PermissionsManager.Dispose();
            PermissionsManager = null;

            RecycleBinMappingData = null;

            NotificationDataList = null;

            DeviceAdminService.Dispose();
            DeviceAdminService = null;

            LauncherClipboardService.Dispose();
            LauncherClipboardService = null;

            WinXWallpaperService.Dispose();
            WinXWallpaperService = null;

            ContactsService.Dispose();
            ContactsService = null;

            TelephoneService.Dispose();
            TelephoneService = null;

            LauncherWifiService.Dispose();
            LauncherWifiService = null;

            LauncherAudioService.Dispose();
            LauncherAudioService = null;

            FingerPrintService.Dispose();
            FingerPrintService = null;

            AppWidgetHost?.StopListening();
            AppWidgetHost?.Dispose();
            AppWidgetHost = null;


            FoldingDeviceService?.StopListening();
            FoldingDeviceService?.Dispose();
            FoldingDeviceService = null;

            UnhandledExceptionHandler.Dispose();
            UnhandledExceptionHandler = null;

            BillingService?.Dispose();
            BillingService = null;

            CustomFontService?.Dispose();
            CustomFontService = null;

            LauncherSettings = null;

            LauncherAgnosticSettings = null;

            LocalStorageService?.Dispose();
            LocalStorageService = null;

            KeyboardService?.Dispose();
            KeyboardService = null;
        }
        /// <summary>Disposes views and services, essentially everything that could be causing memory leaks</summary>
        protected virtual void DisposeAllViews()
        {
            // Assigned by subclasses, so it may still be null here.
            WindowsManagerBase?.Dispose();
            WindowsManagerBase = null;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Paired with the calls in OnStop, so widget and folding-device updates are received
            // only while the activity is started.
            AppWidgetHost?.StartListening();
            FoldingDeviceService?.StartListening();

            // Immersive mode is reapplied on every start, before ActivityStarted subscribers run.
            FullScreenImmersive();
            ActivityStarted?.Invoke(this, new EventArgs());
        }

        protected override void OnStop()
        {
            base.OnStop();

            AppWidgetHost?.StopListening();
            FoldingDeviceService?.StopListening();

            ActivityStopped?.Invoke(this, new EventArgs());
        }

        protected override void OnDestroy()
        {
            try
            {
                // A failure in base.OnDestroy is swallowed, so the decor view is still
                // unsubscribed and isDestroyed is still set.
                base.OnDestroy();
            }
            catch { }

            if (decorView != null)
            {
                decorView.SystemUiVisibilityChange -= Decorview_SystemUiVisibilityChange;
            }

            isDestroyed = true;
        }


        public void OnDoubleClickOnHomeButton()
        {
            // Subscribers are cleared in DisposeAllServices, after which this raises nothing.
            DoubleClickOnHomeButton?.Invoke(this, new EventArgs());
        }


        /// <summary>
        /// Helper method to handle activity results on behalf of all fragments. 
        /// They are persisted through TryStartActivityForResult(Intent intent, int requestCode, int? errorMessageResource)
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            // base.OnActivityResult is not called. The request code, result and data go unchanged
            // to every ActivityResultCalled subscriber, which can match on the request code it
            // passed to TryStartActivityForResult.
            ActivityResultCalled?.Invoke(this, new ActivityResultEventArgs(requestCode, resultCode, data));
        }

        /// <summary>
        /// Returns true once StartActivityForResult doesn't throw. On any exception it logs, shows
        /// the toast only when errorMessageResource is given, sends the benign-exception email
        /// unless sendEmailForError is false, and returns false.
        /// </summary>
        public bool TryStartActivityForResult(Intent intent, int requestCode, int? errorMessageResource = null, string additionalMessageToLog = null, bool sendEmailForError = true)
        {
            Log.Info(TAG, $"Inside {nameof(TryStartActivityForResult)}. Intent: {intent}");

            try
            {
                StartActivityForResult(intent, requestCode);
                return true;
            }
            catch (global::System.Exception ex)
            {
                Log.Error(TAG, $"{nameof(TryStartActivityForResult)}. Exception: {ex}");

                if (errorMessageResource.HasValue)
                {
                    BaseUtilities.ShowToast(this, errorMessageResource.Value, ToastLength.Long);
                }

                if (sendEmailForError)
                {
                    BaseUtilities.SendEmailForBenignException(this, ex, additionalMessageToLog);
                }
            }

            return false;
        }


        /// <summary>
        /// Start activity, checking for specific permissions and icon pack support. 
        /// </summary>
        /// <param name="intent">The intent to launch</param>
        /// <param name="errorMessageResource">The error message to show if something goes wrong</param>
        /// <returns>true if successfully started activity, false if not</returns>
        public bool TryStartActivity(Intent intent, int? errorMessageResource = null) {
            Log.Info(TAG, "Inside TryStartActivity. Intent: " + intent);

            global::System.Exception exceptionReported = null;
            try {
                // A null intent falls through to return false with no error log and no toast.
                if (intent != null) {
                    StartActivity(intent);
                    return true;
                }
            }
            catch (Java.Lang.SecurityException exception)
            { 
                Log.Error(TAG, $"{nameof(TryStartActivity)}. SecurityException: {exception}");

                // Permission failures are recognised by the permission name inside the exception
                // message.
                if (exception.Message.Contains("android.permission.CALL_PHONE")) {
                    // Example: a call intent fails with CALL_PHONE and the check reports no
                    // permission, so a toast naming 'Make and manage phone calls' is shown and
                    // errorMessageResource is not used. If the check reports the permission
                    // granted, the exception counts as unexplained and errorMessageResource is
                    // shown instead.
                    if (!PermissionsManager.CheckPhoneCallPermission(PermissionsManager.CallPermissionRequestId)) {
                        string message = string.Format(GetString(Resource.String.permissionErrorFormat), "'Make and manage phone calls'");
                        BaseUtilities.ShowToast(this, message, ToastLength.Long);
                    } else {
                        exceptionReported = exception;
                    }
                }
                else if (exception.Message.Contains("android.permission.WRITE_EXTERNAL_STORAGE") || exception.Message.Contains("android.permission.READ_EXTERNAL_STORAGE")) {
                    // Same rule as the call case, triggered by either storage permission name.
                    if (!PermissionsManager.CheckWriteStoragePermission(PermissionsManager.StoragePermissionRequestId)) {
                        string message = string.Format(GetString(Resource.String.permissionErrorFormat), "'Storage'");
                        BaseUtilities.ShowToast(this, message, ToastLength.Long);
                    } else {
                        exceptionReported = exception;
                    }
                }
                else if (exception.Message.Contains("android.permission.DEVICE_POWER")) {
                    // This case and the vendor permission below always get a permission toast and
                    // never the errorMessageResource toast.
                    string message = string.Format(GetString(Resource.String.permissionErrorFormat), "'Device Power'");
                    BaseUtilities.ShowToast(this, message, ToastLength.Long);
                }
                else if (exception.Message.Contains("com.huawei.contacts.permission.CHOOSE_SUBSCRIPTION_HUAWEI")) {
                    BaseUtilities.ShowToast(this, string.Format(GetString(Resource.String.permissionErrorFormat), "com.huawei.contacts.permission.CHOOSE_SUBSCRIPTION_HUAWEI"), ToastLength.Long);
                } else {
                    exceptionReported = exception;
                }
            }
            catch (global::System.Exception exception)
            {
                Log.Error(TAG, $"{nameof(TryStartActivity)}. Exception: {exception}");
                exceptionReported = exception;
            }

            // Only unexplained exceptions reach here, and the generic toast appears just when a
            // resource id was given.
            if (exceptionReported != null) {
                if (errorMessageResource.HasValue) {
                    BaseUtilities.ShowToast(this, errorMessageResource.Value, ToastLength.Long);
                }
            }

            // Every path except a successful StartActivity ends here with false.
            return false;
        }


        public delegate void ActivityResultEventHandler(object sender, ActivityResultEventArgs e);
        public event ActivityResultEventHandler ActivityResultCalled;

        public event EventHandler DoubleClickOnHomeButton;

        public event EventHandler ActivityStarted;
        public event EventHandler ActivityStopped;
        /// <summary>
        /// Raised on each system UI visibility change of the decor view, from OnCreate until
        /// OnDestroy.
        /// </summary>
        public event EventHandler NavigationBarVisibilityChanged;
    }
}
