using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    /// <summary>
    /// Base service that manages installed, hidden, desktop, tiled, pinned and recently used apps.
    /// </summary>
    public class AppServiceBase : IDisposable
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(AppServiceBase).Name;

        private Android.Content.PM.LauncherApps? launcherAppsService;

        /// <summary>
        /// Desktop app to represent This-PC. Populated in the constructor as one of the default desktop apps.
        /// </summary>
        protected readonly DesktopApp thisPCDesktopApp;

        /// <summary>
        /// Desktop app to represent Recycle-Bin. Populated in the constructor as one of the default desktop apps.
        /// </summary>
        protected readonly DesktopApp recycleBinDesktopApp;

        /// <summary>
        /// Guid to represent This-PC.
        /// </summary>
        public const string ThisPCPackageName = "{F67CAE96-D637-4048-819C-34C51DED1E9F}";

        /// <summary>
        /// Guid to represent Welcome folder.
        /// </summary>
        private const string WelcomeFolderPackageName = "{012DBD98-648F-446D-B4DE-2713FD3A0766}";
        /// <summary>
        /// Guid to represent Microsoft Office folder.
        /// </summary>
        private const string MicrosoftFolderPackageName = "{B0B9C0A8-EC51-459F-9BA3-38A1168C627F}";

        /// <summary>
        /// List of default desktop apps.
        /// </summary>
        private readonly List<DesktopApp> defaultDesktopApps;

        /// <summary>
        /// Hash-set of hidden apps packages, contains persisting hidden apps of user.
        /// </summary>
        private HashSet<string> hiddenAppPackages;

        /// <summary>
        /// Hidden apps
        /// </summary>
        private readonly List<App> hiddenApps;

        /// <summary>
        /// All-installed apps
        /// Non-hidden apps
        /// </summary>
        private List<App> allInstalledApps;

        /// <summary>
        /// Desktop apps
        /// </summary>
        protected List<DesktopApp> desktopApps;

        /// <summary>
        /// Tiled apps
        /// </summary>
        private List<App> tiledApps;

        /// <summary>
        /// Pinned apps
        /// </summary>
        private List<App> pinnedApps;

        /// <summary>
        /// Recently used apps
        /// </summary>
        private List<App> recentlyUsedApps;

        /// <summary>
        /// Freshly installed apps
        /// </summary>
        private List<App> freshlyInstalledApps;

        /// <summary>
        /// Stores list of package names of secured apps. It goes in favour of memory and assumes no other changes to apps until next app restart.
        /// </summary>
        private IEnumerable<IAppUniqueInfo> securedAppPackages;

        /// <summary>
        /// <see cref="AppsCustomMetadata"/> instance.
        /// </summary>
        private AppsCustomMetadata appsCustomMetadata = null;

        /// <summary>
        /// Hash set that stores dynamic icon packages
        /// </summary>
        private HashSet<string> DynamicIconApps = new HashSet<string> { "com.samsung.android.calendar", "com.sec.android.app.clockpackage" };

        /// <summary>
        /// To detect redundant calls for dispose
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Indicates whether email is sent or not.
        /// </summary>
        private bool sentEmail = false;

        /// <summary>
        /// MainActivity instance
        /// </summary>
        protected MainActivityBase mainActivity => Com.TalmeRex.Launcher.WinX.MainActivityBase.MainActivityInstance;


        /// <summary>
        /// Default tiled apps
        /// </summary>
        private readonly List<App> defaultTiledApps = new List<App>
        {
            new App{ PackageName = "com.android.vending", AppType = AppType.App},
            new App{ PackageName = "com.whatsapp", AppType = AppType.App},
            new App{ PackageName = "com.android.camera", AppType = AppType.App},
            new App{ PackageName = "com.android.camera2", AppType = AppType.App},
            new App{ PackageName = "com.sec.android.app.camera", AppType = AppType.App},
            new App{ PackageName = "com.android.dialer", AppType = AppType.App},
            new App{ PackageName = "com.google.android.dialer", AppType = AppType.App},
            new App{ PackageName = "com.samsung.android.dialer", AppType = AppType.App},
            new App{ PackageName = "com.android.mms", AppType = AppType.App},
            new App{ PackageName = "com.google.android.apps.messaging", AppType = AppType.App},
            new App{ PackageName = "com.samsung.android.messaging", AppType = AppType.App}
        };

        /// <summary>
        /// Dictionary of user handles for work and personal matched with their serial numbers.
        /// </summary>
        public Dictionary<long, UserHandle> UserHandleDictionary { get; private set; }

        public string[] MicrosoftAppPackages = new string[]
        {
            "com.microsoft.office.word",
            "com.microsoft.office.excel",
            "com.microsoft.office.powerpoint",
            "com.microsoft.office.outlook",
            "com.microsoft.office.onenote"
        };
        /// <summary>
        /// Desktop apps that must be installed
        /// </summary>
        public DesktopApp[] MicrosoftAppsToInstall { get; }


        public string[] WelcomeVideoAppsIds = new string[]
        {
            "com.microsoft.office.word",
            "com.microsoft.office.excel",
            "com.microsoft.office.powerpoint",
            "com.microsoft.office.outlook",
            "com.microsoft.office.onenote"
        };

        /// <summary>
        /// List of Walkthrough videos to be downloaded to device
        /// Key is action ID, value is video link
        /// </summary>
        private Dictionary<int, DesktopApp> walkthroughVideoApps = new Dictionary<int, DesktopApp>();

        public Dictionary<int, DesktopApp> WalkthroughVideoApps
        {
            get
            {
                return walkthroughVideoApps;
            }
            private set
            {
                walkthroughVideoApps = value;
            }
        }

        /// <summary>
        /// List of Welcome videos to be downloaded to device
        /// Key is action ID, value is video link
        /// </summary>
        private Dictionary<int, DesktopApp> welcomeVideoApps = new Dictionary<int, DesktopApp>();

        public Dictionary<int, DesktopApp> WelcomeVideoApps
        {
            get
            {
                return welcomeVideoApps;
            }
            private set
            {
                welcomeVideoApps = value;
            }
        }

        /// <summary>
        /// List of Version-release video to be downloaded to device
        /// </summary>
        private List<DesktopApp> versionReleaseVideoApps = new List<DesktopApp>();

        public List<DesktopApp> VersionReleaseVideoApps
        {
            get
            {
                return versionReleaseVideoApps;
            }
            private set
            {
                versionReleaseVideoApps = value;
            }
        }

        public event AppServiceBase.AppListEventHandlerAsync DesktopAppsAddedAsync;

        public event AppServiceBase.AppUniqueInfoListEventHandlerAsync DesktopAppsRemovedAsync;

        public event AppServiceBase.AppUniqueInfoEventHandler RequestToHighlightDesktopApp;

        public event AppServiceBase.AppListEventHandler AppsTiled;

        public event AppServiceBase.AppListEventHandler AppsPinned;

        public event AppServiceBase.DesktopAppListEventHandler DesktopFoldersOrShortcutsDeleted;

        public event AppServiceBase.EventHandlerAsync AppsRemovedOrAddedAsync;

        public event EventHandler AppUnhiddenOnBackgroundThread;

        public event AppServiceBase.AppPackageEventHandler AppUninstalledBackgroundThread;

        public event EventHandler TiledAppsChanged;

        public event EventHandler PinnedAppsChanged;

        public event EventHandler RecentlyUsedAppsChanged;

        public event EventHandler AppLabelChanged;

        public event AppServiceBase.FolderSecurityEventHandler FolderSecurityChanged;

        public event AppServiceBase.AppUniqueInfoEventHandlerAsync DesktopAppChangedAsync;

        /// <summary>
        /// Count of desktop grids.
        /// </summary>
        public int DesktopCount { get; set; }

        /// <summary>
        /// To be invoked when app updated.
        /// </summary>
        /// <param name="package"></param>
        public void AppUpdated(string package)
        {
            if (this.freshlyInstalledApps == null) this.freshlyInstalledApps = new List<App>();
            // A freshly installed app appears here only when it is already in the loaded list.
            // Otherwise nothing is added to the fresh list.
            var app = this.GetAllInstalledApps().Find(t => t.PackageName == package);
            var existingApp = this.freshlyInstalledApps.Find(t => t.PackageName == package);

            if (app != null && existingApp == null)
            {
                this.freshlyInstalledApps.Add(app);
            }

            // Both flags are passed as true, so that every screen reloads its static services
            // after the package set changes.
            this.mainActivity.AllStaticServicesNeedsDisposingBeforeRestartForAllScreens(true, true);
            this.AppsRemovedOrAddedAsync?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// To be invoked when app uninstalled.
        /// </summary>
        /// <param name="package"></param>
        public void AppUninstalled(string package)
        {
            if (this.freshlyInstalledApps == null) this.freshlyInstalledApps = new List<App>();
            var existingApp = this.freshlyInstalledApps.Find(item => item.PackageName == package);

            if (existingApp != null)
            {
                this.freshlyInstalledApps.Remove(existingApp);
            }

            this.mainActivity.AllStaticServicesNeedsDisposingBeforeRestartForAllScreens(true, true);
            this.AppsRemovedOrAddedAsync?.Invoke(this, new EventArgs());
            this.OnAppUninstalledOnBackgroundThread(package);
        }

        /// <summary>
        /// Clears freshly installed apps
        /// </summary>
        public void ClearFreshlyInstalledApps()
        {
            this.freshlyInstalledApps?.Clear();
        }

        /// <summary>
        /// Processes uninstallation of app.
        /// </summary>
        /// <param name="packageName"></param>
        public void UninstallApp(string packageName)
        {
            // The profile serial suffix is stripped so the system uninstaller receives a bare
            // package name.
            packageName = BaseUtilities.ParsePackageNameForDualApps(packageName, out var workingDual, out var workingDualProfileSerialNumber);

            var intent = new Intent(Intent.ActionUninstallPackage);

            intent.SetData(Android.Net.Uri.Parse($"package:{packageName}"));
            // ExtraReturnResult asks the installer to report the outcome back to the caller.
            intent.PutExtra(Intent.ExtraReturnResult, true);

            this.mainActivity.TryStartActivity(intent);
        }

        /// <summary>
        /// Invokes an event and removes shortcuts of uninstalled app from windows-folder.
        /// </summary>
        /// <param name="package"></param>
        private void OnAppUninstalledOnBackgroundThread(string package)
        {
            var packages = new List<string>(1) { package };
            this.RemoveShortcutsFromDesktopFolder(packages);
            Task.Factory.StartNew
                (
                () =>
                {
                    // This runs on a thread-pool thread, so subscribers of
                    // AppUninstalledBackgroundThread must marshal any UI work themselves.
                    this.AppUninstalledBackgroundThread?.Invoke(this, new AppPackageEventArgs(package));
                }
                );
        }
        #region Hide apps

        /// <summary>
        /// Reports whether the app has been marked as hidden by user or not.
        /// </summary>
        /// <param name="appPackage"></param>
        /// <returns></returns>
        public bool IsCurrentAppHidden(string appPackage)
        {
            // Null or empty names are never hidden, and this check also keeps them away from the
            // hash set lookup.
            return !string.IsNullOrEmpty(appPackage) && this.hiddenAppPackages.Contains(appPackage);
        }

        /// <summary>
        /// Hides the specified app.
        /// </summary>
        /// <param name="appPackage"></param>
        public void HideApp(string appPackage)
        {
            // Adding a package that is already hidden leaves the set unchanged, but the save and
            // the events still run.
            this.hiddenAppPackages.Add(appPackage);
            this.OnHiddenAppStatusChanged(appPackage, true);
        }

        /// <summary>
        /// Unhides the specified app.
        /// </summary>
        /// <param name="appPackage">The application package.</param>
        public void UnhideApp(string appPackage)
        {
            this.hiddenAppPackages.Remove(appPackage);
            this.OnHiddenAppStatusChanged(appPackage, false);
        }

        /// <summary>
        /// Saves the app into storage, re-initializes some apps lists and invokes various events that reflect app shortcut presence on various views, specified by parameters.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="hidden">if set to <c>true</c> [hidden].</param>
        private void OnHiddenAppStatusChanged(string package, bool hidden)
        {
            // The set is saved before the lists are reset, so a reload reads the new hidden state.
            this.mainActivity.LocalStorageService.SaveHiddenAppsToStorage(this.hiddenAppPackages);
            // Setting this to null makes the next GetAllInstalledApps call run LoadApps again with
            // the updated hidden set. The removal of the hidden app's desktop entries depends on
            // that reload.
            this.allInstalledApps = null;

            if (hidden)
            {
                this.OnAppUninstalledOnBackgroundThread(package);
            }
            else
            {
                this.OnAppUnhiddenOnBackgroundThread();
            }
            // Notification data for the package is refreshed, so its badges follow the hidden
            // state.
            this.mainActivity.NotificationDataList.InvokeNotificationDataListChangedEvent(new List<string> { package });
        }

        /// <summary>
        /// Updates related properties.
        /// </summary>
        private void OnAppUnhiddenOnBackgroundThread()
        {
            Task.Factory.StartNew
                (
                () =>
                {
                    this.AppUnhiddenOnBackgroundThread?.Invoke(this, new EventArgs());
                }
                );
        }
        #endregion Hide apps

        /// <summary>
        /// Constructor of <see cref="AppServiceBase"/> class.
        /// </summary>
        public AppServiceBase()
        {
            Log.Info(TAG, $"Inside AppService Constructor");
            this.launcherAppsService = (Android.Content.PM.LauncherApps)this.mainActivity.GetSystemService(Context.LauncherAppsService);
            this.hiddenApps = new List<App>();
            // This is a virtual call from the constructor, so an override runs before the derived
            // class's own constructor body. The override must not depend on fields that
            // constructor sets.
            this.InitializeYoutubeVideos();

            // Populate default desktop values.
            this.thisPCDesktopApp = new DesktopApp { PackageName = AppServiceBase.ThisPCPackageName, Label = this.mainActivity.FileExplorerService.ThisPCFolderName, AppType = AppType.SystemFolderShortcut, IconResource = Resource.Drawable.thisPC, GridX = 0, GridY = 0 };
            this.recycleBinDesktopApp = new DesktopApp { PackageName = mainActivity.MemoryService.RecycleBinFolderPath, Label = this.mainActivity.FileExplorerService.RecycleBinFolderName, AppType = AppType.RecycleBinFolder, Name = StorageMediaType.Files.ToString(), GridX = 1, GridY = 0 };

            MicrosoftAppsToInstall = new DesktopApp[]
                {
                    new DesktopApp { PackageName = "https://play.google.com/store/apps/details?id=com.microsoft.office.word", Label = "Install Word",  AppType = AppType.File },
                    new DesktopApp { PackageName = "https://play.google.com/store/apps/details?id=com.microsoft.office.excel", Label = "Install Excel",  AppType = AppType.File },
                    new DesktopApp { PackageName = "https://play.google.com/store/apps/details?id=com.microsoft.office.powerpoint", Label = "Install PowerPoint",  AppType = AppType.File },
                    new DesktopApp { PackageName = "https://play.google.com/store/apps/details?id=com.microsoft.office.outlook", Label = "Install Outlook",  AppType = AppType.File },
                    new DesktopApp { PackageName = "https://play.google.com/store/apps/details?id=com.microsoft.office.onenote", Label = "Install OneNote",  AppType = AppType.File }
                };

            defaultDesktopApps = new List<DesktopApp>
            {
                thisPCDesktopApp,
                recycleBinDesktopApp,
                new DesktopApp { PackageName = "com.android.chrome", AppType = AppType.App, GridX = 0, GridY = 1 },
                new DesktopApp { PackageName = "com.android.settings", AppType = AppType.App, GridX = 1, GridY = 1 },
                new DesktopApp { PackageName = "com.android.vending", AppType = AppType.App, GridX = 2, GridY = 1},
                new DesktopApp { GridX = 0, GridY = 2, Label = "Microsoft Office", PackageName = AppServiceBase.MicrosoftFolderPackageName, AppType = AppType.Folder },
                new DesktopApp { GridX= 1, GridY = 2, Label = "Welcome", PackageName = AppServiceBase.WelcomeFolderPackageName, AppType = AppType.Folder },
            };

            // WelcomeVideoApps is filled by InitializeYoutubeVideos, which runs earlier in the
            // constructor. If that call moves below this loop, the Welcome folder starts out
            // empty.
            foreach (var item in this.WelcomeVideoApps.Values)
            {
                item.ParentId = AppServiceBase.WelcomeFolderPackageName;
                defaultDesktopApps.Add(item);
            }

            foreach (var installApp in this.MicrosoftAppsToInstall)
            {
                installApp.ParentId = AppServiceBase.MicrosoftFolderPackageName;
                defaultDesktopApps.Add(installApp);
            }

            // Load apps
            LoadApps();
        }

        protected virtual void InitializeYoutubeVideos()
        {
            // Populate walkthroughvideoTitles
            this.walkthroughVideoApps.Add((int)WalkThroughVideoActionEnum.WindowsManager, new DesktopApp { PackageName = "https://youtu.be/wp1POUwLZdU", Label = this.mainActivity.GetString(Resource.String.helpPage_surfaceDuoShowcase_video), AppType = AppType.File});
            welcomeVideoApps.Add((int)WelcomeVideoActionEnum.Foldable, new DesktopApp { PackageName = "https://youtu.be/8i-TmG3js6Q", Label = this.mainActivity.GetString(Resource.String.helpPage_foldableDevicesSupport_video), AppType = AppType.File });
            welcomeVideoApps.Add((int)WelcomeVideoActionEnum.DragDrop, new DesktopApp { PackageName = "https://youtu.be/Cl_hAvVq3Ec", Label = this.mainActivity.GetString(Resource.String.helpPage_dragAndDrop_video), AppType = AppType.File });
            welcomeVideoApps.Add((int)WelcomeVideoActionEnum.FolderSecurity, new DesktopApp { PackageName = "https://youtu.be/oh34pCKgKqE", Label = this.mainActivity.GetString(Resource.String.helpPage_folderSecurity_video), AppType = AppType.File });
            welcomeVideoApps.Add((int)WelcomeVideoActionEnum.KeyboardAndMouse, new DesktopApp { PackageName = "https://youtu.be/cYfyxVBokWE", Label = this.mainActivity.GetString(Resource.String.helpPage_keyboardAndMouse_video) , AppType = AppType.File});
        }

        /// <summary>
        /// Initializes the applications list.
        /// </summary>
        private void InitializeAppsList()
        {
            this.UserHandleDictionary = new Dictionary<long, UserHandle>();
            this.allInstalledApps = new List<App>();
            this.desktopApps = new List<DesktopApp>();
            this.tiledApps = new List<App>();
            this.pinnedApps = new List<App>();
            this.recentlyUsedApps = new List<App>();
        }

        /// <summary>
        /// Loads all the installed apps in <see cref="allInstalledApps"/>. Also, after that, populates various other app lists using information of already saved apps list of local storage.
        /// </summary>
        public void LoadApps()
        {
            // Every list is replaced with a new instance. References handed out before a reload no
            // longer see later changes.
            this.InitializeAppsList();
            var intent = new Intent(Intent.ActionMain, null);

            intent.AddCategory(Intent.CategoryLauncher);

            var activities = mainActivity.PackageManager.QueryIntentActivities(intent, 0);
            var savedTiledApps = this.mainActivity.LocalStorageService.LoadTiledAppsFromStorage();
            this.hiddenAppPackages = this.mainActivity.LocalStorageService.GetHiddenAppsFromStorage();
            // A null result from storage means nothing was saved, so the default tile list is
            // used. An empty saved list stays empty.
            var mTiledApps = savedTiledApps ?? defaultTiledApps;
            var savedPinnedApps = this.mainActivity.LocalStorageService.LoadPinnedAppsFromStorage();
            var mPinnedApps = savedPinnedApps ?? Array.Empty<App>();
            var savedDesktopApps = this.mainActivity.LocalStorageService.LoadDesktopAppsFromStorage();
            var savedRecentlyUsedApps = this.mainActivity.LocalStorageService.LoadRecentlyUsedAppsFromStorage();
            var mRecentlyUsedApps = savedRecentlyUsedApps ?? Array.Empty<App>();
            var appsCustomMetadata = this.GetAppsCustomMetadata();
            // On first run, when nothing is saved, the built-in default desktop layout is used.
            var compareDesktopApps = (savedDesktopApps ?? defaultDesktopApps);
            this.hiddenApps.Clear();
            // The UserManager wrapper is disposed at the end of LoadApps. The handles it returned
            // are kept in UserHandleDictionary and disposed in Dispose.
            using var userManager = (UserManager)mainActivity.GetSystemService(Context.UserService);

            var personaUserHandle = Process.MyUserHandle();
            var personaSerialNumber = userManager.GetSerialNumberForUser(personaUserHandle);

            foreach (var userHandle in userManager.UserProfiles)
            {
                var serialNumber = userManager.GetSerialNumberForUser(userHandle);
                // True for the profile the launcher itself runs in; that profile gets bare package
                // names below.
                var isLauncherProfile = personaSerialNumber == serialNumber;

                // The key is the profile serial number. LaunchApp looks the handle up by the
                // serial parsed out of the package name.
                this.UserHandleDictionary.Add(serialNumber, userHandle);

                if (this.launcherAppsService != null)
                    foreach (var info in this.launcherAppsService.GetActivityList(null, userHandle))
                    {
                        var applicationInfo = info.ApplicationInfo;
                        // Apps from the launcher's own profile keep their bare package name. Apps
                        // from any other profile get ":serial" appended, so "com.x" in a profile
                        // with serial 10 becomes "com.x:10". That keeps the copies apart in every
                        // list and in stored data.
                        var packageName = isLauncherProfile ? applicationInfo.PackageName : $"{applicationInfo.PackageName}:{serialNumber}";
                        var name = (info.Name);
                        var uniqueInfo = new AppUniqueInfo(packageName, name);
                        var label = appsCustomMetadata.GetLabel(uniqueInfo, info.Label);
                        appsCustomMetadata.SetLauncherActivityInfo(uniqueInfo, info);

                        var allInstalledApp = new App
                        {
                            PackageName = packageName,
                            Name = name,
                            Label = label,
                            LauncherActivityInfo = info,
                            HasDynamicIcon = DynamicIconApps.Contains(packageName)
                        };

                        // Hidden apps are still collected so the hidden-apps list can show them.
                        // They are kept out of all other lists.
                        if (this.hiddenAppPackages.Contains(packageName))
                        {
                            this.hiddenApps.Add(allInstalledApp);
                            continue;
                        }
                        else
                        {
                            this.allInstalledApps.Add(allInstalledApp);
                            var compareDesktopApp = FindUniqueItem(compareDesktopApps, uniqueInfo);

                            // A saved entry is reused only when its stored type equals the type of
                            // the freshly built App. Its position and rank survive, while label,
                            // name and activity info come from the live install.
                            if (compareDesktopApp != null && compareDesktopApp.AppType == allInstalledApp.AppType)
                            {
                                this.CopyAppProperties(compareDesktopApp, allInstalledApp);
                                desktopApps.Add(compareDesktopApp);
                            }

                            var comparedTiledApp = FindUniqueItem(mTiledApps, uniqueInfo);

                            if (comparedTiledApp != null && comparedTiledApp.AppType == allInstalledApp.AppType)
                            {
                                this.CopyAppProperties(comparedTiledApp, allInstalledApp);
                                tiledApps.Add(comparedTiledApp);
                            }

                            var comparedPinnedApp = FindUniqueItem(mPinnedApps, uniqueInfo);

                            if (comparedPinnedApp != null && comparedPinnedApp.AppType == allInstalledApp.AppType)
                            {
                                this.CopyAppProperties(comparedPinnedApp, allInstalledApp);
                                pinnedApps.Add(comparedPinnedApp);
                            }

                            var comparedRecentlyUsedApp = FindUniqueItem(mRecentlyUsedApps, uniqueInfo);

                            if (comparedRecentlyUsedApp != null && comparedRecentlyUsedApp.AppType == allInstalledApp.AppType)
                            {
                                this.CopyAppProperties(comparedRecentlyUsedApp, allInstalledApp);
                                recentlyUsedApps.Add(comparedRecentlyUsedApp);
                            }
                        }
                    }
            }

            this.DesktopAppsProcessing(compareDesktopApps);
            // Saved entries of any non-App type, such as folders, shortcuts and widgets, are
            // added here, after the loop over installed activities.
            this.tiledApps.AddRange(mTiledApps.Where(app => app != null && app.AppType != AppType.App));
            // OrderBy is stable, so items with equal SortRank keep their load order.
            this.tiledApps = this.tiledApps.OrderBy(t => t.SortRank).ToList();
            this.TiledAppsProcessing(this.tiledApps);
            this.pinnedApps.AddRange(mPinnedApps.Where(app => app != null && app.AppType != AppType.App));
            this.pinnedApps = this.pinnedApps.OrderBy(t => t.SortRank).ToList();
            this.PinnedAppsProcessing(this.pinnedApps);
            // The all-apps list is sorted by label for display. The other lists keep the user's
            // rank order.
            this.allInstalledApps = this.allInstalledApps.OrderBy(t => t.Label).ToList();
            this.recentlyUsedApps = this.recentlyUsedApps.OrderBy(t => t.SortRank).ToList();
            this.AnyOtherProcessing();
        }

        /// <summary>
        /// Copies improtant properties of app.
        /// </summary>
        /// <param name="targetApp"></param>
        /// <param name="sourceApp"></param>
        private void CopyAppProperties(App targetApp, App sourceApp)
        {
            targetApp.Label = sourceApp.Label;
            targetApp.PackageName = sourceApp.PackageName;
            targetApp.Name = sourceApp.Name;
            targetApp.LauncherActivityInfo = sourceApp.LauncherActivityInfo;
            targetApp.HasDynamicIcon = sourceApp.HasDynamicIcon;
        }

        /// <summary>
        /// Virtual method for any processing needed after the app list has been loaded.
        /// </summary>
        protected virtual void AnyOtherProcessing()
        {
            
        }

        /// <summary>
        /// Virtual method for any processing needed after the tiled app list has been loaded.
        /// </summary>
        /// <param name="tiledpApps"></param>
        protected virtual void TiledAppsProcessing(List<App> tiledpApps)
        {
           
        }

        /// <summary>
        /// Virtual method for any processing needed after the pinned app list has been loaded.
        /// </summary>
        /// <param name="pinnedApps"></param>
        protected virtual void PinnedAppsProcessing(List<App> pinnedApps)
        {
        }

        /// <summary>
        /// Virtual method for any processing needed after the desktop app list has been loaded.
        /// </summary>
        /// <param name="initialDesktopApps"></param>
        protected virtual void DesktopAppsProcessing(List<DesktopApp> initialDesktopApps)
        {
            foreach (DesktopApp app in initialDesktopApps)
            {
                bool addApp = true;

                if (app.AppType != AppType.App)
                {
                    if (app.ParentId == AppServiceBase.MicrosoftFolderPackageName && app.AppType == AppType.File)
                    {
                        // Index i pairs MicrosoftAppPackages[i] with MicrosoftAppsToInstall[i].
                        // Both arrays must keep the same order and length, otherwise the wrong
                        // install entry is swapped or the indexing runs past the end.
                        for (int i = 0; i < MicrosoftAppPackages.Length; i++)
                        {
                            if (app.PackageName == MicrosoftAppsToInstall[i].PackageName)
                            {
                                var foundApp = this.allInstalledApps.FirstOrDefault(t => t.PackageName == MicrosoftAppPackages[i]);

                                if (foundApp != null)
                                {
                                    // Once the real app is installed, the "Install ..."
                                    // placeholder is dropped and an App entry takes its place
                                    // inside the same folder.
                                    addApp = false;
                                    var fetchedDesktopApp = new DesktopApp
                                    {
                                        PackageName = foundApp.PackageName,
                                        AppType = AppType.App,
                                        ParentId = AppServiceBase.MicrosoftFolderPackageName,
                                        Label = foundApp.Label,
                                        LauncherActivityInfo = foundApp.LauncherActivityInfo
                                    };

                                    this.desktopApps.Add(fetchedDesktopApp);
                                }
                            }
                        }
                    }
                }
                else
                {
                    addApp = false;
                }

                if (addApp) this.desktopApps.Add(app);
            }

            this.SanitizeDesktopAppsFolderIds(this.desktopApps);
        }

        /// <summary>
        /// Detects whether the provided folder id is actually present in folder as folder or not.
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        private bool IsValidDesktopFolder(string folderId)
        {
            return this.GetDesktopApps().Exists(t => t.PackageName == folderId);
        }

        /// <summary>
        /// Removes invalid folder references from desktop apps.
        /// </summary>
        /// <param name="desktopApps"></param>
        private void SanitizeDesktopAppsFolderIds(List<DesktopApp> desktopApps)
        {
            var appsInFolder = desktopApps.FindAll(t => string.IsNullOrEmpty(t.ParentId) == false);

            foreach (var appInsideFolder in appsInFolder)
            {
                // A child whose folder no longer exists moves back to the desktop root instead of
                // pointing at a missing folder.
                if (desktopApps.Any(t => t.PackageName == appInsideFolder.ParentId) == false) appInsideFolder.ParentId = null;
            }
        }

        #region Apps Getters
        /// <summary>
        /// Returns list of all installed apps - <see cref="allInstalledApps"/>, can load them in <see cref="allInstalledApps"/>, if null.
        /// </summary>
        /// <returns></returns>
        public List<App> GetAllInstalledApps()
        {
            if (this.allInstalledApps == null)
            {
                this.LoadApps();
            }

            return this.allInstalledApps;
        }

        /// <summary>
        /// Returns hidden apps
        /// </summary>
        /// <returns></returns>
        public List<App> GetAllHiddenApps()
        {
            if (this.hiddenApps == null)
            {
                this.LoadApps();
            }

            return this.hiddenApps;
        }

        /// <summary>
        /// Returns freshly installed apps
        /// </summary>
        /// <returns></returns>
        public List<App> GetFreshlyInstalledApps()
        {
            if (this.freshlyInstalledApps == null) this.freshlyInstalledApps = new List<App>();
            return this.freshlyInstalledApps;
        }

        #endregion

        #region Tiled apps

        /// <summary>
        /// Gets the list of tiled apps, if <see cref="tiledApps"/> is null, then loads all the apps list again.
        /// </summary>
        /// <returns></returns>
        public List<App> GetTiledApps()
        {
            if (this.tiledApps == null)
            {
                this.LoadApps();
            }

            return this.tiledApps;
        }

        #endregion Tiled apps

        #region Pinned Apps

        /// <summary>
        /// Gets the list of pinned apps <see cref="pinnedApps"/> and if it is null, loads all the apps information.
        /// </summary>
        /// <returns></returns>
        public List<App> GetPinnedApps()
        {
            if (this.pinnedApps == null)
            {
                this.LoadApps();
            }

            return this.pinnedApps;
        }

        #endregion Pinned Apps

        #region Desktop Folder Apps

        /// <summary>
        /// Finds the list of apps on desktop within the folder specified by <paramref name="currentFolderId"/>.
        /// </summary>
        /// <param name="currentFolderId">The current folder identifier.</param>
        /// <returns></returns>
        public List<DesktopApp> GetAppsInsideFolder(string currentFolderId)
        {
            var apps = this.GetDesktopApps().FindAll(t => t.ParentId == currentFolderId);
            return apps;
        }
        #endregion Desktop Folder Apps

        #region Secured Apps

        /// <summary>
        /// List of apps that are not secured by <see cref="Folder"/>
        /// </summary>
        /// <returns></returns>
        public List<App> GetUnsecuredAppPackages()
        {
            var securedUniqueAppInfoList = this.GetSecuredAppPackages();
            // Here an empty Name on the installed app matches any secured entry with the same
            // package. The other filters instead let an empty name on the secured entry match any
            // activity.
            return this.mainActivity.AppService.GetAllInstalledApps().FindAll(t => !securedUniqueAppInfoList.Any(s => s.PackageName == t.PackageName && (string.IsNullOrEmpty(t.Name) || t.Name == s.Name)));
        }

        /// <summary>
        /// List of all freshly installed apps which aren't part of secured folders.
        /// </summary>
        /// <returns></returns>
        public List<App> GetUnsecuredFreshApps()
        {
            var securedAppPackages = this.GetSecuredAppPackages();
            var frres = this.GetFreshlyInstalledApps().FindAll(t => !securedAppPackages.Any(s => s.PackageName == t.PackageName && (string.IsNullOrEmpty(s.Name) || s.Name == t.Name)));
            // The fresh list is filled without checking the hidden set, so hidden packages are
            // filtered out here.
            return frres.FindAll(t => !this.hiddenAppPackages.Any(s => s == t.PackageName));
        }

        /// <summary>
        /// List of apps which were recently used and aren't part of secured folders.
        /// </summary>
        /// <returns></returns>
        public List<App> GetUnsecuredRecentlyUsedApps()
        {
            var securedAppPackages = this.GetSecuredAppPackages();
            // The result is capped at the configured recent-apps count after secured apps are
            // removed, so the list can still reach the full count.
            return this.GetRecentlyUsedApps().Where(t => !securedAppPackages.Any(s => s.PackageName == t.PackageName && (string.IsNullOrEmpty(s.Name) || s.Name == t.Name))).Take(this.mainActivity.LauncherSettings.RecentViewAppsCount).ToList();
        }

        /// <summary>
        /// List of apps which were tiled and aren't part of secured folders.
        /// </summary>
        /// <returns></returns>
        public List<App> GetUnsecuredTiledApps()
        {
            var securedAppPackages = this.GetSecuredAppPackages();
            return this.GetTiledApps().FindAll(t => !securedAppPackages.Any(s => s.PackageName == t.PackageName && (string.IsNullOrEmpty(s.Name) || s.Name == t.Name)));
        }

        /// <summary>
        /// List of apps which were pinned and aren't part of secured folders.
        /// </summary>
        /// <returns></returns>
        public List<App> GetUnsecuredPinnedApps()
        {
            var securedAppPackages = this.GetSecuredAppPackages();
            return this.mainActivity.AppService.GetPinnedApps().FindAll(t => !securedAppPackages.Any(s => s.PackageName == t.PackageName && (string.IsNullOrEmpty(s.Name) || s.Name == t.Name)));
        }

        /// <summary>
        /// Retrieves <see cref="securedAppPackages"/> list. This list indicates apps that shouldn't be visible or available when home button is pressed. Can populate <see cref="securedAppPackages"/>.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IAppUniqueInfo> GetSecuredAppPackages()
        {
            // This is computed lazily and cached until ResetSecureAppsList clears it. Any change
            // to folder security or membership must go through that reset, or the cache shows the
            // old state.
            if (this.securedAppPackages == null)
            {
                var securedFolders = this.GetDesktopApps().FindAll(t => t.AppType == AppType.Folder && t.IsSecure == true);
                // The result holds the members of secured folders, not the folders themselves.
                var desktopApps = this.GetDesktopApps().FindAll(t => securedFolders.Any(r => r.PackageName == t.ParentId));
                this.securedAppPackages = desktopApps as IEnumerable<IAppUniqueInfo>;

                if (this.securedAppPackages == null) this.securedAppPackages = new List<AppUniqueInfo>();
            }

            return this.securedAppPackages;
        }

        #endregion Secured Apps
        #region Apps Custom Metadata

        /// <summary>
        /// Retrieves metadata of all apps that were pinned / tiled earlier or loaded on desktop.
        /// </summary>
        /// <returns></returns>
        public AppsCustomMetadata GetAppsCustomMetadata()
        {
            if (this.appsCustomMetadata == null) this.appsCustomMetadata = this.mainActivity.LocalStorageService.GetAppsCustomMetadataFromStorage();

            return this.appsCustomMetadata;
        }

        /// <summary>
        /// Handles update of icon packages for metadata in app custom info.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        /// <param name="iconPackPackageName"></param>
        /// <param name="newBitmap"></param>
        public void UpdateIconPackOfCustomMetadata(IAppUniqueInfo appUniqueInfo, string iconPackPackageName, Bitmap newBitmap)
        {
            var app = FindUniqueItem(this.GetAllInstalledApps(), appUniqueInfo);
            var appActivityInfo = app?.LauncherActivityInfo;
            var appsCustomMetadata = this.GetAppsCustomMetadata();
            appsCustomMetadata.AddIconPack(appUniqueInfo, appActivityInfo, iconPackPackageName, newBitmap);
            this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);
        }
        #endregion Apps Custom Metadata

        /// <summary>
        /// Processes shortcut pinning request.
        /// </summary>
        internal void ProcessShortcutPinning(Intent intent)
        {
            try
            {
                // Pin requests exist only from API 26 on. Any failure here is swallowed, so a bad
                // request is dropped silently.
                if (intent == null || (int)Build.VERSION.SdkInt < (int)BuildVersionCodes.O)
                {
                    return;
                }

                LauncherApps.PinItemRequest pinItemRequest = this.launcherAppsService.GetPinItemRequest(intent);

                if (pinItemRequest == null || !pinItemRequest.IsValid)
                {
                    return;
                }

                if (pinItemRequest.RequestType == PinItemRequestType.Shortcut)
                {
                    this.AcceptShortcutPinning(pinItemRequest);
                }
            }
            catch { }
        }

        private void AcceptShortcutPinning(LauncherApps.PinItemRequest pinItemRequest)
        {
            ShortcutInfo shortcutInfo = pinItemRequest.ShortcutInfo;

            // A shortcut whose activity comes from another package is refused and never accepted.
            if(shortcutInfo.Activity.PackageName != shortcutInfo.Package)
            {
                return;
            }
            
            pinItemRequest.Accept();
            Drawable drawable = this.launcherAppsService.GetShortcutBadgedIconDrawable(shortcutInfo, 1);
            Bitmap bitmap = BaseUtilities.ConvertDrawableToBitmap(this.mainActivity, drawable);
            string shortcutLabel = shortcutInfo.Label();

            // The stored package joins the shortcut's package and id with "||||". LaunchShortcut
            // receives the two parts separately.
            this.AcceptPinDesktopShortcut(shortcutInfo.Package + "||||" + shortcutInfo.Id, shortcutLabel, bitmap);
        }

        public void LaunchShortcut(string shortcutPackage, string shortcutId)
        {
            Exception exception = null;
            try
            {
                UserHandle userHandle = Process.MyUserHandle();
                launcherAppsService.StartShortcut(shortcutPackage, shortcutId, null, null, userHandle);
            }
            catch (ActivityNotFoundException) {
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.shortcutActivityNotFoundErrorMessage);
            }
            catch (Exception ex)
            {
                exception = ex;
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.shortcutLaunchErrorMessage);
            }

            // At most one error email is sent for each service instance. The activity-not-found
            // case never sends one.
            if(exception != null && !sentEmail)
            {
                sentEmail = true;
                string EmailMessage = $"Method:AppServiceBase.LaunchShortcut. Package={shortcutPackage}, ShortCutId={shortcutId}";
                BaseUtilities.SendEmailForBenignException(this.mainActivity, exception, EmailMessage);
            }
        }

        public void SaveAppsCustomMetadataToStorage()
        {
            var appsCustomMetadata = this.GetAppsCustomMetadata();
            this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);
        }

        #region Custom Label Metadata
        /// <summary>
        /// Updates custom metadata for the provided app.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        public void UpdateLabelOfCustomMetadata(IAppUniqueInfo appUniqueInfo)
        {
            var app = FindUniqueItem(this.GetAllInstalledApps(), appUniqueInfo);
            var newLabel = appUniqueInfo.Label;
            var appActivityInfo = app?.LauncherActivityInfo;
            var appsCustomMetadata = this.GetAppsCustomMetadata();

            if (app == null)
            {
                // Due to some reason app was removed, try to update the folder, if it was folder that was removed.
                if (appsCustomMetadata.TryUpdatingLabelForFolder(appUniqueInfo, appActivityInfo, newLabel))
                {
                    this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);
                }
            }
            else
            {
                appsCustomMetadata.AddLabel(appUniqueInfo, appActivityInfo, newLabel);
                this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);
                app.Label = newLabel;
            }

            UpdateAppLabelForVariousViews(appUniqueInfo, newLabel);
        }

        /// <summary>
        /// Removes app label entry from <see cref="AppsCustomMetadata"/>.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        public void RemoveLabelFromCustomMetadata(IAppUniqueInfo appUniqueInfo)
        {
            var appsCustomMetadata = this.GetAppsCustomMetadata();
            appsCustomMetadata.RemoveLabel(appUniqueInfo);
            this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);

            var app = FindUniqueItem(this.GetAllInstalledApps(), appUniqueInfo);

            if (app != null)
            {
                var newLabel = app.LauncherActivityInfo.Label;
                app.Label = newLabel;
                UpdateAppLabelForVariousViews(appUniqueInfo, newLabel);
            }
        }

        /// <summary>
        /// Removes custom icon for app and saves the app metadata to local storage.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        public void RemoveIconFromCustomMetadata(IAppUniqueInfo appUniqueInfo)
        {
            var appsCustomMetadata = this.GetAppsCustomMetadata();
            appsCustomMetadata.RemoveIcon(appUniqueInfo);
            this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);
        }

        /// <summary>
        /// Removes app metadata from <see cref="AppsCustomMetadata"/>.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        private void RemoveCustomMetadata(IAppUniqueInfo appUniqueInfo)
        {
            var appsCustomMetadata = this.GetAppsCustomMetadata();
            appsCustomMetadata.Remove(appUniqueInfo);
            this.mainActivity.LocalStorageService.SaveAppsCustomMetadataToStorage(appsCustomMetadata);
        }

        /// <summary>
        /// Updates label in tiled app, desktop-app and recently used app. Invokes various events to update label in respective views.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        /// <param name="newLabel"></param>
        private void UpdateAppLabelForVariousViews(IAppUniqueInfo appUniqueInfo, string newLabel)
        {
            var tiledApp = FindUniqueItem(this.GetTiledApps(), appUniqueInfo);

            if (tiledApp != null)
            {
                tiledApp.Label = newLabel;
                this.OnTileAppChanged();
            }

            var desktopApp = FindUniqueItem(this.GetDesktopApps(), appUniqueInfo);

            if (desktopApp != null)
            {
                desktopApp.Label = newLabel;
                this.OnDesktopAppChanged(appUniqueInfo);
            }

            var recentApp = FindUniqueItem(this.GetRecentlyUsedApps(), appUniqueInfo);

            if (recentApp != null)
            {
                recentApp.Label = newLabel;
            }

            this.RecentlyUsedAppsChanged?.Invoke(this, new EventArgs());
            this.AppLabelChanged?.Invoke(this, new EventArgs());
        }
        #endregion Custom Label Metadata
        #region Recent Apps

        /// <summary>
        /// Gets the list of recently used apps <see cref="recentlyUsedApps"/> and if it is null, loads all the apps information.
        /// </summary>
        /// <returns></returns>
        public List<App> GetRecentlyUsedApps()
        {
            if (this.recentlyUsedApps == null)
            {
                this.LoadApps();
            }

            return this.recentlyUsedApps;
        }

        /// <summary>
        /// Fetches list of <see cref="DesktopApp"/>. If <see cref="desktopApps"/> is null, then reloads app list.
        /// </summary>
        /// <returns></returns>
        public List<DesktopApp> GetDesktopApps()
        {
            if (this.desktopApps == null)
            {
                this.LoadApps();
            }

            return this.desktopApps;
        }
        #endregion Recent Apps

        #region Add Apps To View

        /// <summary>
        /// Adds the specified apps to the corresponding view, current <see cref="App.AppType"/>'s state.
        /// </summary>
        /// <param name="appUniqueInfoList">The application unique information list.</param>
        /// <param name="folderPackage">The folder package.</param>
        public void AddAppsToDesktopView(IEnumerable<IAppUniqueInfo> appUniqueInfoList, string folderPackage = null)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            var apps = new List<App>();

            foreach (var appUniqueInfo in appUniqueInfoList)
            {
                App app = FindUniqueItem(this.GetDesktopApps(), appUniqueInfo);

                if (app == null) app = FindUniqueItem(this.GetAllInstalledApps(), appUniqueInfo);

                if (app != null)
                {
                    apps.Add(app);
                }
            }

            this.AddAppsToDesktopView(apps, folderPackage);
        }

        /// <summary>
        /// Invokes the action asks desktop to add app on desktop.
        /// </summary>
        /// <param name="apps">The application.</param>
        /// <param name="folderPackage">The folder package.</param>
        public void AddAppsToDesktopView(List<App> apps, string folderPackage = null)
        {
            // A folder id that is not on the desktop falls back to the root instead of hiding the
            // apps.
            if (!string.IsNullOrEmpty(folderPackage) && !this.IsValidDesktopFolder(folderPackage)) folderPackage = null;

            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            if (apps.Count > 0)
            {
                this.DesktopAppsAddedAsync?.Invoke(this, new AppListEventArgs(apps, folderPackage));
            }
        }

        /// <summary>
        /// Shows the desktop and asks it to highlight the provided app, or the folder that contains it.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        public void HighlightDesktopApp(IAppUniqueInfo appUniqueInfo)
        {
            this.mainActivity.WindowsManagerBase.ShowDesktop(true, true);
            BaseUtilities.UpdateDynamicViewsVisibility(this.mainActivity, null, out _, false);
            var desktopApp = FindUniqueItem(this.GetDesktopApps(), appUniqueInfo);

            if (desktopApp != null)
            {
                // An app inside a folder cannot be shown by itself, so its folder is highlighted
                // instead.
                appUniqueInfo = !string.IsNullOrEmpty(desktopApp.ParentId) ? new AppUniqueInfo(desktopApp.ParentId, null) : appUniqueInfo;
                this.RequestToHighlightDesktopApp?.Invoke(this, new AppUniqueInfoEventArgs(appUniqueInfo));
            }
        }

        #endregion Add Apps To View

        #region App Checkers

        /// <summary>
        /// Detects whether the provided app is tiled or not.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        /// <returns></returns>
        public bool IsAppTiled(IAppUniqueInfo appUniqueInfo)
        {
            return FindUniqueItem(this.GetTiledApps(), appUniqueInfo) != null;
        }

        /// <summary>
        /// Detects whether the provided app is pinned or not.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        /// <returns></returns>
        public bool IsAppPinned(IAppUniqueInfo appUniqueInfo)
        {
            return FindUniqueItem(this.GetPinnedApps(), appUniqueInfo) != null;
        }

        /// <summary>
        /// Detects whether the provided app is added on the desktop as an app or not.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        /// <returns></returns>
        public bool IsAppOnDesktop(IAppUniqueInfo appUniqueInfo)
        {
            return FindUniqueItem(this.GetDesktopApps(), appUniqueInfo) != null;
        }
        #endregion App Checkers

        #region Pin Apps
        /// <summary>
        /// Pins a set of the apps.
        /// </summary>
        /// <param name="appUniqueInfoList"></param>
        /// <param name="pinToTaskBar"></param>
        public void PinApps(IEnumerable<IAppUniqueInfo> appUniqueInfoList, bool pinToTaskBar = false)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            // Locked tiles block tiling only. Pinning to the taskbar still works.
            if (!pinToTaskBar && this.mainActivity.LauncherSettings.LockTiledApps)
            {
                return;
            }

            var apps = pinToTaskBar ? this.GetPinnedApps() : this.GetTiledApps();
            var appsToBeAdded = appUniqueInfoList.Where(appUniqueInfo => FindUniqueItem(apps, appUniqueInfo) == null);
            var totalListOfSecuredAppPackages = this.GetSecuredAppPackages();
            // Contains uses the element's own equality, not the package-and-name rule of
            // FindUniqueItem.
            var filteredAppsToBeAdded = appsToBeAdded.Where(t => !totalListOfSecuredAppPackages.Contains(t));

            // Count() runs both lazy queries again. Their sources must not change between here and
            // the loop below.
            if (filteredAppsToBeAdded.Count() < appsToBeAdded.Count())
            {
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.startView_pinnedApps_SecureAppAddWarning);
            }

            var appsToBeAddedLs = new List<App>();

            foreach (var appUniqueInfo in filteredAppsToBeAdded)
            {
                // The desktop entry is preferred so that its custom label and security flag come
                // along. The tiled and installed lists are fallbacks.
                App app = FindUniqueItem(this.GetDesktopApps(), appUniqueInfo);

                if (app == null) app = FindUniqueItem(this.GetTiledApps(), appUniqueInfo);

                if (app == null) app = FindUniqueItem(this.GetAllInstalledApps(), appUniqueInfo);

                if (app != null)
                {
                    appsToBeAddedLs.Add(app);
                }
            }

            if (!appsToBeAddedLs.Any())
            {
                return;
            }

            // The found instances are added by reference, so one object can be shared between the
            // desktop list and the tile or pin list.
            apps.AddRange(appsToBeAddedLs);

            if (pinToTaskBar)
            {
                this.AppsPinned?.Invoke(this, new AppListEventArgs(appsToBeAddedLs, null));
                this.SavePinnedAppsToStorage();
            }
            else
            {
                this.AppsTiled?.Invoke(this, new AppListEventArgs(appsToBeAddedLs, null));
                this.SaveTiledAppsToStorage();
                // The toast shows the number of apps actually added after duplicates and secured
                // apps are removed, for example 2 when 3 are dropped and 1 is already tiled.
                var tileCount = string.Format(this.mainActivity.GetString(Resource.String.app_service_appsTiledFormat), appsToBeAddedLs.Count);
                BaseUtilities.ShowToast(this.mainActivity, tileCount);
            }
        }
        #endregion Pin Apps
        #region Load App

        /// <summary>
        /// Removes app from recently used apps <see cref="recentlyUsedApps"/> and stores the recently used apps to local storage.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        public void RemoveRecentApp(IAppUniqueInfo appUniqueInfo)
        {
            var recentApps = this.GetRecentlyUsedApps();
            recentApps.RemoveAll(t => t.PackageName == appUniqueInfo.PackageName && (string.IsNullOrEmpty(appUniqueInfo.Name) || t.Name == appUniqueInfo.Name));
            this.mainActivity.LocalStorageService.SaveRecentlyUsedAppsToStorage(recentApps);
            this.RecentlyUsedAppsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Launches the specified app
        /// </summary>
        /// <param name="appName">The app name.</param>
        /// <param name="appPackageName">Name of the application package.</param>
        public void LaunchApp(string appName, string appPackageName)
        {
            try
            {
                // workingDual is set when the package carries a profile serial suffix. Those apps
                // go straight to the LauncherApps path below.
                var packageName = BaseUtilities.ParsePackageNameForDualApps(appPackageName, out var workingDual, out var workingDualProfileSerialNumber);

                if (!string.IsNullOrEmpty(packageName))
                {
                    if (!workingDual)
                    {
                        if (string.IsNullOrEmpty(appName))
                        {
                            // When no activity name is given, the first installed activity of the
                            // package is used.
                            var compareApp = FindAllItems(this.GetAllInstalledApps(), packageName).FirstOrDefault();

                            if (compareApp != null)
                            {
                                appName = compareApp.Name;
                            }
                        }

                        var activityName = appName != null ? new ComponentName(packageName, appName) : null;
                        // The indexer throws when the serial is unknown. The outer catch turns
                        // that into the launch error toast.
                        var userHandle = mainActivity.AppService.UserHandleDictionary[workingDualProfileSerialNumber];

                        if (userHandle != null)
                        {
                            this.launcherAppsService.StartMainActivity
                                (
                                activityName,
                                userHandle,
                                null,
                                null
                                );

                            return;
                        }
                    }
                    var countOfApps = FindAllItems(mainActivity.AppService.GetAllInstalledApps(), packageName).Count();
                    Intent launchIntent = this.mainActivity.PackageManager.GetLaunchIntentForPackage(packageName);

                    // A package with several launcher activities needs an explicit component.
                    // Otherwise the default launch intent would always open the same one.
                    if (countOfApps > 1)
                    {
                        launchIntent.SetComponent(new ComponentName(packageName, appName));
                    }

                    if (this.mainActivity.LauncherSettings.LaunchAppsInMultiScreen)
                    {
                        // Launching adjacent requires NewTask. MultipleTask is added only when a
                        // separate task for every launch is wanted.
                        launchIntent.AddFlags(ActivityFlags.LaunchAdjacent | ActivityFlags.NewTask);
                        if (this.mainActivity.LauncherSettings.LaunchAppsInMultiTask)
                        {
                            launchIntent.AddFlags(ActivityFlags.MultipleTask);
                        }
                    }

                    // If the package's launch intent fails, one more try is made with an explicit
                    // ActionMain component, and it needs an activity name.
                    if (!this.mainActivity.TryStartActivity(launchIntent))
                    {
                        launchIntent = new Intent(Intent.ActionMain);

                        if (!string.IsNullOrEmpty(appName))
                        {
                            launchIntent.SetComponent(new ComponentName(packageName, appName));
                            this.mainActivity.TryStartActivity(launchIntent, Resource.String.appLaunchErrorMessage);
                        }
                    }

                    // The original name, with any profile suffix, is recorded so that the recent
                    // entry matches the list entries.
                    mainActivity.AppService.UpdateRecentlyUsedAppsList(new AppUniqueInfo(appPackageName, appName));

                    if (!this.mainActivity.LauncherSettings.KeepNotificationIntactOnAppOpen) this.mainActivity.NotificationDataList.RemoveNotificationData(appPackageName);
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, $"LaunchApp. Exception: {e}");
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.appControl_appLaunchError);
            }
        }

        /// <summary>
        /// Updates the recently used apps list. Updates local storage <see cref="recentlyUsedApps"/>. Invokes <see cref="RecentlyUsedAppsChanged"/> event.
        /// </summary>
        /// <param name="recentlyUsedAppInfo"></param>
        public void UpdateRecentlyUsedAppsList(AppUniqueInfo recentlyUsedAppInfo)
        {
            // Only installed, non-hidden apps are recorded. Unknown packages return without
            // saving.
            var recentlyUsedApp = FindUniqueItem(this.GetAllInstalledApps(), recentlyUsedAppInfo);

            if (recentlyUsedApp == null) return;

            var recentApps = this.GetRecentlyUsedApps();

            // When the app is already first in the list, nothing changes, and saving and raising
            // the event are skipped.
            if (recentApps.Count > 0 && recentApps[0].PackageName == recentlyUsedApp.PackageName && (string.IsNullOrEmpty(recentlyUsedApp.Name) || recentApps[0].Name == recentlyUsedApp.Name))
            {
                return;
            }

            recentApps.RemoveAll(t => t.PackageName == recentlyUsedApp.PackageName && (string.IsNullOrEmpty(recentlyUsedApp.Name) || t.Name == recentlyUsedApp.Name));

            if (this.mainActivity.LauncherSettings.RecentViewAppsCount > 0)
            {
                // The list is trimmed to one below the limit before the insert. With a limit of 5
                // and 5 entries, one is removed, leaving 4, and the insert brings it back to 5.
                while (recentApps.Count >= this.mainActivity.LauncherSettings.RecentViewAppsCount)
                {
                    recentApps.RemoveAt(recentApps.Count - 1);
                }

                recentApps.Insert(0, recentlyUsedApp);
            }
            else
            {
                // A limit of 0 or less turns the recent list off, and it is cleared.
                recentApps.Clear();
            }

            this.mainActivity.LocalStorageService.SaveRecentlyUsedAppsToStorage(recentApps);
            this.RecentlyUsedAppsChanged?.Invoke(this, new EventArgs());
        }

        #endregion Load App

        #region Remove Apps From View

        /// <summary>
        /// Removes the specified apps and the apps inside the specified folders from the desktop view.
        /// </summary>
        /// <param name="appUniqueInfoList">The application unique information list.</param>
        public void RemoveAppsFromDesktopView(IEnumerable<IAppUniqueInfo> appUniqueInfoList)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            // The input is materialized once, because it is enumerated many times below and sent
            // to the removal event.
            appUniqueInfoList = appUniqueInfoList.ToArray();
            var desktopApps = this.GetDesktopApps();
            // Besides the named apps, this also matches every child whose ParentId is one of the
            // named items, so deleting a folder removes its contents.
            var matchedApps = desktopApps.FindAll(t => appUniqueInfoList.Any(r => t.PackageName == r.PackageName && (!(!string.IsNullOrEmpty(t.Name) && !string.IsNullOrEmpty(r.Name)) || t.Name == r.Name)) || appUniqueInfoList.Any(r => r.PackageName == t.ParentId));
            bool anyFolderDeleted = false;

            if (matchedApps.Count > 0)
            {
                var desktopFolders = matchedApps.FindAll(app => app.AppType == AppType.Folder);
                // Folders are announced first, and their metadata is deleted before they leave the
                // list. False means they are folders, not shortcuts, so their metadata goes.
                this.OnDesktopFoldersOrShortcutsDeleted(desktopFolders, false);
                // Deleted folders are also taken off the tiles and then off the taskbar.
                this.UnpinApps(desktopFolders, false);
                this.UnpinApps(desktopFolders, true);

                // The secured-app cache is reset when anything secure is removed, whether a folder
                // or a member.
                if (desktopFolders.Any(t => t.IsSecure) || matchedApps.Any(t => t.IsSecure))
                {
                    anyFolderDeleted = true;
                }

                desktopApps.RemoveAll(t => matchedApps.Any(s => s.PackageName == t.PackageName && (!(!string.IsNullOrEmpty(t.Name) && !string.IsNullOrEmpty(s.Name)) || t.Name == s.Name)));
            }

            // This is raised and saved even when nothing matched, so listeners always hear of the
            // request.
            this.OnDesktopAppsRemoved(appUniqueInfoList);

            if (anyFolderDeleted)
            {
                this.ResetSecureAppsList();
            }
        }

        /// <summary>
        /// Invokes <see cref="DesktopFoldersOrShortcutsDeleted"/> to update desktop view. Updates <see cref="AppsCustomMetadata"/>.
        /// </summary>
        /// <param name="desktopApps"></param>
        private void OnDesktopFoldersOrShortcutsDeleted(List<DesktopApp> desktopApps, bool shortcuts)
        {
            DesktopFoldersOrShortcutsDeleted?.Invoke(this, new DesktopAppListEventArgs(desktopApps));

            if (!shortcuts)
                foreach (var cleanApp in desktopApps)
                {
                    this.RemoveCustomMetadata(cleanApp);
                }
        }

        #endregion Remove Apps From View

        #region Move Apps

        /// <summary>
        /// To be used to move apps - <paramref name="appUniqueInfoList"/> to folder - <paramref name="newFolderId"/>.
        /// </summary>
        /// <param name="appUniqueInfoList"></param>
        /// <param name="newFolderId"></param>
        /// <returns></returns>
        public bool MoveAppsToNewFolder(IEnumerable<IAppUniqueInfo> appUniqueInfoList, string newFolderId = null)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity)) return false;

            var desktopApps = this.GetDesktopApps();
            var previousParentId = string.Empty;
            var appsToMove = desktopApps.FindAll(t => appUniqueInfoList.Any(r => t.PackageName == r.PackageName && (!(!string.IsNullOrEmpty(t.Name) && !string.IsNullOrEmpty(r.Name)) || t.Name == r.Name)));

            if (appsToMove != null && appsToMove.Count > 0)
            {
                // Folder ids are GUID strings, as CreateNewFolder makes them. Any other value,
                // including the desktop's name, means the desktop root.
                if (!Guid.TryParse(newFolderId, out var result)) newFolderId = string.Empty;

                // The first app's parent stands for the whole selection, which assumes every app
                // in it comes from the same container.
                previousParentId = appsToMove[0].ParentId;

                // Null and empty both mean the desktop root, so a move between them counts as no
                // move. The method still returns true, since the request was handled.
                if (previousParentId == newFolderId || (string.IsNullOrEmpty(previousParentId) && string.IsNullOrEmpty(newFolderId)))
                {
                    BaseUtilities.ShowToast(this.mainActivity, Resource.String.app_service_movingTosameLocationMessage);
                    return true;
                }

                appsToMove.ForEach(t => t.ParentId = newFolderId);

                // Moving from the desktop into a folder removes the icons from the desktop grid.
                // Moving from a folder to the desktop adds them. A move between two folders only
                // needs the badge updates.
                if (string.IsNullOrEmpty(previousParentId) && !string.IsNullOrEmpty(newFolderId))
                {
                    this.OnDesktopAppsRemoved(appUniqueInfoList);
                }
                else if (!string.IsNullOrEmpty(previousParentId) && string.IsNullOrEmpty(newFolderId))
                {
                    this.AddAppsToDesktopView(appUniqueInfoList);
                }

                // Folder membership decides which apps are secured, so the cache is reset after
                // any move.
                this.ResetSecureAppsList();
                // Both the old and the new folder badges change when apps move between them.
                mainActivity.NotificationDataList.UpdateFolderBadgeCount(previousParentId);
                mainActivity.NotificationDataList.UpdateFolderBadgeCount(newFolderId);

                return true;
            }

            return false;
        }
            
        /// <summary>
        /// Updates badge count for corresponding folders.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async Task UpdateCorrespondingFolderBadgeCountOnAppNotificationDataChangedAsync(object sender, AppPackageListEventArgs e)
        {
            // Delay(0) completes at once, so the whole handler runs synchronously on the caller's
            // thread.
            await Task.Delay(0);
            e.PackageNames.ForEach
                (
                t =>
                    {
                        var apps = this.GetDesktopApps().FindAll(r => r.PackageName == t);

                        foreach (var matchingApp in apps)
                        {
                            // Each folder is updated once for every matching child, so a folder
                            // holding two entries of the package is updated twice.
                            if (!string.IsNullOrEmpty(matchingApp.ParentId)) this.mainActivity.NotificationDataList.UpdateFolderBadgeCount(matchingApp.ParentId);
                        }
                    }
                );
        }
        #endregion Move Apps

        /// <summary>
        /// Launches the app settings information page.
        /// </summary>
        /// <param name="packageName"></param>
        public void DisplayAppDetails(string packageName)
        {
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.SetData(Android.Net.Uri.Parse($"package:{packageName}"));
            var success = mainActivity.TryStartActivity(intent);

            if (!success)
            {
                // When the per-app details screen cannot be opened, the general app list in
                // settings is shown instead.
                intent = new Intent("android.settings.MANAGE_APPLICATIONS_SETTINGS");
                mainActivity.TryStartActivity(intent, Resource.String.appControl_appsDetailsErrorMessage);
            }
        }

        /// <summary>
        /// Removes the shortcut from desktop view if the app is uninstalled.
        /// </summary>
        /// <param name="packageNames"></param>
        private void RemoveShortcutsFromDesktopFolder(IList<string> packageNames)
        {
            // The removal is skipped while the package is still in the installed list. After
            // HideApp the list has been reloaded without the hidden package, so its entries are
            // removed.
            if (this.GetAllInstalledApps().Any(t => packageNames.Contains(t.PackageName))) return;
            var desktopApps = this.GetDesktopApps();
            var matchedApps = desktopApps.FindAll(t => packageNames.Contains(t.PackageName));

            if (matchedApps.Count > 0)
            {
                var appShortcuts = matchedApps.FindAll(app => app.AppType == AppType.Shortcut);
                // Passing true leaves the custom metadata of the shortcuts in place. Only folders
                // lose their metadata.
                OnDesktopFoldersOrShortcutsDeleted(appShortcuts, true);
                // Every matched entry for the package is removed, not only the shortcuts passed to
                // the event.
                desktopApps.RemoveAll(t => matchedApps.Any(s => s.PackageName == t.PackageName));
                this.SaveDesktopAppsToStorage();
            }
        }

        protected void SaveDesktopAppsToStorage()
        {
            var desktopApps = this.GetDesktopApps();
            this.mainActivity.LocalStorageService.SaveDesktopAppsToStorage(desktopApps);
        }

        protected void SaveTiledAppsToStorage()
        {
            var tiledApps = this.GetTiledApps();
            this.mainActivity.LocalStorageService.SaveTiledAppsToStorage(tiledApps);
        }

        protected void SavePinnedAppsToStorage()
        {
            var pinnedApps = this.GetPinnedApps();
            this.mainActivity.LocalStorageService.SavePinnedAppsToStorage(pinnedApps);
        }

        #region Unpin Apps

        /// <summary>
        /// Unpins a set of the apps.
        /// </summary>
        /// <param name="appUniqueInfoList"></param>
        /// <param name="fromTaskBar"></param>
        public void UnpinApps(IEnumerable<IAppUniqueInfo> appUniqueInfoList, bool fromTaskBar = false)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            if (!fromTaskBar && this.mainActivity.LauncherSettings.LockTiledApps)
            {
                return;
            }

            var apps = fromTaskBar ? this.GetPinnedApps() : this.GetTiledApps();
            int existingAppsCount = apps.Count;
            // Null entries in the list are skipped. An entry with an empty Name in the request
            // removes every activity of that package.
            apps.RemoveAll(t => appUniqueInfoList.Any(s => t != null && s.PackageName == t.PackageName && (string.IsNullOrEmpty(s.Name) || s.Name == t.Name)));
            int modifiedApps = existingAppsCount - apps.Count;

            // Saving and the change event are skipped when nothing was removed.
            if (modifiedApps > 0)
            {
                // Fire event for saving apps to storage
                if (fromTaskBar)
                    this.OnAppUnpinned();
                else
                    this.OnAppUnTiled();
            }
        }

        /// <summary>
        /// Resets all the secured apps list and invokes various events to update number of apps in some groups and tile groups.
        /// </summary>
        private void ResetSecureAppsList()
        {
            this.securedAppPackages = null;
            this.AppsRemovedOrAddedAsync?.Invoke(this, new EventArgs());
            this.TiledAppsChanged?.Invoke(this, new EventArgs());
            this.PinnedAppsChanged?.Invoke(this, new EventArgs());
            this.RecentlyUsedAppsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Updates the properties of the app identified by the <paramref name="appUniqueInfo"/>, if security changes, invokes <see cref="FolderSecurityChanged"/> event and saves the app details to local storage. Invokes <see cref="DesktopAppChangedAsync"/> event.
        /// </summary>
        /// <param name="newLabel"></param>
        /// <param name="appUniqueInfo"></param>
        /// <param name="parentId"></param>
        /// <param name="newIsSecure"></param>
        public void UpdateAppLocationToLocalStorage(string newLabel, IAppUniqueInfo appUniqueInfo, string parentId, bool newIsSecure)
        {
            // The ones are placeholder grid and span values, and desktop 1 is passed as the
            // desktop id. Callers that care about position must use the full overload.
            this.UpdateDesktopAppLocationToLocalStorage(newLabel, appUniqueInfo, 1, 1, 1, 1, 1, parentId, newIsSecure);
        }

        /// <summary>
        /// Updates the properties of the app identified by the <paramref name="appUniqueInfo"/>, if security changes, invokes <see cref="FolderSecurityChanged"/> event and saves the app details to local storage. Invokes <see cref="DesktopAppChangedAsync"/> event.
        /// </summary>
        /// <param name="newLabel"></param>
        /// <param name="appUniqueInfo"></param>
        /// <param name="newGridX"></param>
        /// <param name="newGridY"></param>
        /// <param name="newSpanX"></param>
        /// <param name="newSpanY"></param>
        /// <param name="desktopId"></param>
        /// <param name="parentId"></param>
        /// <param name="newIsSecure"></param>
        public void UpdateDesktopAppLocationToLocalStorage(string newLabel, IAppUniqueInfo appUniqueInfo, int newGridX, int newGridY, int newSpanX, int newSpanY, int? desktopId, string parentId, bool newIsSecure)
        {
            var desktopApp = FindUniqueItem(this.GetDesktopApps(), appUniqueInfo);

            if (desktopApp != null)
            {
                var oldLabel = desktopApp.Label;
                desktopApp.Label = newLabel;
                desktopApp.GridX = newGridX;
                desktopApp.GridY = newGridY;
                desktopApp.SpanX = newSpanX;
                desktopApp.SpanY = newSpanY;
                // A null parentId does not count as a change, but it is still written below and
                // clears the folder.
                var parentIdChanged = (parentId != null && desktopApp.ParentId != parentId);
                desktopApp.ParentId = parentId;

                var isSecureChanged = desktopApp.IsSecure != newIsSecure;
                desktopApp.IsSecure = newIsSecure;

                if (parentIdChanged)
                {
                    // By this point ParentId already holds the new value, so only the new folder's
                    // badge is refreshed here.
                    mainActivity.NotificationDataList.UpdateFolderBadgeCount(desktopApp.ParentId);
                    this.ResetSecureAppsList();
                }


                if (desktopId != null && desktopApp.DesktopId != desktopId.Value)
                {
                    desktopApp.DesktopId = desktopId.Value;
                }

                // Update only the information that user has modified on the tiled app and pinned app.
                if (oldLabel != newLabel || isSecureChanged)
                {
                    var tiledApp = FindUniqueItem(this.GetTiledApps(), appUniqueInfo);

                    if (tiledApp != null)
                    {
                        tiledApp.Label = newLabel;
                        tiledApp.IsSecure = newIsSecure;

                        // When security also changed, the reset below already raises
                        // TiledAppsChanged, so it is not raised here as well.
                        if (oldLabel != newLabel && isSecureChanged == false)
                        {
                            this.OnTileAppChanged();
                        }
                    }
                }

                if (isSecureChanged)
                {
                    // Security changes are also copied to the taskbar entry. A change of label
                    // alone is not.
                    var pinnedApp = FindUniqueItem(this.GetPinnedApps(), appUniqueInfo);

                    if (pinnedApp != null)
                    {
                        pinnedApp.Label = newLabel;
                        pinnedApp.IsSecure = newIsSecure;
                    }

                    this.ResetSecureAppsList();
                    FolderSecurityChanged?.Invoke(this, new FolderSecurityEventArgs(appUniqueInfo.PackageName, newIsSecure));
                    this.mainActivity.NotificationDataList.UpdateFolderBadgeCount(appUniqueInfo.PackageName);
                }

                // All three lists are saved, since a tile or pin may share or copy properties of
                // the desktop entry.
                this.SaveDesktopAppsToStorage();
                this.SaveTiledAppsToStorage();
                this.SavePinnedAppsToStorage();
                this.OnDesktopAppChanged(appUniqueInfo);
            }
        }
        #endregion Unpin Apps

        public static T? FindUniqueItem<T>(IEnumerable<T> listOfItems, IAppUniqueInfo appUniqueInfo) where T : IAppUniqueInfo
        {
            if (listOfItems == null) return default(T);

            // A match needs equal package names. It also needs either equal activity names, or an
            // empty name on at least one side. An entry saved without a name therefore matches
            // every activity of that package, and the first one in list order wins. Example:
            // searching for ("com.x", "") against [("com.x", "A"), ("com.x", "B")] returns "A".
            return listOfItems.FirstOrDefault(t => t != null && t.PackageName == appUniqueInfo.PackageName && (!(!string.IsNullOrEmpty(t.Name) && !string.IsNullOrEmpty(appUniqueInfo.Name)) || t.Name == appUniqueInfo.Name));
        }
        public static IEnumerable<T> FindAllItems<T>(IEnumerable<T> listOfItems, string packageName) where T : IAppUniqueInfo
        {
            if (listOfItems == null) return Array.Empty<T>();

            return listOfItems.Where(t => t != null && t.PackageName == packageName);
        }

        #region Invoke App Changed
        /// <summary>
        /// Invokes an event <see cref="DesktopAppChangedAsync"/> to update folder name.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        private void OnDesktopAppChanged(IAppUniqueInfo appUniqueInfo)
        {
            DesktopAppChangedAsync?.Invoke(this, new AppUniqueInfoEventArgs(appUniqueInfo));
        }
        #endregion Invoke App Changed

        #region Move Pinned App

        /// <summary>
        /// Moves the pinned app for the app specified by <paramref name="appUniqueInfo"/> up once in list.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        /// <param name="fromTaskBar"></param>
        public void MovePinnedAppUp(IAppUniqueInfo appUniqueInfo, bool fromTaskBar = false)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            var apps = fromTaskBar ? this.GetPinnedApps() : this.GetTiledApps();
            var pinnedApp = FindUniqueItem(apps, appUniqueInfo);

            if (pinnedApp != null)
            {
                int originalIndex;
                int finalIndex;

                originalIndex = apps.IndexOf(pinnedApp);
                finalIndex = originalIndex - 1;

                this.ShufflePinnedApp(apps, pinnedApp, originalIndex, finalIndex, fromTaskBar);
            }
        }


        /// <summary>
        /// Moves pinned app from <paramref name="currentAppUniqueInfo"/> location to <paramref name="destinationAppUniqueInfo"/> position. Saves the sort ranking of those apps in local storage.
        /// </summary>
        /// <param name="currentAppUniqueInfo"></param>
        /// <param name="destinationAppUniqueInfo"></param>
        /// <param name="fromTaskBar"></param>
        public void MovePinnedApp(IAppUniqueInfo currentAppUniqueInfo, IAppUniqueInfo destinationAppUniqueInfo, bool fromTaskBar = false)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            int originalIndex;
            int finalIndex;
            var apps = fromTaskBar ? this.GetPinnedApps() : this.GetTiledApps();
            var originalApp = FindUniqueItem(apps, currentAppUniqueInfo);
            var destinationApp = FindUniqueItem(apps, destinationAppUniqueInfo);

            if (originalApp != null && destinationApp != null)
            {
                originalIndex = apps.IndexOf(originalApp);
                finalIndex = apps.IndexOf(destinationApp);
                this.ShufflePinnedApp(apps, originalApp, originalIndex, finalIndex, fromTaskBar);
            }
        }

        /// <summary>
        /// Moves pinned app from <paramref name="originalIndex"/> location to <paramref name="finalIndex"/> position. Saves the sort ranking of those apps in local storage.
        /// </summary>
        /// <param name="apps"></param>
        /// <param name="pinnedApp"></param>
        /// <param name="originalIndex"></param>
        /// <param name="finalIndex"></param>
        /// <param name="fromTaskBar"></param>
        private void ShufflePinnedApp(List<App> apps, App pinnedApp, int originalIndex, int finalIndex, bool fromTaskBar = false)
        {
            try
            {
                // finalIndex below 0 makes moving the top item up do nothing. An equal index does
                // nothing as well.
                if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity) || apps == null || pinnedApp == null || apps.Count == 0 || finalIndex < 0 || originalIndex == finalIndex)
                {
                    return;
                }

                if (pinnedApp != null)
                {
                    // The insert index applies to the list after the removal. Example: [A,B,C]
                    // with A moved to C's index 2 becomes [B,C] and then [B,C,A].
                    apps.RemoveAt(originalIndex);
                    apps.Insert(finalIndex, pinnedApp);

                    if (fromTaskBar)
                    {
                        // This writes the list's order. The SortRank values are not changed here.
                        this.mainActivity.LocalStorageService.SavePinnedAppsToStorage(apps);
                        this.OnPinnedAppChanged();
                    }
                    else
                    {
                        this.mainActivity.LocalStorageService.SaveTiledAppsToStorage(apps);
                        this.OnTileAppChanged();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Invokes the tiledapp changed event, so that desktop can update list of app groups.
        /// </summary>
        private void OnTileAppChanged()
        {
            TiledAppsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Invokes the pinned-app changed event, so that desktop can update list of taskpanels.
        /// </summary>
        private void OnPinnedAppChanged()
        {
            PinnedAppsChanged?.Invoke(this, new EventArgs());
        }

        #endregion Move Pinned App

        /// <summary>
        /// Updates folder with folder label (<see cref="DesktopApp.Label"/>) and saves it to local storage.
        /// </summary>
        /// <param name="appUniqueInfo"></param>
        public void RenameFolderAndSaveToLocalStorage(IAppUniqueInfo appUniqueInfo)
        {
            var desktopApp = FindUniqueItem(this.GetDesktopApps(), appUniqueInfo);
            desktopApp.Label = appUniqueInfo.Label;
            this.SaveDesktopAppsToStorage();
        }

        /// <summary>
        /// Adds list of apps to the desktop app list and saves the list of desktop apps to local storage.
        /// </summary>
        /// <param name="newApps"></param>
        public void AddDesktopAppsToLocalStorage(IList<DesktopApp> newApps)
        {
            // At this point the apps are already on the desktop, so no need to invoke event for UI update for pinning apps.
            var desktopApps = this.GetDesktopApps();
            // Entries that match the new apps by package and name are replaced rather than
            // duplicated.
            desktopApps.RemoveAll(t => FindUniqueItem(newApps, t) != null);
            desktopApps.AddRange(newApps);
            this.SaveDesktopAppsToStorage();
        }

        /// <summary>
        /// Invokes the event <see cref="DesktopAppsRemovedAsync"/> and saves the list of updated desktop apps to local storage.
        /// </summary>
        /// <param name="appUniqueInfoList"></param>
        private void OnDesktopAppsRemoved(IEnumerable<IAppUniqueInfo> appUniqueInfoList)
        {
            DesktopAppsRemovedAsync?.Invoke(this, new AppUniqueInfoListEventArgs(appUniqueInfoList));
            this.SaveDesktopAppsToStorage();
        }

        /// <summary>
        /// Invokes <see cref="SaveTiledAppsToStorage"/> and <see cref="OnTileAppChanged"/> events.
        /// </summary>
        private void OnAppUnTiled()
        {
            this.SaveTiledAppsToStorage();
            this.OnTileAppChanged();
        }

        /// <summary>
        /// Invokes <see cref="SavePinnedAppsToStorage"/> and <see cref="OnPinnedAppChanged"/> events.
        /// </summary>
        private void OnAppUnpinned()
        {
            this.SavePinnedAppsToStorage();
            this.OnPinnedAppChanged();
        }

        /// <summary>
        /// Handles callbacks of activities through <see cref="MainActivityBase.ActivityResultCalled"/> event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainActivityBase_ActivityResultCalled(object? sender, ActivityResultEventArgs e)
        {
            // The request codes must match those used where each activity is started: PICK_SHORTCUT
            // in AddShortcut and CREATE_SHORTCUT in ConfigureShortcut. The others come from the
            // widget host.
            if (e.ResultCode == Android.App.Result.Ok)
            {
                switch (e.RequestCode)
                {
                    case ActivityRequestCodes.PICK_APPWIDGET:
                        this.mainActivity.AppWidgetHost.AddPickedWidget(e.Data);
                        break;

                    case ActivityRequestCodes.CONFIGURE_APPWIDGET:
                        CreateAppWidgetAfterConfiguring(e.Data);
                        break;

                    case ActivityRequestCodes.PICK_SHORTCUT:
                        this.ConfigureShortcut(e.Data);
                        break;

                    case ActivityRequestCodes.CREATE_SHORTCUT:
                        this.CreateShortcut(e.Data);
                        break;

                    case ActivityRequestCodes.REQUEST_BIND_APPWIDGET:
                        this.mainActivity.AppWidgetHost.AddWidget(e.Data);
                        break;
                }
            }
            else
            {
                if (e.RequestCode == ActivityRequestCodes.PICK_APPWIDGET && e.Data != null)
                {
                    // -1 means no widget id was given. A cancelled widget pick frees the id it had
                    // already allocated.
                    var appWidgetId = e.Data.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, -1);

                    if (appWidgetId != -1)
                    {
                        this.mainActivity.AppWidgetHost.DeleteAppWidgetId(appWidgetId);
                    }
                }
                else if (e.RequestCode == ActivityRequestCodes.CREATE_SHORTCUT || e.RequestCode == ActivityRequestCodes.PICK_SHORTCUT)
                {
                    BaseUtilities.ShowToast(this.mainActivity, Resource.String.app_service_shortcut_launch_failed);
                }
            }
        }

        /// <summary>
        /// Creates a new folder and adds on it on the desktop view <see cref="AddAppsToDesktopView"/>.
        /// </summary>
        public void CreateNewFolder()
        {
            // The new folder's id is a fresh GUID. MoveAppsToNewFolder relies on that when it
            // checks folder ids.
            var folder = new App { PackageName = Guid.NewGuid().ToString(), AppType = AppType.Folder, Label = this.mainActivity.GetString(Resource.String.folder_label) };
            this.AddAppsToDesktopView(new List<App> { folder });
        }

        /// <summary>
        /// Handles result after widget configuration and adds widget to desktop view.
        /// </summary>
        private void CreateAppWidgetAfterConfiguring(Intent data)
        {
            if (data != null && data.Extras != null)
            {
                // A missing id comes through as -1 and is still passed on.
                var appWidgetId = data.Extras.GetInt(AppWidgetManager.ExtraAppwidgetId, -1);

                // Add widget to desktop view.
                this.AddAppWidgetToDesktopView(appWidgetId);
            }
            else
            {
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.widgetCreationErrorMessage);
            }
        }

        /// <summary>
        /// Adds widget to the DesktopControl with the provided widget-id.
        /// </summary>
        /// <param name="widgetId"></param>
        public void AddAppWidgetToDesktopView(int widgetId)
        {
            var app = new App
            {
                PackageName = mainActivity.AppWidgetHost.GetWidgetPackageName(widgetId),
                AppType = AppType.Widget
            };

            this.AddAppsToDesktopView(new List<App> { app });
        }

        /// <summary>
        /// Adds shortcut only (not the actual app) associated with desktop / pinned apps.
        /// </summary>
        public void AddShortcut()
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            Intent intent = new Intent(Intent.ActionPickActivity);
            Intent createShortcutIntent = new Intent(Intent.ActionCreateShortcut);
            intent.PutExtra(Intent.ExtraIntent, createShortcutIntent);
            this.mainActivity.TryStartActivityForResult(intent, ActivityRequestCodes.PICK_SHORTCUT, Resource.String.shortcutCreationErrorMessage, additionalMessageToLog: "Method:AppService.AddShortcut");
        }

        /// <summary>
        /// Handles configuration of shortcut.
        /// </summary>
        /// <param name="data"></param>
        private void ConfigureShortcut(Intent data)
        {
            this.mainActivity.TryStartActivityForResult(data, ActivityRequestCodes.CREATE_SHORTCUT, Resource.String.shortcutCreationErrorMessage, additionalMessageToLog: "Method:AppService.ConfigureShortcut", sendEmailForError: false);
        }

        /// <summary>
        /// Handles shortcut creation intent data received from activity and adds the shortcut on desktop view.
        /// </summary>
        /// <param name="intent"></param>
        private async Task CreateShortcut(Intent intent)
        {
            try
            {
                var iconResource = (Intent.ShortcutIconResource)intent.GetParcelableExtra(Intent.ExtraShortcutIconResource);
                var bitmapIcon = (Bitmap)intent.GetParcelableExtra(Intent.ExtraShortcutIcon);
                var shortIntent = (Intent)intent.GetParcelableExtra(Intent.ExtraShortcutIntent); 

                // Without a wrapped intent, the result intent itself is stored as the shortcut.
                if (shortIntent == null) shortIntent = intent;
                var shortcutLabel = intent.GetStringExtra(Intent.ExtraShortcutName);

                if (string.IsNullOrEmpty(shortcutLabel))
                {
                    shortcutLabel = this.mainActivity.GetString(Resource.String.shortcut_label);
                }

                // The icon is chosen in this order: an embedded bitmap, then an icon resource from
                // the source package, then the icon of an installed app whose package matches the
                // intent's component.
                if (bitmapIcon == null)
                {
                    if (iconResource != null)
                    {
                        Android.Content.Res.Resources resources = null;

                        try
                        {
                            resources = this.mainActivity.PackageManager.GetResourcesForApplication(iconResource.PackageName);
                        }
                        catch (Exception ex)
                        {
                            BaseUtilities.SendEmailForBenignException(this.mainActivity, ex, "Method:AppService.CreateShortcut");
                        }

                        if (resources != null)
                        {
                            var id = resources.GetIdentifier(iconResource.ResourceName, null, null);
                            var drawable = resources.GetDrawable(id);
                            bitmapIcon = BaseUtilities.ConvertDrawableToBitmap(this.mainActivity, drawable);
                        }
                    }
                }

                if (bitmapIcon == null && intent.Component != null && !string.IsNullOrEmpty(intent.Component.PackageName))
                {
                    var packageName = intent.Component.PackageName;
                    var app = this.GetAllInstalledApps().FirstOrDefault(t => t.PackageName == packageName);

                    if (app != null)
                    {
                        bitmapIcon = BaseUtilities.ConvertDrawableToBitmap(this.mainActivity, await this.LoadIcon(app));
                    }
                }

                if (shortcutLabel != null && shortIntent != null)
                {
                    // The shortcut's intent is stored as a URI string in PackageName, so that it
                    // can be rebuilt when the shortcut is launched.
                    var packageName = shortIntent.ToUri(IntentUriType.None);
                    AddShortcutToDesktopView(packageName, shortcutLabel, bitmapIcon);
                }
                else
                {
                    BaseUtilities.ShowToast(this.mainActivity, Resource.String.app_service_shortcut_launch_failed);
                }
            }
            catch(Exception ex)
            {
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.app_service_shortcut_launch_failed);
                BaseUtilities.SendEmailForBenignException(this.mainActivity, ex, "AppService.CreateShortcut");
            }
        }

        /// <summary>
        /// Adds a shortcut with the provided label and icon to the desktop view.
        /// </summary>
        private void AddShortcutToDesktopView(string packageName, string shortcutLabel, Bitmap bitmapIcon)
        {
            if (!string.IsNullOrEmpty(packageName))
            {
                var app = new App { Label = shortcutLabel, PackageName = packageName, AppType = AppType.Shortcut, ShortcutBitmap = bitmapIcon };
                this.AddAppsToDesktopView(new List<App> { app });
            }
            else
            {
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.app_service_shortcut_launch_failed);
            }
        }

        /// <summary>
        /// Asks(adds) desktop to place a shortcut on desktop.
        /// </summary>
        /// <param name="feControl"></param>
        /// <param name="parentFolderId"></param>
        public void CreateDesktopShortcut(IAppInfo feControl, string parentFolderId = null)
        {
            if (BaseUtilities.IsAppLayoutFrozen(this.mainActivity))
                return;

            // Anything that is not a SystemFile becomes a folder shortcut.
            var appType = feControl.AppType == AppType.SystemFile ? AppType.SystemFileShortcut : AppType.SystemFolderShortcut;
            var app = new App { Label = feControl.Label, PackageName = feControl.PackageName, AppType = appType, Name = feControl.Name, ShortcutBitmap = feControl.ShortcutBitmap , IconResource = feControl.IconResource};
            this.AddAppsToDesktopView(new List<App> { app }, parentFolderId);
            BaseUtilities.ShowToast(this.mainActivity, Resource.String.folder_view_createdShortcutOnDesktop);
        }

        /// <summary>
        /// Retrieves metadata for the provided app instance. Can return null.
        /// </summary>
        /// <returns>The metadata related to the app, if matches.</returns>
        public async Task<FileMetadata> GetFileMetadataAsync(App app)
        {
            if (app == null)
            {
                return null;
            }

            // Video and store links get fixed icons before any file lookup.
            var metadata = this.GetMetadataForSpecialFiles(app.PackageName);

            if (metadata != null) return metadata;

            if (app.AppType == AppType.SystemFileShortcut || app.AppType == AppType.SystemFolderShortcut || app.AppType == AppType.RecycleBinFolder)
            {
                var mediaType = BaseUtilities.GetStorageMediaType(app.Name);
                return await this.mainActivity.FileExplorerService.GetFileOrFolderMetaDataAsync(mediaType, app.AppType, app.PackageName, app.IconResource);
            }

            return null;
        }

        /// <summary>
        /// Returns the metadata for the specified package name. It can be youtube video, google play store link.
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        private FileMetadata GetMetadataForSpecialFiles(string packageName)
        {
            if (!string.IsNullOrEmpty(packageName))
            {
                // The check is a substring test, so any package name containing these hosts counts
                // as a special file.
                if (packageName.Contains("youtu.be"))
                {
                    return new FileMetadata { IconResource = Resource.Drawable.videoFile, IsFolder = false };
                }
                else if (packageName.Contains("play.google.com"))
                {
                    return new FileMetadata { IconResource = Resource.Drawable.apkFile, IsFolder = false };
                }
            }

            return null;
        }

        #region Pin Apps Through DesktopControl Shortcuts

        /// <summary>
        /// Handles alternative pinning of apps, through shortcut creation and pinning on desktop view.
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="shortcutLabel"></param>
        /// <param name="bitmapIcon"></param>
        private void AcceptPinDesktopShortcut(string packageName, string shortcutLabel, Bitmap bitmapIcon)
        {
            // The running desktop places the shortcut at once (and stores it). Before the desktop is
            // up (at creation), a zero span and desktop 0 are stored directly for it to load.
            if (this.DesktopAppsAddedAsync != null)
            {
                this.AddShortcutToDesktopView(packageName, shortcutLabel, bitmapIcon);
                return;
            }

            var app = new DesktopApp
            {
                DesktopId = 0,
                PackageName = packageName,
                Label = shortcutLabel,
                Name = shortcutLabel,
                AppType = AppType.Shortcut,
                SpanX = 0,
                SpanY = 0,
                ShortcutBitmap = bitmapIcon
            };

            this.AddDesktopAppsToLocalStorage(new List<DesktopApp> { app });
        }

        #endregion Pin Apps Through DesktopControl Shortcuts
        /// <summary>
        /// Loads the icon drawable for the provided app.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <returns></returns>
        public async Task<Drawable?> LoadIcon(App app)
        {
            try
            {
                if (app == null)
                {
                    return null;
                }

                if (app.LauncherActivityInfo != null)
                {
                    var iconPackService = this.mainActivity.IconPackService;

                    if (iconPackService.IsOperational)
                    {
                        // When an icon pack is active, it supplies the icon. Otherwise the
                        // system's badged icon is used.
                        return iconPackService.FetchIconBitmap(app, app.LauncherActivityInfo);
                    }
                    else
                    {
                        return app.LauncherActivityInfo.GetBadgedIcon(0);
                    }
                }
                else if (app.AppType == AppType.SystemFileShortcut || app.AppType == AppType.SystemFolderShortcut)
                {
                    var mediaType = BaseUtilities.GetStorageMediaType(app.Name);

                    if (mediaType == StorageMediaType.None || string.IsNullOrEmpty(app.PackageName))
                    {
                        return null;
                    }
                    else if (mediaType == StorageMediaType.Files)
                    {
                        return await FileExplorerService.GetThumbnailDrawableFromFilesAsync(mainActivity, app.PackageName);
                    }
                    else if (mediaType == StorageMediaType.OneDrive && app.AppType == AppType.SystemFileShortcut)
                    {
                        return await this.mainActivity.OneDriveService.GetThumbnailDrawableStartThreadedAsync(app.PackageName);
                    }
                    else if (FileExplorerService.IsMediaRelatedFoldersOrFiles(mediaType))
                    {
                        var uriParts = app.PackageName.Split('/');
                        // The last path segment is used as the media id. When it does not parse,
                        // fileId stays 0.
                        var uriLastPart = uriParts.Length > 0 ? uriParts[uriParts.Length - 1] : app.PackageName;
                        var parsed = long.TryParse(uriLastPart, out var fileId);
                        return FileExplorerService.GetThumbnailDrawableFromMedia(mainActivity, mediaType, app.PackageName, fileId);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        #region Drag and Drop

        /// <summary>
        /// Handles the screen drop events of the apps.
        /// </summary>
        /// <param name="e">The <see cref="DragEvent" /> instance containing the event data.</param>
        /// <param name="pinnedToTaskbar">if set to <c>true</c> [pinned to taskbar].</param>
        /// <returns></returns>
        public bool HandleViewDropForPinnedAppsContainer(DragEvent e, bool pinnedToTaskbar)
        {
            var appView = e.LocalState.JavaCast<View>();

            // Check first if incoming view is Fileexplorer's app.
            if (appView is IFileExplorerAppControl fileExplorerAppControl)
            {
                // Disable pin of any file from Ftp media type on PinnedAppsContainer and PinnedToTaskbarContainer
                if (fileExplorerAppControl.StorageMediaType == StorageMediaType.Ftp)
                {
                    // FTP files cannot be pinned. FTP folders go on to the steps below.
                    if (fileExplorerAppControl.AppType == AppType.SystemFile)
                    {
                        BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_fileTypeNotSupported);
                        return true;
                    }
                }

                // Pinning of app on desktop.
                var existingApp = FindUniqueItem(this.GetDesktopApps(), fileExplorerAppControl);

                // PinApps looks items up on the desktop first, so a desktop shortcut is created
                // for a while to give it something to find.
                if (existingApp == null)
                {
                    this.CreateDesktopShortcut(fileExplorerAppControl);
                }

                var appInfos = new List<IAppUniqueInfo>() { (IAppUniqueInfo)appView };
                this.PinApps(appInfos, pinnedToTaskbar);

                // Remove unnecessary pinned app on desktop.
                if (existingApp == null)
                {
                    this.RemoveAppsFromDesktopView(appInfos);
                }
            }
            // Otherwise must be Winx's own app's view.
            else if (appView is IAppControlBase)
            {
                this.PinApps(new List<IAppUniqueInfo> { (IAppUniqueInfo)appView }, pinnedToTaskbar);
            }

            return true;
        }

        /// <summary>
        /// Handles the screen drop events of the apps.
        /// </summary>
        /// <param name="e">The <see cref="DragEvent" /> instance containing the event data.</param>
        /// <param name="folderView"></param>
        public bool HandleViewDropForFolderView(DragEvent e, IFolderView folderView)
        {
            try
            {
                var appView = e.LocalState.JavaCast<View>();

                // When the incoming view is FileExplorer's app.
                if (appView is IFileExplorerAppControl fileExplorerAppControl)
                {
                    // If it is Microsoft Desktop file.
                    if (fileExplorerAppControl.StorageMediaType == StorageMediaType.Files)
                    {
                        if (folderView.NavigationStep.MediaType == StorageMediaType.Files)
                        {
                            // The returned task is not awaited, so the drop is reported as handled
                            // before the copy finishes.
                            this.CopyFileOrFolderAndRefreshFolderViewAsync(folderView, fileExplorerAppControl);
                        }
                        else if (folderView.NavigationStep.MediaType == StorageMediaType.OneDrive)
                        {
                            this.mainActivity.OneDriveService.MoveFileOrFolderBetweenCDriveAndOneDriveAndRefreshFolderViewAsync(folderView, fileExplorerAppControl, DataTransferAction.UploadToRemoteDrive);
                        }
                        else if (folderView.NavigationStep.MediaType == StorageMediaType.Ftp)
                        {
                            this.mainActivity.FTPService.MoveFileOrFolderBetweenCDriveAndFTPServerAndRefreshFolderViewAsync(folderView, fileExplorerAppControl, DataTransferAction.UploadToRemoteDrive);
                        }
                        else if (folderView.NavigationStep.MediaType == StorageMediaType.FolderAppControl)
                        {
                            // The window id holds the folder id after the media-type prefix, and
                            // removing the prefix leaves the folder id.
                            var folderId = folderView.NavigationStep.WindowViewId.Replace($"{StorageMediaType.FolderAppControl}", string.Empty);

                            this.mainActivity.AppService.CreateDesktopShortcut(fileExplorerAppControl, folderId);
                        }
                        else
                        {
                            // Not permitted.
                            BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_fileTypeNotSupported);
                            return false;
                        }
                    }
                    // File is OneDrive file.
                    else if (fileExplorerAppControl.StorageMediaType == StorageMediaType.OneDrive)
                    {
                        if (folderView.NavigationStep.MediaType == StorageMediaType.Files)
                        {
                            this.mainActivity.OneDriveService.MoveFileOrFolderBetweenCDriveAndOneDriveAndRefreshFolderViewAsync(folderView, fileExplorerAppControl, DataTransferAction.DownloadFromRemoteDrive);
                        }
                        else if (folderView.NavigationStep.MediaType == StorageMediaType.OneDrive)
                        {
                            this.mainActivity.OneDriveService.MoveFileOrFolderBetweenCDriveAndOneDriveAndRefreshFolderViewAsync(folderView, fileExplorerAppControl, DataTransferAction.CopyRemoteDriveToRemoteDrive);
                        }
                        else if (folderView.NavigationStep.MediaType == StorageMediaType.FolderAppControl)
                        {
                            var folderId = folderView.NavigationStep.WindowViewId.Replace($"{StorageMediaType.FolderAppControl}", string.Empty);
                            this.mainActivity.AppService.CreateDesktopShortcut(fileExplorerAppControl, folderId);
                        }
                        else
                        {
                            // Not permitted.
                            BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_fileTypeNotSupported);
                            return false;
                        }
                    }
                    // File is Ftp file.
                    else if (fileExplorerAppControl.StorageMediaType == StorageMediaType.Ftp)
                    {
                        if (folderView.NavigationStep.MediaType == StorageMediaType.Files)
                        {
                            this.mainActivity.FTPService.MoveFileOrFolderBetweenCDriveAndFTPServerAndRefreshFolderViewAsync(folderView, fileExplorerAppControl, DataTransferAction.DownloadFromRemoteDrive);
                        }
                        else if (folderView.NavigationStep.MediaType == StorageMediaType.FolderAppControl)
                        {
                            if (fileExplorerAppControl.AppType == AppType.SystemFile)
                            {
                                // Not permitted.
                                BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_fileTypeNotSupported);
                                return false;
                            }

                            var folderId = folderView.NavigationStep.WindowViewId.Replace($"{StorageMediaType.FolderAppControl}", string.Empty);
                            this.mainActivity.AppService.CreateDesktopShortcut(fileExplorerAppControl, folderId);
                        }
                        else
                        {
                            // Not permitted.
                            BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_fileTypeNotSupported);
                            return false;
                        }
                    }
                }
                // If the incoming view is application of winx itself, we are creating desktop shortcut only, so pinning isn't an issue.
                else if (appView is IAppControlBase)
                {
                    if (folderView.NavigationStep.MediaType != StorageMediaType.FolderAppControl)
                    {
                        // Not permitted.
                        BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_fileTypeNotSupported);
                        return false;
                    }

                    var folderId = folderView.WindowViewId.Replace("FolderAppControl", string.Empty);

                    // A drop on the desktop window means the root, so there is no parent folder.
                    if (folderId == this.mainActivity.GetString(Resource.String.fileExplorer_desktopFolder))
                    {
                        folderId = null;
                    }

                    this.mainActivity.AppService.AddAppsToDesktopView(new List<IAppUniqueInfo>() { (IAppUniqueInfo)appView }, folderId);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"HandleAppDrop. Exception: {ex}");
            }

            return true;
        }

        private async Task CopyFileOrFolderAndRefreshFolderViewAsync(IFolderView folderView, IFileExplorerAppControl sourceFileAppControl)
        {
            var destinationPackageName = FileExplorerService.GetPackageNameFromWindowIdForDesktopFolder(folderView.NavigationStep.MediaType, folderView.NavigationStep.WindowViewId);
            var moveResultData = await this.mainActivity.FileExplorerService.MoveConventionalFileOrFolderToNewFolderAsync(sourceFileAppControl.PackageName, destinationPackageName, ClipboardExpectedAction.Copy, null);

            if (moveResultData.FileActionState == FileActionState.Succeeded)
            {
                mainActivity.FileExplorerService.InvokeConventionalFolderUpdated(StorageMediaType.Files, true);
            }
            else
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.media_viewer_operation_failed);
            }
        }

        /// <summary>
        /// Handles the screen drop events of the pinned apps.
        /// </summary>
        /// <param name="e">The <see cref="DragEvent" /> instance containing the event data.</param>
        /// <param name="dragReceiver">The drag receiver, the app itself.</param>
        /// <param name="pinnedToTaskbar">if set to <c>true</c> [pinned to taskbar].</param>
        /// <returns></returns>
        public bool HandleViewDropForPinnedAppControl(DragEvent e, IPinnedAppControl dragReceiver, bool pinnedToTaskbar = false)
        {
            var appView = e.LocalState.JavaCast<View>();

            if (appView is ITiledAppControl tiledAppControl)
            {
                // Tile drops are reordered only between tiles, and recently used entries are never
                // reordered. Everything else falls through to pinning.
                if (!tiledAppControl.IsRecentlyUsedApp && dragReceiver is ITiledAppControl)
                {
                    this.MovePinnedApp(tiledAppControl, dragReceiver, pinnedToTaskbar);
                    return true;
                }
            }
            else if (appView is IPinnedAppControl pinnedAppControl)
            {
                // Taskbar items reorder only when dropped on another taskbar item.
                if (!(dragReceiver is ITiledAppControl))
                {
                    this.MovePinnedApp(pinnedAppControl, dragReceiver, pinnedToTaskbar);
                    return true;
                }
            }
            
            this.HandleViewDropForPinnedAppsContainer(e, pinnedToTaskbar);

            return true;
        }
        #endregion Drag and Drop

        /// <summary>
        /// Registers or un registers event.
        /// </summary>
        /// <param name="register"></param>
        public void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                if (this.mainActivity != null)
                {
                    // Registering twice adds the handlers twice. Calls must pair with the
                    // unregister branch.
                    this.mainActivity.ActivityResultCalled += this.MainActivityBase_ActivityResultCalled;

                    if (this.mainActivity.NotificationDataList != null)
                    {
                        this.mainActivity.NotificationDataList.NotificationDataChangedAsync += this.UpdateCorrespondingFolderBadgeCountOnAppNotificationDataChangedAsync;
                    }
                }
            }
            else
            {
                if (this.mainActivity != null)
                {
                    this.mainActivity.ActivityResultCalled -= this.MainActivityBase_ActivityResultCalled;
                    if (this.mainActivity.NotificationDataList != null)
                    {
                        this.mainActivity.NotificationDataList.NotificationDataChangedAsync -= this.UpdateCorrespondingFolderBadgeCountOnAppNotificationDataChangedAsync;
                    }
                }
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Unregisters events and releases the held services, event handlers and user handles.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first call does any work. Later calls return at once.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    Log.Debug(TAG, "Disposing");

                    this.RegisterOrUnRegisterEvents(false);
                    // The LauncherApps service is released. Any method that uses it after disposal
                    // fails.
                    this.launcherAppsService?.Dispose();
                    this.launcherAppsService = null;
                    this.DesktopAppChangedAsync = null;
                    this.DesktopAppsAddedAsync = null;
                    this.DesktopAppsRemovedAsync = null;
                    this.RequestToHighlightDesktopApp = null;
                    this.AppsTiled = null;
                    this.AppsPinned = null;
                    this.DesktopFoldersOrShortcutsDeleted = null;
                    this.AppsRemovedOrAddedAsync = null;
                    this.AppUnhiddenOnBackgroundThread = null;
                    this.AppUninstalledBackgroundThread = null;
                    this.TiledAppsChanged = null;
                    this.PinnedAppsChanged = null;
                    this.RecentlyUsedAppsChanged = null;
                    this.AppLabelChanged = null;
                    this.FolderSecurityChanged = null;
                    this.DesktopAppChangedAsync = null;

                    if (this.UserHandleDictionary != null)
                    {
                        foreach (var userHandle in this.UserHandleDictionary.Values)
                        {
                            // The profile handles are disposed here, because the dictionary owns
                            // them from LoadApps onward.
                            userHandle.Dispose();
                        }

                        this.UserHandleDictionary.Clear();
                        this.UserHandleDictionary = null;
                    }

                    // The cache is cleared so that it is rebuilt if the object is touched after
                    // disposal.
                    this.securedAppPackages = null;
                    Log.Debug(TAG, "Disposed");
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Performs task associated with freeing unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support

        public delegate void AppEventHandler(object sender, AppEventArgs e);

        public delegate Task AppEventHandlerAsync(object sender, AppEventArgs e);

        public delegate void AppListEventHandler(object sender, AppListEventArgs e);

        public delegate Task AppListEventHandlerAsync(object sender, AppListEventArgs e);

        public delegate void AppPackageEventHandler(object sender, AppPackageEventArgs e);

        public delegate void AppUniqueInfoEventHandler(object sender, AppUniqueInfoEventArgs e);

        public delegate Task AppUniqueInfoEventHandlerAsync(object sender, AppUniqueInfoEventArgs e);

        public delegate Task AppUniqueInfoListEventHandlerAsync(object sender, AppUniqueInfoListEventArgs e);

        public delegate void DesktopAppEventHandler(object sender, DesktopAppEventArgs e);

        public delegate void DesktopAppListEventHandler(object sender, DesktopAppListEventArgs e);

        public delegate Task EventHandlerAsync(object sender, EventArgs e);

        public delegate void FolderSecurityEventHandler(object sender, FolderSecurityEventArgs e);
    }
}
