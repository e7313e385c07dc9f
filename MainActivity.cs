/*
 * Runs the launcher's home-screen activity, which holds a static pointer to its live instance and
 * builds its state in two phases. OnCreate first sets storage and base setup, then starts work on
 * the thread pool that registers broadcast receivers and starts services. After that it hands off
 * to the UI thread to inflate the layout and set up the desktop and both taskbars. An AppService
 * per device size is cached across activity instances. Teardown also has two phases: OnDestroy
 * unregisters receivers and releases views, and Dispose(bool) releases services, repeating the
 * view and receiver cleanup only if the activity was not already destroyed.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Views;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Runtime;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Android.Views;
using Android.Accounts;
using Android.Content;

namespace Com.TalmeRex.Launcher.WinX
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.Wallpaper", MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustNothing, StateNotNeeded = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.LayoutDirection, ClearTaskOnLaunch = true)]
    [IntentFilter(new[] { Intent.ActionMain, LauncherApps.ActionConfirmPinShortcut }, Categories = new[] { Intent.CategoryHome, Intent.CategoryDefault })]
    public class MainActivity : MainActivityBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(MainActivity).Name;
        private MainLayout mainLayout;
        private DesktopView desktopView;
        private AppChangeReceiver appChangeReceiver;
        private WindowsTaskBarLayoutBase windowsTaskBarHorizontal;
        private WindowsTaskBarLayoutBase windowsTaskBarVertical;

        public static MainActivity MainActivityInstance { get; private set; }

        public event SystemAlertsEventHandler SystemAlertsReceived;

        // Chosen on every read from the current setting, so callers always get whichever of the
        // two taskbars is active at that moment.
        public WindowsTaskBarLayoutBase WindowsTaskBar => LauncherSettings.IsTaskbarVertical ? windowsTaskBarVertical : windowsTaskBarHorizontal;

        public GooglePlayCoreService GooglePlayCoreService { get; private set; }

        public SystemAlertsReceiver AlertsReceiver { get; private set; }

        public MainActivity() : base()
        {
        }

        protected MainActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Log.Debug(TAG, "Inside OnCreate.");

            // A newly created instance disposes the one it replaces before taking over the static
            // slot, which releases that instance's services and, if it was not yet destroyed, its
            // receivers and views.
            MainActivityInstance?.Dispose();
            MainActivityInstance = this;
            // Assigned before base.OnCreate so the storage service already exists during that
            // call.
            LocalStorageService = new LocalStorageService(this);
            base.OnCreate(savedInstanceState);

            // Not awaited, so OnCreate returns before the content view and layouts exist; they
            // appear once the background phase completes.
            OnCreateAsync();
        }

        private async Task OnCreateAsync()
        {
            // Receivers and services are ready before any view is created, because the UI phase
            // starts only after this await.
            await OnCreateOnBackgroundThread();
            OnCreateOnUIThread();
        }

        private async Task OnCreateOnBackgroundThread()
        {
            await Task.Factory.StartNew(() =>
            {
                RegisterBroadcastReceivers();
                InitializeServicesOnBackgroundThread();
            });
        }

        protected override void OnCreateOnUIThread()
        {
            // RunOnUiThread keeps all view work on the UI thread, and it runs at once if already
            // there.
            RunOnUiThread(() =>
            {
                base.OnCreateOnUIThread();
                FullScreenImmersive();
                // The layout must be inflated before InitializeLayouts, whose FindViewById calls
                // would otherwise return null.
                SetContentView(Resource.Layout.Main);
                InitializeLayouts();
                PopulateLatestFeatureVersion();
                // Replaces the process VM policy with a builder default that turns on no
                // detections.
                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());
            });
        }

        protected override void PopulateLatestFeatureVersion()
        {
            // Writes the same fixed value on every create, overwriting whatever storage held
            // before.
            LocalStorageService.FeatureVersion = 11;
        }

        protected override void InitializeServicesOnBackgroundThread()
        {
            base.InitializeServicesOnBackgroundThread();
            // Created before the static services and billing, so it exists before the crash-report
            // check at the end of this sequence.
            GooglePlayCoreService = new GooglePlayCoreService(this);
            InitializeStaticServices();
            BillingService = new BillingService();
            StartSystemServices();
            UnhandledExceptionHandler.CheckLastLoadCrashMessageAndAskEmailPermission();
        }

        protected override void InitializeStaticServices()
        {
            int deviceSize = DeviceConstants.DeviceSize;
            // The cache is keyed by device size, so a recreated activity on the same size reuses
            // the existing AppService. A new one is built only for an unseen size or when the
            // restart flag asks for a fresh instance.
            if (!appServiceBaseCache.ContainsKey(deviceSize) || AppServiceNeedsDisposingBeforeRestart)
            {
                appServiceBaseCache[deviceSize] = new AppService();
            }
            AppService = appServiceBaseCache[deviceSize];
            // Passing true subscribes the service's events, for a reused instance as well as a new
            // one.
            AppService.RegisterOrUnRegisterEvents(true);
            base.InitializeStaticServices();
        }

        private void StartSystemServices()
        {
            try
            {
                // A failure to start the notification listener is only logged, so startup
                // continues without it.
                StartService(new Intent(this, typeof(LauncherNotificationListenerService)));
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"StartSystemServices. Exception: {ex}");
            }
        }

        protected override void InitializeLayouts()
        {
            mainLayout = FindViewById<MainLayout>(Resource.Id.mainLayout);
            desktopView = FindViewById<DesktopView>(Resource.Id.desktopView);
            desktopView.Initialize();
            WindowsManagerBase = new WindowsManager(this);
            // Both orientations are found and initialized even though only one is used at a time,
            // letting the WindowsTaskBar property switch between them without further setup.
            windowsTaskBarHorizontal = FindViewById<WindowsTaskBarLayoutBase>(Resource.Id.windowsTaskBarHorizontal);
            windowsTaskBarHorizontal.Initialize(this);
            windowsTaskBarVertical = FindViewById<WindowsTaskBarLayoutBase>(Resource.Id.windowsTaskBarVertical);
            windowsTaskBarVertical.Initialize(this);
            base.InitializeLayouts();
        }

        private void RegisterBroadcastReceivers()
        {
            // Receiver objects are created only once per instance; registration with the system
            // happens on every call.
            if (appChangeReceiver == null)
                appChangeReceiver = new AppChangeReceiver();
            RegisterReceiver(appChangeReceiver, appChangeReceiver.IntentFilter);

            if (AlertsReceiver == null)
                AlertsReceiver = new SystemAlertsReceiver();
            RegisterReceiver(AlertsReceiver, AlertsReceiver.IntentFilter);
            AlertsReceiver.SystemAlertsReceived += AlertsReceiver_SystemAlertsReceived;
        }

        // Re-raises alerts with the activity as sender, so subscribers attach to the activity and
        // not to the receiver object.
        private void AlertsReceiver_SystemAlertsReceived(object sender, SystemAlertsEventArgs e) =>
            SystemAlertsReceived?.Invoke(this, e);

        protected override void OnPause()
        {
            try
            {
                base.OnPause();

                // Leaving the foreground triggers the home-button action on whichever taskbar the
                // setting currently selects; any error is logged instead of propagating.
                if (LauncherSettings.IsTaskbarVertical)
                {
                    windowsTaskBarVertical?.OnHomeButtonClick();
                }
                else
                {
                    windowsTaskBarHorizontal?.OnHomeButtonClick();
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnPause. Exception: {ex}");
            }
        }

        protected override void OnDestroy()
        {
            UnregisterBroadcastReceivers();
            DisposeAllViews();
            base.OnDestroy();
        }

        // Left empty without calling base, so no saved state is restored by this activity.
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        private void UnregisterBroadcastReceivers()
        {
            Log.Info(TAG, "Inside UnregisterBroadcastReceivers");

            // Each step has its own try, so a failure in one step, such as a receiver that is not
            // registered, does not skip the rest. That keeps repeated calls from OnDestroy and
            // Dispose quiet.
            try
            {
                UnregisterReceiver(appChangeReceiver);
            }
            catch { }

            try
            {
                UnregisterReceiver(AlertsReceiver);
            }
            catch { }

            try
            {
                StopService(new Intent(this, typeof(LauncherNotificationListenerService)));
            }
            catch { }
        }

        protected override void DisposeAllServices()
        {
            Log.Info(TAG, "Inside DisposeAllServices");

            try
            {
                base.DisposeAllServices();
                GooglePlayCoreService?.Dispose();
                GooglePlayCoreService = null;
                // Setting the event to null drops every outside subscriber at once before the
                // receiver itself is detached and released.
                SystemAlertsReceived = null;
                AlertsReceiver.SystemAlertsReceived -= AlertsReceiver_SystemAlertsReceived;
                AlertsReceiver?.Dispose();
                AlertsReceiver = null;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"DisposeAllServices Exception: {ex}");
            }
        }

        protected override void DisposeAllViews()
        {
            try
            {
                Log.Info(TAG, "Inside DisposeAllViews");
                IconizedMenu.DismissCurrentMenu();
                WindowsManagerBase?.ShowDesktop(false, false);

                // Each dynamic view still in the hierarchy is first detached from its parent, then
                // disposed.
                foreach (int id in Utilities.DynamicViewsList)
                {
                    DynamicViewLayoutBase dynamicView = FindViewById<DynamicViewLayoutBase>(id);

                    if (dynamicView != null)
                    {
                        IViewParent parent = dynamicView.Parent;
                        if (parent != null)
                        {
                            (parent as ViewGroup).RemoveView(dynamicView);
                        }

                        dynamicView.Dispose();
                        dynamicView = null;
                    }
                }

                // Both taskbars are removed from the horizontal bar's parent, and only when that
                // bar exists and is attached.
                if (windowsTaskBarHorizontal != null)
                {
                    IViewParent parent = windowsTaskBarHorizontal.Parent;
                    if (parent != null)
                    {
                        (parent as ViewGroup).RemoveView(windowsTaskBarHorizontal);
                        (parent as ViewGroup).RemoveView(windowsTaskBarVertical);
                    }
                }
                windowsTaskBarHorizontal?.Dispose();
                windowsTaskBarHorizontal = null;
                windowsTaskBarVertical?.Dispose();
                windowsTaskBarVertical = null;
                base.DisposeAllViews();

                // The desktop and root layout are released after base cleanup.
                desktopView?.Dispose();
                mainLayout?.Dispose();
                mainLayout = null;
            }
            catch (Exception ex) 
            { 
                Log.Info(TAG, $"DisposeAllViews Exception: {ex}");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Log.Info(TAG, "Inside Dispose");
                // When the activity was already destroyed, OnDestroy has already unregistered
                // receivers and released views, so only services remain to release here.
                if (!isDestroyed)
                {
                    UnregisterBroadcastReceivers();
                    DisposeAllViews();
                }
                DisposeAllServices();
            }
            base.Dispose(disposing);
        }

        // Signature of SystemAlertsReceived, which carries the same arguments the receiver
        // reported.
        public delegate void SystemAlertsEventHandler(object sender, SystemAlertsEventArgs e);
    }
}
