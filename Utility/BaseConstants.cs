/*
 * Holds the launcher's shared fixed values in one static class: ribbon and icon-setting ids,
 * Android API levels, size and time units, timer refresh intervals, limits, permission labels for
 * messages, folder and file names, package ids, and color and search tables. Nearly every member
 * is a const, which the compiler copies into each place that uses it, so changing one means
 * rebuilding every assembly that reads it. The few static readonly arrays and strings are built
 * once, on first use of the class, and stay shared for the life of the process.
 */
using System;
using Android.Graphics;
namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public static class BaseConstants
	{
        /// <summary>
        /// Id 0 is kept for the hamburger button, and the ribbon ids run from 1 up to 19 with no 3,
        /// so any code that maps ids to ribbon positions must not assume an unbroken range.
        /// </summary>
        public const int HamburgerButtonId = 0;
        public const int RibbonButtonId_Theme = 1;
        public const int RibbonButtonId_BackGround= 2;
        public const int RibbonButtonId_Desktop = 4;
        public const int RibbonButtonId_StartPanel = 5;
        public const int RibbonButtonId_Taskbar = 6;
        public const int RibbonButtonId_FoldDevices = 7;
        public const int RibbonButtonId_Apps = 8;
        public const int RibbonButtonId_Windows = 9;
        public const int RibbonButtonId_Gestures = 10;
        public const int RibbonButtonId_Launcher = 11;
        public const int RibbonButtonId_Time = 12;
        public const int RibbonButtonId_Accessibility = 13;
        public const int RibbonButtonId_notification = 14;
        public const int RibbonButtonId_premium = 15;
        public const int RibbonButtonId_ultimate = 16;
        public const int RibbonButtonId_Icons = 17;
        public const int RibbonButtonId_Search = 18;
        public const int RibbonButtonId_FileExplorer = 19;
        /// <summary>
        /// The icon-setting ids start again at 1 and so share values with the ribbon ids; they are
        /// a separate numbering scheme and must not be mixed with the ribbon ids in one lookup.
        /// </summary>
        public const int WindowsStartButtonIconSettingsId = 1;
        public const int FolderFullIconSettingsId = 2;
        public const int LockedFolderFullIconSettingsId = 3;
        public const int UserProfileIconSettingsId = 4;




        /// <summary>
        /// Prefix for log tags; a class name is added after it, for example
        /// "TalmeRexWinX_LauncherAppWidgetHost".
        /// </summary>
        public const string WINX_LOG_TAG = "TalmeRexWinX_";

        public const string EXTRA_CUSTOM_WIDGET = "custom_widget";

        public const string SEARCH_WIDGET = "search_widget";

        /// <summary>
        /// This divider is a single char, while the shortcut divider below is a four-character
        /// string, so splitting on that one needs the string overload of Split.
        /// </summary>
        public const char PackageToUserAgentIdDivider = ':';

        public const string PackageToShortcutIdDivider = "||||";

        /// <summary>
        /// These are plain ints so they compare directly with an int API level, for example
        /// (int)Build.VERSION.SdkInt &gt;= BuildVersionQ holds on level 29 and above.
        /// </summary>
        public const int BuildVersionM = 23; // Android.OS.BuildVersionCodes.M

        public const int BuildVersionN = 24; // Android.OS.BuildVersionCodes.N

        public const int BuildVersionP = 28; // Android.OS.BuildVersionCodes.P

        public const int BuildVersionQ = 29; // Android.OS.BuildVersionCodes.Q

        public const int BuildVersionR = 30; // Android.OS.BuildVersionCodes.R

        public const int BuildVersionS = 32;//API  Level 32

        public const int BuildVersionT = 33;//API  Level 33

        /// <summary>
        /// OneMB is 1024 × 1024 = 1,048,576 bytes.
        /// </summary>
        public const int OneKB = 1024;
        public const int OneMB = OneKB * OneKB;
        /// <summary>
        /// Worked values: one minute is 60,000 ms, one hour is 3,600,000 ms and one day is
        /// 86,400,000 ms, all well inside int, whose maximum is 2,147,483,647.
        /// </summary>
        public const int OneMinuteInMS = 60 * 1000;
        public const int OneHourInMS = 60 * 60 * 1000;
        public const int OneDayInMS = 24 * 60 * 60 * 1000;
        public const int DefaultDesktopMaxValue = 6;
        /// <summary>
        /// The column count defaults to 2 and is kept between 2 and 4, so the default sits at the
        /// low end of its range.
        /// </summary>
        public const int DefaultGridViewColumnCountValue = 2;
        public const int DefaultGridViewColumnCountMinValue = 2;
        public const int DefaultGridViewColumnCountMaxValue = 4;


        public const int MaxAppSizeMultiplier = 3;

        public const int MinusOne = -1;
        //Android 7.0 and above allows 21 notifications per app. Hopefully, other also.
        public const int NotificationLimitPerApp = 21;
        /// <summary>
        /// This array holds six string resource ids, and searchEngineUriFormat below also has six
        /// entries, so code that pairs them by index needs both kept at the same length and order.
        /// </summary>
        public static readonly int[] SearchEngineIconResources =
{
            Resource.String.icon_google,
            Resource.String.icon_bing,
            Resource.String.icon_googlePlay,
            Resource.String.icon_facebook,
            Resource.String.icon_youtube,
            Resource.String.icon_amazon
        };
        public const string SyncFusionLicenseKey = "YOUR_SYNCFUSION_LICENSE_KEY";
        public const bool AskPermissoinForEmail = false;

        /// <summary>
        /// This is a static readonly string rather than a const, so its value is read at run time
        /// and is not copied into other assemblies.
        /// </summary>
        public static readonly string phone = "xxhdpi";

        public const int Hundred = 100;
        public const int AppReviewAgeThresholdInDays = 15;
        
        public const string StreamType_Media = "Media";
        public const string StreamType_Notification = "Notification";
        public const string StreamType_System = "System";
        /// <summary>
        /// These are lower-case tokens; compared with == they match only text in the same lower
        /// case.
        /// </summary>
        public const string WIFI_WEP = "wep";

        public const string WIFI_WPA = "wpa";

        public const string WIFI_PSK = "psk";

        public const int SwipeHeightFactor = 6;

        /// <summary>
        /// This culture name is in the language-region form that CultureInfo accepts.
        /// </summary>
        public const string USEnglishCulture = "en-US";
        public const int YoutubeSurfaceDuoShowcaseVideoId = 1;

        public const int YoutubeIntroductionVideoId = 1;
        public const int YoutubePremiumFeaturesVideoId = 2;
        public const int YoutubeFoldableDevicesVideoId = 3;
        public const int YoutubeDragAndDropVideoId = 4;
        public const int YoutubeFolderSecurityVideoId = 5;
        public const int YoutubeKeyboardMouseSupportVideoId = 6;

        public const int DAYS_TO_CONSUME_DONATION = 7;

        //This is a work around for native ads, as after redering a unsupported pages in HorizontalScrollView, which is inside the layout after that ...
        //... Native Ads won't be visible at all, so this is work around
        //Time duration delay should also be less than Image Gallery animation time which is 300 ms
        public const int MediaViewerDelayInMsInChangingUnsupportedPage = 1;

        //Told that in a device Due to Opening new Activities Native Ads are not visible, Hence some delay is needed to get them VISIBLE
        public const int MediaViewerDelayInMsInMakingUnsupportedPageVisible = 50;


        public const int MediaJumpBySecondsOnForwardOrRewind = 5;
        public const int ShareFilesCountLimit = 10;
        public const int SlideShowTimerHoursMax = 24;
        public const int SlideShowTimerHoursMin = 1;

        /// <summary>
        /// 600 s is ten minutes, forty times the 15 s general HTTP timeout.
        /// </summary>
        public const int RemoteServerConnectionTimeoutInSeconds = 600;
        public const int HttpTimeoutInSeconds = 15;

        public const int DistanceMultiplierThresholdForLeftOrRightSwipe = 3;
        //This  also is used to determine double click And Swipe up, down
        public const int DurationThresholdForLongClickInMilliSeconds = 500;

        #region Desktoptest

        /// <summary>
        /// 240000 ms is four minutes; the wallpaper and dynamic-icon intervals below, 300000 ms
        /// each, are five minutes.
        /// </summary>
        public const int DESKTOPVIEW_REFRESH_DURATION_MS = 240000;

        public const int BINGWALLPAPER_REFRESH_AFTER_MS = 300000;

        /// <summary>
        /// Ten days is 10 × 86,400,000 = 864,000,000 ms, still below int's limit of 2,147,483,647;
        /// about 24.8 days is the most an int count of milliseconds can hold.
        /// </summary>
        public const int LAUNCHER_NOTIFICATIONS_FETCH_AFTER_MS = OneDayInMS * 10;

        public const int DYNAMIC_ICON_REFRESH_AFTER_MS = 300000;

        public const int DESKTOPVIEW_DESKTOP_DELETE_DELAY_MS = 2000;

        public const int MENU_DISMISS_DELAY_DURING_DRAG_MS = 700;

        public const int NOTIFICATIONS_AGGREGATION_TIME_MS = 3000;

        /// <summary>
        /// The status bar refreshes every 20 s, but its first refresh comes after only 500 ms.
        /// </summary>
        public const int STATUSBAR_REFRESH_DURATION_MS = 20000;
        public const int STATUSBAR_FIRST_TIME_REFRESH_DURATION_MS = 500;
        public const int TASKBAR_VISIBLE_DURATION_MS = 3000;

        public const int APP_ROTATION_DELAY_MS = 100;

        public const int TRIGGER_QUERY_SUGGESTION_WEB_CALL_THREASHOLD_MS = 500;

        public const int CLOCK_REFRESH_DURATION_MS = 1000;

        /// <summary>
        /// A 50 ms interval between GIF wallpaper refreshes comes to about 20 refreshes a second.
        /// </summary>
        public const int GIF_WALLPAPER_REFRESH_DURATION_MS = 50;

        public const int GIF_WALLPAPER_LOADING_MESSAGE_REFRESH_MS = 500;

        public const int MEDIA_REFRESH_DURATION_MS = 500;

        public const int WALLPAPER_THEME_UPDATE_DELAY_MS = 3000;

        public const int ONE_SECONDS_IN_MS = 1000;

        public const int BATTERY_REFRESH_DURATION_MS = 10000;

        public const int WIFI_REFRESH_DURATION_MS = 10000;
        public const int GPS_TRAYVIEW_REFRESH_DURATION_MS = 5000;
        public const int GPS_LOCATION_REFRESH_DURATION_MS = 30000;

        public const int TELEPHONY_REFRESH_DURATION_MS = 10000;

        public const int VOLUME_REFRESH_DURATION_MS = 1000;

        public const string VOLUME_CHANGED_ACTION = "android.media.VOLUME_CHANGED_ACTION";

        public const int MEMORY_REFRESH_DURATION_MS = 3000;

        /// <summary>
        /// This matches .NET ticks, which are 100 ns each, so 1 ms is 10,000 ticks; for example
        /// TimeSpan.FromTicks(5 * TicksInOneMilliSecond) is 5 ms.
        /// </summary>
        public const int TicksInOneMilliSecond = 10000;

        /// <summary>
        /// Android replaces a shown notification when another is posted with the same id, so no
        /// other notification in the app can use 10000 without replacing this one.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;

        //Search History
        public const int SEARCH_HISTORY_MAXSIZE = 300;
        /// <summary>
        /// Search history is capped at 300 entries, and both display counts, 50 and 5, stay well
        /// below that cap.
        /// </summary>
        public const int SEARCH_HISTORY_SPACE_BUFFER = 25;
        public const int SEARCH_HISTORY_DISPLAY_COUNT = 50;
        public const int SEARCH_HISTORY_DISPLAY_COUNT2 = 5;

        //mPermissions
        public const string LocationAccessPermission = "'Access Location'";

        /// <summary>
        /// Each of these labels carries its own single quotes, so inserting one into a message
        /// shows it already quoted, as in: allow 'Storage'.
        /// </summary>
        public const string PhoneCallPermission = "'Make and manage phone calls'";

        public const string StoragePermission = "'Storage'";

        /// <summary>
        /// Unlike the quoted labels around it, this is a full permission name in dotted form, which
        /// is the form the platform uses when a permission is requested or checked.
        /// </summary>
        public const string CustomHuaweiSubscriptionPermission = "com.huawei.contacts.permission.CHOOSE_SUBSCRIPTION_HUAWEI";

        public const string DevicePowerPermission = "'Device Power'";

        public const string CameraPermission = "'Access Camera'";
        public const string WriteSettingsPermission = "'Write Settings'";

        public const string InstallUnknownAppsPermission = "'Install Unknown Apps'";

        public const string DonotDisturbPermission = "'Don't Disturb Access'";


        public const int RecentlyUsedAppMaxCount = 10;


        public const string NewTextFileContent = "New Text File";

        //Document Types


        public const string ExcelEmbeddedResource = "Com.TalmeRex.Launcher.WinX.Api.Utility.EmbeddedResources.Book1.xlsx";
        /// <summary>
        /// Manifest resource names are built from the default namespace, the folder path and the
        /// file name; a lookup by name, as with Assembly.GetManifestResourceStream, finds the file
        /// only if the string matches exactly, including case.
        /// </summary>
        public const string WordEmbeddedResource = "Com.TalmeRex.Launcher.WinX.Api.Utility.EmbeddedResources.Doc1.docx";
        public const string PowerPointEmbeddedResource = "Com.TalmeRex.Launcher.WinX.Api.Utility.EmbeddedResources.Presentation1.pptx";

        public const string RecycleBinFolderName = "Recycle Bin";

        public const string DocumentsFolder = "Documents";

        public const string LauncherSettingsBackupFolder = "WinXSettingsBackup";

        /// <summary>
        /// Each extension keeps its leading dot and matches the file type of the embedded resource
        /// of the same kind above.
        /// </summary>
        public const string TxtExtension = ".txt";
        public const string WordExtension = ".docx";
        public const string ExcelExtension = ".xlsx";
        public const string PowerPointExtension = ".pptx";

        /// <summary>
        /// The array holds six entries; readonly fixes only the array reference, so any caller can
        /// still replace its elements.
        /// </summary>
        public static readonly AppType[] AppTypesWhichCanGoInAFolder = new AppType[]
{
            AppType.File, AppType.App,AppType.Shortcut,AppType.SystemFileShortcut,AppType.SystemFolderShortcut,AppType.RecycleBinFolder//All AppTypes which can be in a FolderView
};
        /// <summary>
        /// These are host fragments, not full addresses, so they identify a text only when tested
        /// as a substring of it.
        /// </summary>
        public const string VideoPattern = "youtu.be";
        public const string apkPattern = "play.google.com";

        /// <summary>
        /// These are fixed Android package ids; each matches only an installed app whose package id
        /// is exactly this string.
        /// </summary>
        public const string MsWordPackage = "com.microsoft.office.word";
        public const string MsExcelPackage = "com.microsoft.office.excel";

        public const string MsPowerpointPackage = "com.microsoft.office.powerpoint";
        public const string MsOutlookPackage = "com.microsoft.office.outlook";
        public const string MsOneNotePackage = "com.microsoft.office.onenote";
        public const string MsOneDrivePackage = "com.microsoft.skydrive";
        public const string MsTeamsPackage = "com.microsoft.teams";
        public const string MsBingPackage = "com.microsoft.bing";
        public const string MsEdgePackage = "com.microsoft.emmx";

        public const string TalmeRexRedditLink = "https://www.reddit.com/r/ExampleLauncherCommunity/";
        public const string TalmeRexFacebookLink = "https://www.facebook.com/groups/examplelaunchercommunity";
        /// <summary>
        /// The address ends with an empty id query parameter, so a package id is appended directly
        /// to form a store page address.
        /// </summary>
        public const string GooglePlayStoreLink = "https://play.google.com/store/apps/details?id=";
        public const string GooglePlayManageSubscriptions = "https://play.google.com/store/account/subscriptions";
        public const string DownloadIconPacksLink = "https://play.google.com/store/search?q=icon+packs";
        public const string LauncherNotificationsExternalUrl = "https://www.launcher.example/launcherNotifications_sample.json";

        public const int PopupMenuShadeColorPartDifference = 60;
        /// <summary>
        /// If applied as 0–255 alpha values, 200 is about 78% opaque, 100 about 39%, 80 about 31%
        /// and 70 about 27%.
        /// </summary>
        public const int PersonalizeViewRibbonAlpha = 200;
        public const int FolderViewRibbonAlpha = 70;
        public const int HoverAlpha = 80;
        public const int ActiveAlpha = 100;
        /// <summary>
        /// Hex color strings begin with this char, as FolderColor and every ThumbnailColors entry
        /// do.
        /// </summary>
        public const char ColorIdentifer = '#';
        public const string FolderColor = "#F5C454";

        /// <summary>
        /// Sixteen colors are parsed by Color.ParseColor when the class's static fields are first
        /// set up; a malformed string here would throw at that point and leave the static fields
        /// unusable, while the consts stay usable because they are copied into callers.
        /// </summary>
        public static readonly Color[] ThumbnailColors =
        {
            Color.ParseColor("#FE9D8B"),
            Color.ParseColor("#9FAAF9"),
            Color.ParseColor("#F59F8F"),
            Color.ParseColor("#86EDC3"),
            Color.ParseColor("#EAA898"),
            Color.ParseColor("#A5DC8F"),
            Color.ParseColor("#FEB088"),
            Color.ParseColor("#C9D87D"),
            Color.ParseColor("#89EFBE"),
            Color.ParseColor("#73C4BA"),
            Color.ParseColor("#DECF72"),
            Color.ParseColor("#9DA7FB"),
            Color.ParseColor("#70C3BB"),
            Color.ParseColor("#DDD16D"),
            Color.ParseColor("#FFA97F"),
            Color.ParseColor("#77C6B9")
        };

        /// <summary>
        /// Each format has one {0} slot that string.Format fills with the search text; the text
        /// goes in as given, so any URL escaping is left to the caller.
        /// </summary>
        public static readonly string[] searchEngineUriFormat =
        {
            "https://www.google.com/search?q={0}",
            "https://www.bing.com/search?q={0}",
            "https://play.google.com/store/search?q={0}",
            "https://www.facebook.com/search/top/?q={0}",
            "https://www.youtube.com/results?search_query={0}",
            "https://www.amazon.com/s?k={0}&tag=YOUR_ASSOCIATE_TAG&ref_=as_li_ss_tl"
        };

        #endregion

    }
}
