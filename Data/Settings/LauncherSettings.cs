/*
 * Holds the launcher's saved preferences as one object that Json.NET reads and writes, and offers
 * change methods that keep storage and listeners in step. GetInstance loads an instance through a
 * LocalStorageServiceBase and keeps that service, so every Set or Update method can save the whole
 * object right after it assigns a value. Most change methods follow one shape: return early when
 * the new value equals the current one, assign it, save, and then often raise a matching
 * EventHandler event. Some instead reset ThemeUtilities colors or show a restart dialog. Read-only
 * helpers derive values from the stored ones, such as the Win11 or classic start-view and tile
 * widths, the icon resource for a file extension or folder, and saved window positions. Static
 * DefaultSettings properties build fresh starting instances for each edition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;
using _Microsoft.Android.Resource.Designer;
using Path = System.IO.Path;

namespace Com.TalmeRex.Launcher.WinX.Data.Settings;

/// <summary>
/// Each persisted member is bound to a JsonProperty key, and that key is what Json.NET matches in
/// saved data. A C# member can be renamed freely, but changing a key string means values stored
/// under the old key are no longer read back. Members marked JsonIgnore are either derived on each
/// read or exist only while the app runs.
/// </summary>
public class LauncherSettings
{
    /// <summary>
    /// Fallback brightness ceiling. GetBrightnessMaxScore returns it while BrightnessMaxScore is
    /// zero or negative, so a fresh instance with 0 reports 255.
    /// </summary>
    private const int MaxBrightnessScale = 255;
    
    /// <summary>
    /// Nested object that UpdateLiveWallperSettings and
    /// UpdateLiveWallperSettingsMaintainAspectRatio modify in place, without replacing it. It must
    /// be non-null before either of them runs; DefaultSettings supplies an empty instance.
    /// </summary>
    [JsonProperty(PropertyName = "liveWallperSettings")]
    public LiveWallperSettings LiveWallperSettings { get; set; }

    /// <summary>
    /// Stored under the shorter key "transparency". SetTransparency writes it and resets the shared
    /// theme colors, because the main surfaces depend on it.
    /// </summary>
    [JsonProperty(PropertyName = "transparency")]
    public int TransparencyPercentage { get; set; }

    /// <summary>
    /// Kept separate from TransparencyPercentage. SetTaskbarTransparency resets only the taskbar
    /// color, not the whole theme.
    /// </summary>
    [JsonProperty(PropertyName = "taskbarTransparency")]
    public int TaskbarTransparencyPercentage { get; set; }

    /// <summary>
    /// Calendar ids the user has ticked. Because it is a set, adding an id that is already present
    /// leaves it unchanged. IsCalendarSelected and UpdateSelectedCalendars both dereference it, so
    /// it must be non-null before either is called.
    /// </summary>
    [JsonProperty(PropertyName = "selectedCalendars")]
    public HashSet<long> SelectedCalendars { get; set; }

    /// <summary>
    /// Position in the built-in wallpaper list, written by SetDefaultWallpaperIndex. Its key is
    /// "wallPaperIndex", which differs from the C# name.
    /// </summary>
    [JsonProperty(PropertyName = "wallPaperIndex")]
    public int WinXWallpaperIndex { get; set; }

    [JsonProperty(PropertyName = "enableGestures")]
    public bool EnableGestures { get; set; }

    [JsonProperty(PropertyName = "showAppIconPreview")]
    public bool ShowAppIconPreview { get; set; }

    [JsonProperty(PropertyName = "enableDoubleClick")]
    public bool EnableDoubleClick { get; set; }

    [JsonProperty(PropertyName = "useSystemViewerForMediaFiles")]
    public bool UseSystemViewerForMediaFiles { get; set; }

    [JsonProperty(PropertyName = "hideFileExplorerRibbon")]
    public bool HideFileExplorerRibbon { get; set; }

    [JsonProperty(PropertyName = "lockWidgets")]
    public bool LockWidgets { get; set; }

    [JsonProperty(PropertyName = "hideFileListHeader")]
    public bool HideFileListHeader { get; set; }

    [JsonProperty(PropertyName = "hideFilesFooter")]
    public bool HideFilesFooter { get; set; }

    /// <summary>
    /// Highest brightness value recorded so far, where zero means none has been recorded. Read it
    /// through GetBrightnessMaxScore, which substitutes MaxBrightnessScale for zero. Only
    /// UpdateBrightnessMaxScore writes it, and that method only ever raises it.
    /// </summary>
    [JsonProperty(PropertyName = "brightnessMaxScore")]
    public int BrightnessMaxScore { get; set; }

    [JsonProperty(PropertyName = "hideOneDriveShortcut")]
    public bool HideOneDriveShortcut { get; set; }

    [JsonProperty(PropertyName = "hideFtpShortcut")]
    public bool HideFtpShortcut { get; set; }

    [JsonProperty(PropertyName = "hideDocumentsShortcut")]
    public bool HideDocumentsShortcut { get; set; }

    [JsonProperty(PropertyName = "hideDownloadsShortcut")]
    public bool HideDownloadsShortcut { get; set; }

    [JsonProperty(PropertyName = "hideAudioShortcut")]
    public bool HideAudioShortcut { get; set; }

    [JsonProperty(PropertyName = "hidePicturesShortcut")]
    public bool HidePicturesShortcut { get; set; }

    [JsonProperty(PropertyName = "hideVideoShortcut")]
    public bool HideVideoShortcut { get; set; }

    [JsonProperty(PropertyName = "hideLabelsInGridView")]
    public bool HideLabelsInGridView { get; set; }

    [JsonProperty(PropertyName = "showFileExploreCheckBoxes")]
    public bool ShowFileExploreCheckBoxes { get; set; }

    /// <summary>
    /// NotificationVolume, SystemVolume and RingerVolume are written by the matching Set...Volume
    /// methods, which save only when the value changes and raise no event.
    /// </summary>
    [JsonProperty(PropertyName = "notificationVolume")]
    public int NotificationVolume { get; set; }

    [JsonProperty(PropertyName = "systemVolume")]
    public int SystemVolume { get; set; }

    [JsonProperty(PropertyName = "ringerVolume")]
    public int RingerVolume { get; set; }

    [JsonProperty(PropertyName = "doNotMoveWindowsFreely")]
    public bool DoNotMoveWindowsFreely { get; set; }

    [JsonProperty(PropertyName = "changeBingWallpaperDaily")]
    public bool ChangeBingWallpaperDaily { get; set; }

    /// <summary>
    /// Both the property and its key keep the spelling "Resolutoin". The key has to stay exactly as
    /// it is for stored values to load.
    /// </summary>
    [JsonProperty(PropertyName = "useHighResolutoinBingImage")]
    public bool UseHighResolutoinBingImage { get; set; }

    /// <summary>
    /// Stored under "keepWallpaperOrientationDefault", so the key and the C# name disagree. Only
    /// the key ties this property to saved data.
    /// </summary>
    [JsonProperty(PropertyName = "keepWallpaperOrientationDefault")]
    public bool DontAlignWallpaperAspectRatio { get; set; }

    /// <summary>
    /// Key "closeWindowsOnHomeButton" maps to CloseWindowsOnHomeButtonPress. The same kind of name
    /// and key mismatch applies to LeaveWindowsMinimizedOnHomeButtonPress below.
    /// </summary>
    [JsonProperty(PropertyName = "closeWindowsOnHomeButton")]
    public bool CloseWindowsOnHomeButtonPress { get; set; }

    [JsonProperty(PropertyName = "closeFolderOnAppOpen")]
    public bool CloseFolderOnAppOpen { get; set; }

    [JsonProperty(PropertyName = "leaveWindowsMinimizedOnHomeButton")]
    public bool LeaveWindowsMinimizedOnHomeButtonPress { get; set; }

    [JsonProperty(PropertyName = "quickActionCollapsed")]
    public bool QuickActionCollapsed { get; set; }

    /// <summary>
    /// Color string written by SetThemeColorSetting. DefaultSettings fills it from the first entry
    /// of PersonalizeSettingsData.ThemeColors.
    /// </summary>
    [JsonProperty(PropertyName = "themeColor")] 
    public string ThemeColor { get; set; }

    /// <summary>
    /// Bitmap members are written and read through BitmapJsonConverter rather than Json.NET's
    /// default member handling. Every save of the settings object passes these bitmaps through that
    /// converter again.
    /// </summary>
    [JsonProperty(PropertyName = "startButtonIcon")]
    [JsonConverter(typeof(BitmapJsonConverter))]
    public Bitmap WindowsStartButtonIcon { get; set; }

    /// <summary>
    /// GetFolderImageIconResource uses this bitmap for every system folder, and for non-system
    /// folders that are not secure, whether they are empty or full.
    /// </summary>
    [JsonProperty(PropertyName = "folderFullIcon")]
    [JsonConverter(typeof(BitmapJsonConverter))]
    public Bitmap FolderFullIcon { get; set; }

    /// <summary>
    /// Used by GetFolderImageIconResource only for non-system folders called with isSecure true.
    /// </summary>
    [JsonProperty(PropertyName = "lockedFolderFullIcon")]
    [JsonConverter(typeof(BitmapJsonConverter))]
    public Bitmap LockedFolderFullIcon { get; set; }

    /// <summary>
    /// Written by SetDesktopColor, which also switches DesktopBackgroundType to Color.
    /// DefaultSettings takes the first PersonalizeSettingsData.DesktopColors entry.
    /// </summary>
    [JsonProperty(PropertyName = "desktopColor")]
    public string DesktopColor { get; set; }

    /// <summary>
    /// Written by SetTilesColorSetting, which then resets the tile color in ThemeUtilities and
    /// raises TilesColorChanged.
    /// </summary>
    [JsonProperty(PropertyName = "tilesColor")]
    public string TilesColor { get; set; }

    /// <summary>
    /// Written by SetBadgeColorSetting. That method asks for a launcher restart instead of raising
    /// an event.
    /// </summary>
    [JsonProperty(PropertyName = "badgeColor")]
    public string BadgeColor { get; set; }

    /// <summary>
    /// Window sizes from here down to NotificationHeight are written by the matching
    /// Update...Height and Update...Width methods, which save on change and raise no event.
    /// </summary>
    [JsonProperty(PropertyName = "calendarWidth")]
    public int CalendarWidth { get; set; }

    [JsonProperty(PropertyName = "calendarHeight")]
    public int CalendarHeight { get; set; }

    [JsonProperty(PropertyName = "searchViewWidth")]
    public int SearchViewWidth { get; set; }

    [JsonProperty(PropertyName = "searchViewHeight")]
    public int SearchViewHeight { get; set; }

    [JsonProperty(PropertyName = "widgetViewWidth")]
    public int WidgetViewWidth { get; set; }

    [JsonProperty(PropertyName = "widgetViewHeight")]
    public int WidgetViewHeight { get; set; }

    [JsonProperty(PropertyName = "contactsViewWidth")]
    public int ContactsViewWidth { get; set; }

    [JsonProperty(PropertyName = "contactsViewHeight")]
    public int ContactsViewHeight { get; set; }

    [JsonProperty(PropertyName = "notificationHeight")]
    public int NotificationHeight { get; set; }

    [JsonProperty(PropertyName = "searchEngine")]
    public int SearchEngine { get; set; }

    /// <summary>
    /// Changed by SetBackgroundWallpaper, and forced to Color by SetDesktopColor. DefaultSettings
    /// starts from WinXWallpaper.
    /// </summary>
    [JsonProperty(PropertyName = "backgroundType")]
    public DesktopBackgroundType DesktopBackgroundType { get; set; }

    /// <summary>
    /// A private field, but the JsonProperty attribute makes Json.NET read and write it, so saved
    /// window positions persist. Callers reach it only through GetWindowViewLocation and
    /// SetWindowViewLocation. It can be null, for example when loaded data has no such key, and
    /// both methods handle that case.
    /// </summary>
    [JsonProperty(PropertyName = "windowLocationDictionary")]
    private Dictionary<string, WindowViewLocation> WindowLocationDictionary;

    /// <summary>
    /// Drives IsWindows11Mode and IsLegacyWindows10Mode. Those in turn choose between the Win11 and
    /// classic size values in GetStartViewWidth and GetTileWidth.
    /// </summary>
    [JsonProperty(PropertyName = "launcherStyle")]
    public LauncherStyle LauncherStyle { get; set; }

    /// <summary>
    /// UpdateColorSchemeSetting changes this only when the value differs, and also sets
    /// ColorSchemeChangedBeforeRestart.
    /// </summary>
    [JsonProperty(PropertyName = "colorScheme")]
    public ColorScheme ColorScheme { get; set; }

    /// <summary>
    /// Set to true by UpdateColorSchemeSetting whenever the scheme actually changes, and cleared
    /// through UpdateColorSchemeChangedBeforeRestartSetting. Clearing it while TakeWallpaperTheme
    /// is on raises TakeWallpaperThemeSettingChanged.
    /// </summary>
    [JsonProperty(PropertyName = "colorSchemeChangedBeforeRestart")]
    public bool ColorSchemeChangedBeforeRestart { get; set; }

    /// <summary>
    /// Takes effect only together with IsDarkMode; see IsSuperDarkModeActive.
    /// UpdateSuperDarkModeSetting resets colors only while dark mode is active.
    /// </summary>
    [JsonProperty(PropertyName = "superDarkMode")]
    public bool SuperDarkMode { get; set; }

    /// <summary>
    /// Key "oneDriveForBackup". TurnOffPremiumFeatures sets it to false through
    /// UpdateOneDriveForBackupSetting.
    /// </summary>
    [JsonProperty(PropertyName = "oneDriveForBackup")]
    public bool UseOneDriveForBackup { get; set; }

    [JsonProperty(PropertyName = "hideSubscriptionButton")]
    public bool HideSubscriptionButtonOnStartPanel { get; set; }

    [JsonProperty(PropertyName = "hideAndroidSettingsButton")]
    public bool HideAndroidSettingsButton { get; set; }

    [JsonProperty(PropertyName = "makeContextMenuAccessible")]
    public bool MakeContextMenuAccessible { get; set; }

    [JsonProperty(PropertyName = "hideTaskBar")]
    public bool HideTaskBar { get; set; }

    /// <summary>
    /// Key "freezeLayout" maps to FreezeAppLayout. It is saved on change without raising an event.
    /// </summary>
    [JsonProperty(PropertyName = "freezeLayout")]
    public bool FreezeAppLayout { get; set; }

    [JsonProperty(PropertyName = "disableAnimations")]
    public bool DisableAnimations { get; set; }

    [JsonProperty(PropertyName = "doNotDisplayDaysInYearView")]
    public bool DoNotDisplayDaysInYearView { get; set; }

    [JsonProperty(PropertyName = "inheritEventColors")]
    public bool InheritEventColors { get; set; }

    [JsonProperty(PropertyName = "showEventsAsAgenda")]
    public bool ShowEventsAsAgenda { get; set; }

    [JsonProperty(PropertyName = "doNotHighlightWeekendColumns")]
    public bool DoNotHighlightWeekendColumns { get; set; }

    [JsonProperty(PropertyName = "mondayAsFirstCalendarDay")]
    public bool MondayAsFirstCalendarDay { get; set; }

    [JsonProperty(PropertyName = "hideAppIndex")]
    public bool HideAppIndex { get; set; }

    [JsonProperty(PropertyName = "hideWin11RecentApps")]
    public bool HideWin11RecentApps { get; set; }

    [JsonProperty(PropertyName = "appIndexFontSmall")]
    public bool MakeAppIndexFontSmall { get; set; }

    [JsonProperty(PropertyName = "launchAppsInMultiScreen")]
    public bool LaunchAppsInMultiScreen { get; set; }
    
    [JsonProperty(PropertyName = "launchAppsInMultiTask")]
    public bool LaunchAppsInMultiTask { get; set; }

    /// <summary>
    /// Switches DesktopCountsOnTheScreen between 2 and 1. Its update method shows a restart
    /// confirmation instead of raising an event.
    /// </summary>
    [JsonProperty(PropertyName = "splitDesktopView")]
    public bool SplitDesktopView { get; set; }

    [JsonProperty(PropertyName = "useDesktopAffinity")]
    public bool UseDesktopAffinityForNativeWindows { get; set; }

    /// <summary>
    /// Turned off by TurnOffPremiumFeatures. Changes raise ShowEventsInCalendarSettingChanged
    /// rather than the shared CalendarSettingChanged.
    /// </summary>
    [JsonProperty(PropertyName = "showEventsInCalendar")]
    public bool ShowEventsInCalendar { get; set; }

    [JsonProperty(PropertyName = "swipeVerticallyToChangeMonth")]
    public bool SwipeVerticallyToChangeMonth { get; set; }

    /// <summary>
    /// Written by UpdateHasUserPaidSetting. That method turns premium features off on every call
    /// that leaves this false, not only when the value changes.
    /// </summary>
    [JsonProperty(PropertyName = "hasUserPaid")]
    public bool HasUserPaid { get; set; }

    [JsonProperty(PropertyName = "resetCalendarViewOnClose")]
    public bool ResetCalendarViewOnClose { get; set; }

    [JsonProperty(PropertyName = "hideNotificationCenterWhenEmpty")]
    public bool HideNotificationCenterWhenEmpty { get; set; }

    [JsonProperty(PropertyName = "keepNotificationIntactOnAppOpen")]
    public bool KeepNotificationIntactOnAppOpen { get; set; }

    [JsonProperty(PropertyName = "doNotShowTilesInThemeColor")]
    public bool DoNotShowTilesInThemeColor { get; set; }

    /// <summary>
    /// DefaultSettings turns this on. UpdateTakeWallpaperThemeSetting raises its event even when
    /// the value is unchanged.
    /// </summary>
    [JsonProperty(PropertyName = "takeWallpaperTheme")]
    public bool TakeWallpaperTheme { get; set; }

    /// <summary>
    /// Key "iconPackPackage" maps to IconAppPackage. SetIconAppPackage compares the strings by
    /// value before saving.
    /// </summary>
    [JsonProperty(PropertyName = "iconPackPackage")]
    public string IconAppPackage { get; set; }

    [JsonProperty(PropertyName = "hideAndroidStatusBar")]
    public bool HideAndroidStatusBar { get; set; }

    [JsonProperty(PropertyName = "showAndroidNavigationBar")]
    public bool ShowAndroidNavigationBar { get; set; }

    [JsonProperty(PropertyName = "darkAppLabels")]
    public bool DarkAppLabels { get; set; }

    [JsonProperty(PropertyName = "hidePageMarker")]
    public bool HidePageMarker { get; set; }

    [JsonProperty(PropertyName = "keepLabelAlwaysBelowIcon")]
    public bool KeepLabelAlwaysBelowIcon { get; set; }

    /// <summary>
    /// Stores whatever list reference SetSelectedQuickActions receives.
    /// </summary>
    [JsonProperty(PropertyName = "selectedQuickActions")]
    public List<int> SelectedQuickActions { get; set; }

    /// <summary>
    /// Indexed by the integer value of a GestureMotion in UpdateSelectedGestures, so the length of
    /// this list decides which motions can be updated.
    /// </summary>
    [JsonProperty(PropertyName = "selectedGestures")]
    public List<GestureAction> SelectedGestures { get; set; }

    /// <summary>
    /// Key "taskbarPosition". IsTaskbarVertical is true only for LeftVertical and RightVertical.
    /// </summary>
    [JsonProperty(PropertyName = "taskbarPosition")]
    public TaskbarPosition CurrentTaskbarPosition { get; set; }

    [JsonProperty(PropertyName = "protectHiddenApps")]
    public bool ProtectHiddenApps { get; set; }

    [JsonProperty(PropertyName = "startSlideshow")]
    public bool StartSlideshow { get; set; }

    [JsonProperty(PropertyName = "hideUserProfile")]
    public bool HideUserProfile { get; set; }

    [JsonProperty(PropertyName = "makeProfilePicRound")]
    public bool MakeProfilePicRound { get; set; }

    [JsonProperty(PropertyName = "profilePicSize")]
    public int ProfilePicSize { get; set; }

    [JsonProperty(PropertyName = "hideAppSearchView")]
    public bool HideAppSearchView { get; set; }

    [JsonProperty(PropertyName = "closeStartPanelOnAppOpen")]
    public bool CloseStartPanelOnAppOpen { get; set; }

    [JsonProperty(PropertyName = "lockTiledApps")]
    public bool LockTiledApps { get; set; }

    [JsonProperty(PropertyName = "showRecentAppsOnTaskbar")]
    public bool ShowRecentAppsOnTaskbar { get; set; }

    [JsonProperty(PropertyName = "hideCortanaButton")]
    public bool HideCortanaButton { get; set; }

    [JsonProperty(PropertyName = "collapseSystemTray")]
    public bool CollapseSystemTray { get; set; }

    [JsonProperty(PropertyName = "continuouslyPlayMedia")]
    public bool ContinuouslyPlayMedia { get; set; }

    [JsonProperty(PropertyName = "hideWifiButton")]
    public bool HideWifiButton { get; set; }

    [JsonProperty(PropertyName = "hideVolumeButton")]
    public bool HideVolumeButton { get; set; }

    [JsonProperty(PropertyName = "hideBatteryButton")]
    public bool HideBatteryButton { get; set; }

    [JsonProperty(PropertyName = "hideDateTimeButton")]
    public bool HideDateTimeButton { get; set; }

    [JsonProperty(PropertyName = "showBluetoothButton")]
    public bool ShowBluetoothButton { get; set; }

    /// <summary>
    /// Stored under "alignAppTrayToCenter", a key that differs from the C# name.
    /// DefaultSettingsForFoldablesEdition turns it on.
    /// </summary>
    [JsonProperty(PropertyName = "alignAppTrayToCenter")]
    public bool AlignWin11AppTrayToStart { get; set; }

    [JsonProperty(PropertyName = "hideContactsButton")]
    public bool HideContactsButton { get; set; }

    [JsonProperty(PropertyName = "leaveSpaceForRoundedCorners")]
    public bool LeaveSpaceForRoundedCorners { get; set; }

    [JsonProperty(PropertyName = "showCellSignalButton")]
    public bool ShowCellSignalButton { get; set; }

    /// <summary>
    /// IsFolderViewStyleGridBased checks this value against the three grid values of
    /// FolderAppsViewStyle.
    /// </summary>
    [JsonProperty(PropertyName = "folderAppsViewStyle")]
    public FolderAppsViewStyle SelectedFolderAppsViewStyle { get; set; }

    [JsonProperty(PropertyName = "hidePinnedAppsLabel")]
    public bool HidePinnedAppsLabel { get; set; }
    
    [JsonProperty(PropertyName = "hideDesktopAppsLabel")]
    public bool HideDesktopAppsLabel { get; set; }
    
    [JsonProperty(PropertyName = "hideSuggestions")]  
    public bool HideSuggestions { get; set; }
    
    [JsonProperty(PropertyName = "hideSearchHistory")]
    public bool HideSearchHistory { get; set; }
    
    [JsonProperty(PropertyName = "keepQueryText")]  
    public bool KeepQueryText { get; set; }

    /// <summary>
    /// Written together with BingWallpaperTitle and BingCopyright by UpdateBingWallpaperSettings.
    /// Its key is "bingWallpaperChangeDateTime".
    /// </summary>
    [JsonProperty(PropertyName = "bingWallpaperChangeDateTime")]
    public DateTime BingWallpaperToChangeAtDateTimeUtc { get; set; }

    [JsonProperty(PropertyName = "bingWallpaperTitle")]
    public string BingWallpaperTitle { get; set; }

    [JsonProperty(PropertyName = "bingCopyright")]
    public string BingCopyright { get; set; }
    
    /// <summary>
    /// Has a private setter, but JsonProperty lets Json.NET restore it when loading.
    /// UpdateBingWallpaperSettings sets it to true and SetThemeColorSetting sets it back to false,
    /// so it stays true from a Bing wallpaper update until the next theme color is applied.
    /// </summary>
    [JsonProperty(PropertyName = "themeColorToChange")]
    public bool ThemeColorToChange { get; private set; }

    /// <summary>
    /// Written on every call to UpdateWinXWallpaperLastRefreshDateTimeInUtcSetting, with no
    /// equality check.
    /// </summary>
    [JsonProperty(PropertyName = "winXWallpaperLastRefreshDateTime")]
    public DateTime WinXWallpaperLastRefreshDateTimeInUtc { get; set; }
    
    /// <summary>
    /// Set by SetThemeColorSetting from the time the caller passes in, not from a clock read here.
    /// </summary>
    [JsonProperty(PropertyName = "themeColorChangeDateTime")]
    public DateTime ThemeColorChangeDateTimeUtc { get; set; }
    
    [JsonProperty(PropertyName = "hideDesktopFoldersLabel")]
    public bool HideDesktopFoldersLabel { get; set; }

    /// <summary>
    /// Desktop grid cell count along X. Changing either this or CellsCountY raises the shared
    /// CellsCountChanged event, so listeners cannot tell which axis changed.
    /// </summary>
    [JsonProperty(PropertyName = "cellsX")]
    public int CellsCountX { get; set; }

    /// <summary>
    /// Key "tiledAppsColumnsCount". It is written by SetPinnedAppsColumnsCount, which raises
    /// PinnedAppsColumnsCountChanged.
    /// </summary>
    [JsonProperty(PropertyName = "tiledAppsColumnsCount")]
    public int TiledAppsColumnsCount { get; set; }
    
    /// <summary>
    /// DefaultSettings sets this to 5, and SetRecentViewAppsCount saves changes without raising an
    /// event.
    /// </summary>
    [JsonProperty(PropertyName = "recentviewAppsCount")]
    public int RecentViewAppsCount { get; set; }
    
    [JsonProperty(PropertyName = "slideshowTimerHours")]
    public int SlideshowTimerHours { get; set; }

    [JsonProperty(PropertyName = "cellsY")]
    public int CellsCountY { get; set; }

    [JsonProperty(PropertyName = "defaultDesktop")]
    public int DefaultDesktop { get; set; }

    [JsonProperty(PropertyName = "gridViewColumnCount")]
    public int FileExplorerGridViewColumnCount { get; set; }

    [JsonProperty(PropertyName = "appSize")] 
    public int DesktopAppSize { get; set; }

    [JsonProperty(PropertyName = "screenInitialMargin")]
    public int ScreenInitialMargin { get; set; }

    [JsonProperty(PropertyName = "startAppSize")]
    public int StartPanelAppSize { get; set; }

    /// <summary>
    /// Classic start-view height. The Win11 style keeps its own pair of values,
    /// StartViewWin11Height and StartViewWin11Width, each with its own setter and event.
    /// </summary>
    [JsonProperty(PropertyName = "startViewHeight")] 
    public int StartViewHeight { get; set; }

    [JsonProperty(PropertyName = "startViewWidth")]
    public int StartViewWidth { get; set; }

    [JsonProperty(PropertyName = "startViewWin11Height")] 
    public int StartViewWin11Height { get; set; }

    [JsonProperty(PropertyName = "startViewWin11Width")]
    public int StartViewWin11Width { get; set; }

    [JsonProperty(PropertyName = "taskbarThickness")]
    public int TaskbarThickness { get; set; }

    /// <summary>
    /// Classic tile width. GetTileWidth returns TileWin11Width instead when IsWindows11Mode is
    /// true.
    /// </summary>
    [JsonProperty(PropertyName = "tileWidth")]
    public int TileWidth { get; set; }
    
    [JsonProperty(PropertyName = "tileWin11Width")]
    public int TileWin11Width { get; set; }

    [JsonProperty(PropertyName = "appLabelSize")]
    public int DesktopAppLabelSize { get; set; }

    [JsonProperty(PropertyName = "calendarAgendaViewSize")]
    public int CalendarAgendaViewSize { get; set; }

    [JsonProperty(PropertyName = "startAppLabelSize")]
    public int StartPanelAppLabelSize { get; set; }

    /// <summary>
    /// Exists only at runtime and is never written to storage. UpdateSuperDarkModeSetting checks it
    /// before resetting colors and raising ThemeColorChanged.
    /// </summary>
    [JsonIgnore]
    public bool IsDarkMode { get; set; }

    /// <summary>
    /// True only when both flags hold. For example, SuperDarkMode true with IsDarkMode false gives
    /// false.
    /// </summary>
    [JsonIgnore]
    public bool IsSuperDarkModeActive => IsDarkMode && SuperDarkMode;

    /// <summary>
    /// 2 when SplitDesktopView is on, otherwise 1.
    /// </summary>
    [JsonIgnore]
    public int DesktopCountsOnTheScreen => SplitDesktopView ? 2 : 1;

    [JsonIgnore]
    public bool IsLegacyWindows10Mode => LauncherStyle == LauncherStyle.Win10Legacy;

    [JsonIgnore]
    public bool IsWindows11Mode => LauncherStyle == LauncherStyle.Win11;

    /// <summary>
    /// Any position other than LeftVertical or RightVertical counts as horizontal.
    /// </summary>
    [JsonIgnore]
    public bool IsTaskbarVertical => CurrentTaskbarPosition == TaskbarPosition.LeftVertical ||
                                     CurrentTaskbarPosition == TaskbarPosition.RightVertical;

    /// <summary>
    /// Built again on every read by tinting the open-folder icon string resource with a fixed color
    /// string. Nothing is cached or stored.
    /// </summary>
    [JsonIgnore]
    public string FolderOpenIcon =>
        BaseUtilities.UpdateIconWithColor(Resource.String.icon_openFolder, "#F5C454");
    
    /// <summary>
    /// The negated conjunction of three inequalities means this is true exactly when the style is
    /// LargeGrid, MediumGrid or SmallGrid. Every other value gives false.
    /// </summary>
    [JsonIgnore]
    public bool IsFolderViewStyleGridBased
    {
        get
        {
            return !(SelectedFolderAppsViewStyle != FolderAppsViewStyle.LargeGrid
                     && SelectedFolderAppsViewStyle != FolderAppsViewStyle.MediumGrid
                     && SelectedFolderAppsViewStyle != FolderAppsViewStyle.SmallGrid);
        }
    }

    /// <summary>
    /// Exists only at runtime and is never saved. It can be assigned only from inside this
    /// assembly.
    /// </summary>
    [JsonIgnore]
    public int HingeWidth { get; internal set; }

    /// <summary>
    /// The expression body builds a new instance on every read, so the edition variants below can
    /// change their copy without affecting other callers. Members not listed keep their type
    /// defaults (false, 0 or null), so SelectedCalendars, SelectedGestures and the storage service
    /// all start null. Because no storage service is attached, the Set and Update methods of such
    /// an instance cannot save.
    /// </summary>
    [JsonIgnore]
    public static LauncherSettings DefaultSettings =>
        new LauncherSettings
        {
            TransparencyPercentage = 3,
            TaskbarTransparencyPercentage = 3,
            DesktopBackgroundType = DesktopBackgroundType.WinXWallpaper,
            LeaveSpaceForRoundedCorners = true,
            RecentViewAppsCount = 5,
            ThemeColor = PersonalizeSettingsData.ThemeColors[0],
            TilesColor = PersonalizeSettingsData.TileColors[0],
            BadgeColor = PersonalizeSettingsData.BadgeColors[0],
            DesktopColor = PersonalizeSettingsData.DesktopColors[0],
            LiveWallperSettings = new LiveWallperSettings(),
            TakeWallpaperTheme = true,
            LauncherStyle = LauncherStyle.Win10Modern
        };

    /// <summary>
    /// Starts from a fresh DefaultSettings and switches to the Win11 style with high-resolution
    /// Bing images. Everything else matches DefaultSettings.
    /// </summary>
    [JsonIgnore]
    public static LauncherSettings DefaultSettingsForUltimateEdition
    {
        get
        {
            var settings =  DefaultSettings;
            settings.LauncherStyle = LauncherStyle.Win11;
            settings.UseHighResolutoinBingImage = true;
            return settings;
        }
    }
    
    /// <summary>
    /// Builds on the Ultimate defaults, so the result is Win11 with high-resolution images, plus
    /// AlignWin11AppTrayToStart and UseDesktopAffinityForNativeWindows turned on.
    /// </summary>
    [JsonIgnore]
    public static LauncherSettings DefaultSettingsForFoldablesEdition
    {
        get
        {
            var settings =  DefaultSettingsForUltimateEdition;
            settings.AlignWin11AppTrayToStart = true;
            settings.UseDesktopAffinityForNativeWindows = true;
            return settings;
        }
    }

    /// <summary>
    /// Lazily built extension-to-drawable map, created once per instance and excluded from
    /// serialization.
    /// </summary>
    [JsonIgnore] 
    private Dictionary<string, int> imageResourceDictionary = null;

    /// <summary>
    /// Attached by GetInstance and used by every change method to save the whole object. It is
    /// excluded from serialization.
    /// </summary>
    [JsonIgnore]
    private LocalStorageServiceBase localStorageService;
    
    /// <summary>
    /// Builds the extension map on the first call and returns the cached dictionary on later calls.
    /// Keys are lowercase with no leading dot, which is the form
    /// GetFileImageResourceBasedOnExtension produces, so a key added in another case or with a dot
    /// never matches. Several extensions share one drawable; for example, "doc" and "docx" both map
    /// to wordFile. A collection initializer calls Add, so a duplicate key would throw
    /// ArgumentException the first time the map is built.
    /// </summary>
    private Dictionary<string, int> GetImageResourceDictionary()
    {
        if (imageResourceDictionary != null)
            return imageResourceDictionary;
        
        this.imageResourceDictionary =
        new Dictionary<string, int>
        {
            {"3ga", Resource.Drawable.audioFile},
            {"apk", Resource.Drawable.apkFile},
            {"aif", Resource.Drawable.audioFile},
            {"aifc", Resource.Drawable.audioFile},
            {"aiff", Resource.Drawable.audioFile},
            {"asc", Resource.Drawable.textFile},
            {"au", Resource.Drawable.audioFile},
            {"avi", Resource.Drawable.videoFile},
            {"bmp", Resource.Drawable.imageFile},
            {"cgm", Resource.Drawable.imageFile},
            {"css", Resource.Drawable.cssFile},
            {"dif", Resource.Drawable.videoFile},
            {"djv", Resource.Drawable.imageFile},
            {"djvu", Resource.Drawable.imageFile},
            {"dll", Resource.Drawable.dllFile},
            {"doc", Resource.Drawable.wordFile},
            {"docx", Resource.Drawable.wordFile},
            {"dotx", Resource.Drawable.wordFile},
            {"docm", Resource.Drawable.wordFile},
            {"dotm", Resource.Drawable.wordFile},
            {"dv", Resource.Drawable.videoFile},
            {"eml", Resource.Drawable.emailFile},
            {"exe", Resource.Drawable.exeFile},
            {"gif", Resource.Drawable.imageFile},
            {"grxml", Resource.Drawable.htmlFile},
            {"htm", Resource.Drawable.htmlFile},
            {"html", Resource.Drawable.htmlFile},
            {"ico", Resource.Drawable.imageFile},
            {"ics", Resource.Drawable.calendarIcon},
            {"ief", Resource.Drawable.imageFile},
            {"ifb", Resource.Drawable.calendarIcon},
            {"jp2", Resource.Drawable.imageFile},
            {"jpe", Resource.Drawable.imageFile},
            {"jpeg", Resource.Drawable.imageFile},
            {"jpg", Resource.Drawable.imageFile},
            {"js", Resource.Drawable.cssFile},
            {"kar", Resource.Drawable.audioFile},
            {"m3u", Resource.Drawable.audioFile},
            {"m4a", Resource.Drawable.audioFile},
            {"m4b", Resource.Drawable.audioFile},
            {"m4p", Resource.Drawable.audioFile},
            {"m4u", Resource.Drawable.videoFile},
            {"m4v", Resource.Drawable.videoFile},
            {"mac", Resource.Drawable.imageFile},
            {"mid", Resource.Drawable.audioFile},
            {"midi", Resource.Drawable.audioFile},
            {"mka", Resource.Drawable.audioFile},
            {"mkv", Resource.Drawable.videoFile},
            {"mov", Resource.Drawable.videoFile},
            {"movie", Resource.Drawable.videoFile},
            {"mp2", Resource.Drawable.audioFile},
            {"mp3", Resource.Drawable.audioFile},
            {"mp4", Resource.Drawable.videoFile},
            {"mpe", Resource.Drawable.videoFile},
            {"mpeg", Resource.Drawable.videoFile},
            {"mpg", Resource.Drawable.videoFile},
            {"mpga", Resource.Drawable.audioFile},
            {"mxu", Resource.Drawable.videoFile},
            {"oga", Resource.Drawable.audioFile},
            {"ogg", Resource.Drawable.audioFile},
            {"pbm", Resource.Drawable.imageFile},
            {"pct", Resource.Drawable.imageFile},
            {"pdf",Resource.Drawable.pdfFile},
            {"pgm", Resource.Drawable.imageFile},
            {"pic", Resource.Drawable.imageFile},
            {"pict", Resource.Drawable.imageFile},
            {"png", Resource.Drawable.imageFile},
            {"pnm", Resource.Drawable.imageFile},
            {"pnt", Resource.Drawable.imageFile},
            {"pntg", Resource.Drawable.imageFile},
            {"ppm", Resource.Drawable.imageFile},
            {"ppt", Resource.Drawable.powerpoint},
            {"pptx", Resource.Drawable.powerpoint},
            {"potx", Resource.Drawable.powerpoint},
            {"ppsx", Resource.Drawable.powerpoint},
            {"qt", Resource.Drawable.videoFile},
            {"qti", Resource.Drawable.imageFile},
            {"qtif", Resource.Drawable.imageFile},
            {"ra", Resource.Drawable.audioFile},
            {"ram", Resource.Drawable.audioFile},
            {"ras", Resource.Drawable.imageFile},
            {"rgb", Resource.Drawable.imageFile},
            {"rtf", Resource.Drawable.textFile},
            {"rtx", Resource.Drawable.textFile},
            {"sgm", Resource.Drawable.textFile},
            {"sgml", Resource.Drawable.textFile},
            {"snd", Resource.Drawable.audioFile},
            {"svg", Resource.Drawable.imageFile},
            {"tar", Resource.Drawable.zipFile},
            {"tif", Resource.Drawable.imageFile},
            {"tiff", Resource.Drawable.imageFile},
            {"tsv", Resource.Drawable.textFile},
            {"ttc", Resource.Drawable.fontFile},
            {"ttf", Resource.Drawable.fontFile},
            {"txt", Resource.Drawable.textFile},
            {"wav", Resource.Drawable.audioFile},
            {"wma", Resource.Drawable.audioFile},
            {"wbmp", Resource.Drawable.imageFile},
            {"xbm", Resource.Drawable.imageFile},
            {"xht", Resource.Drawable.htmlFile},
            {"xhtml", Resource.Drawable.htmlFile},
            {"xpm", Resource.Drawable.imageFile},
            {"xls", Resource.Drawable.excelFile},
            {"xlsx", Resource.Drawable.excelFile},
            {"xltx", Resource.Drawable.excelFile},
            {"xlsm", Resource.Drawable.excelFile},
            {"xltm", Resource.Drawable.excelFile},
            {"zip", Resource.Drawable.zipFile}
        };
        // Returning the field means later calls get this same dictionary without rebuilding it.
        return imageResourceDictionary;
    }

    /// <summary>
    /// Maps a file name to the drawable id for its type, with genericFile as the fallback. For
    /// example, "Report.DOCX" gives ".DOCX", then ".docx", then "docx", which maps to wordFile.
    /// "notes" has no extension and gives genericFile, and "data.xyz" misses the map and also gives
    /// genericFile. Only the last extension counts: "a.tar.gz" looks up "gz". fileName must be
    /// non-null, because the lowercasing runs on whatever GetExtension returns.
    /// </summary>
    public int GetFileImageResourceBasedOnExtension(string fileName)
    {
        // Invariant lowercasing keeps the lookup independent of the device culture, so ".JPG"
        // always becomes ".jpg".
        var extension = Path.GetExtension(fileName).ToLowerInvariant();
        // Default result for names with no extension or with an extension the map does not know.
        var fileResId = Resource.Drawable.genericFile;
        if (!string.IsNullOrEmpty(extension))
        {
            var dictionary = GetImageResourceDictionary();
            // A non-empty result from GetExtension always starts with '.', so dropping the first
            // character leaves the bare extension used as the map key.
            extension = extension.Remove(0, 1);
            if (dictionary.TryGetValue(extension, out var resourceId))
            {
                fileResId = resourceId;
            }
        }

        return fileResId;
    }

    /// <summary>
    /// Returns the built-in folder drawable id and, through the out parameter, a drawable made from
    /// the custom bitmap for the same case. For example, a non-system, secure, non-empty folder
    /// gives lockedFolderFull together with LockedFolderFullIcon. A system folder ignores isSecure
    /// and pairs sysEmptyFolder or sysFullFolder with FolderFullIcon. Which custom bitmap is chosen
    /// never depends on isEmpty.
    /// </summary>
    public int GetFolderImageIconResource(bool sysFolder, bool isEmpty, bool isSecure, out Drawable bitmapDrawable)
    {
        int resId;
        Bitmap bitmap;
        // System folders always take FolderFullIcon and the sys* resources, even if isSecure is
        // true.
        if (sysFolder)
        {
            bitmap = FolderFullIcon;
            resId = isEmpty ? Resource.Drawable.sysEmptyFolder : Resource.Drawable.sysFullFolder;
        }
        else
        {
            // The bitmap depends only on isSecure, while the resource id depends on both isSecure
            // and isEmpty.
            bitmap = isSecure ? LockedFolderFullIcon : FolderFullIcon;
            resId = isSecure
                ? isEmpty
                    ? Resource.Drawable.lockedFolderEmpty
                    : Resource.Drawable.lockedFolderFull
                : isEmpty
                    ? Resource.Drawable.emptyFolder
                    : Resource.Drawable.FullFolder;
        }

        // The conversion uses MainActivityBase.MainActivityInstance, so that activity instance has
        // to exist when this runs.
        bitmapDrawable =
            BaseUtilities.ConvertBitmapToDrawable(MainActivityBase.MainActivityInstance,
                bitmap);

        return resId;
    }
    
    /// <summary>
    /// The only way shown to get an instance wired to storage. It loads through the service and
    /// then keeps that service for every later save.
    /// </summary>
    public static LauncherSettings GetInstance(LocalStorageServiceBase localStorageService)
    {
        var settings = localStorageService.LoadLauncherSettings();
        // Without this assignment, every Set and Update method below would dereference a null
        // service when it tries to save.
        settings.localStorageService = localStorageService;
        return settings;
    }

    /// <summary>
    /// Saves the new percentage and resets the shared ThemeUtilities colors before raising
    /// TransparencyChanged, so handlers run with the new value already stored and the colors reset.
    /// Passing the current value does nothing at all.
    /// </summary>
    public void SetTransparency(int transparencyPercentage)
    {
        if (this.TransparencyPercentage == transparencyPercentage)
            return;

        TransparencyPercentage = transparencyPercentage;
        localStorageService.SaveSettings(this);
        ThemeUtilities.ResetColors();
        TransparencyChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Same order as SetTransparency, but only the taskbar color is reset and
    /// TaskbarTransparencyChanged is raised.
    /// </summary>
    public void SetTaskbarTransparency(int transparencyPercentage)
    {
        if (this.TaskbarTransparencyPercentage == transparencyPercentage)
            return;

        TaskbarTransparencyPercentage = transparencyPercentage;
        localStorageService.SaveSettings(this);
        ThemeUtilities.ResetTaskbarColorWithTransparency();
        TaskbarTransparencyChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised after TransparencyPercentage has been saved and the colors reset.
    /// TaskbarTransparencyChanged follows the same order for the taskbar value.
    /// </summary>
    public event EventHandler TransparencyChanged;
    public event EventHandler TaskbarTransparencyChanged;

    /// <summary>
    /// Saves the default desktop number on change without raising an event.
    /// </summary>
    public void SetDefaultDesktopSetting(int value)
    {
        if (this.DefaultDesktop == value)
            return;

        this.DefaultDesktop = value;
        localStorageService.SaveSettings(this);
    }
     
    /// <summary>
    /// Raises FileExplorerGridViewColumnCountChanged only after a real change has been saved.
    /// </summary>
    public void SetFileExplorerGridViewColumnCountSetting(int value)
    {
        if (this.FileExplorerGridViewColumnCount == value)
            return;

        this.FileExplorerGridViewColumnCount = value;
        localStorageService.SaveSettings(this);
        FileExplorerGridViewColumnCountChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Skips both the save and DesktopAppSizeChanged when the size is unchanged.
    /// </summary>
    public void SetDesktopAppSize(int value)
    {
        if (this.DesktopAppSize == value)
            return;

        this.DesktopAppSize = value;
        localStorageService.SaveSettings(this);
        DesktopAppSizeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises ScreenInitialMarginChanged after a changed value has been saved.
    /// </summary>
    public void SetScreenInitialMargin(int value)
    {
        if (this.ScreenInitialMargin == value)
            return;

        this.ScreenInitialMargin = value;
        localStorageService.SaveSettings(this);
        ScreenInitialMarginChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Same early-return, save and raise pattern, applied to StartPanelAppSize.
    /// </summary>
    public void SetStartPanelAppSize(int appSize)
    {
        if (this.StartPanelAppSize == appSize)
            return;

        this.StartPanelAppSize = appSize;
        localStorageService.SaveSettings(this);
        StartPanelAppSizeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Classic start-view height. The Win11 height has its own setter, SetStartViewWin11Height.
    /// </summary>
    public void SetStartViewHeight(int startViewHeight)
    {
        if (this.StartViewHeight == startViewHeight)
            return;

        this.StartViewHeight = startViewHeight;
        localStorageService.SaveSettings(this);
        StartViewHeightChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Sets only the classic width. GetStartViewWidth decides which of the two widths callers
    /// actually receive.
    /// </summary>
    public void SetStartViewWidth(int startViewWidth)
    {
        if (this.StartViewWidth == startViewWidth)
            return;

        this.StartViewWidth = startViewWidth;
        localStorageService.SaveSettings(this);
        StartViewWidthChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Picks the width that matches the current style. For example, with LauncherStyle Win11 it
    /// returns StartViewWin11Width, and with Win10Modern or Win10Legacy it returns StartViewWidth.
    /// </summary>
    public int GetStartViewWidth()
    {
        return IsWindows11Mode ? StartViewWin11Width : StartViewWidth;
    }
    
    /// <summary>
    /// Picks TileWin11Width under the Win11 style and TileWidth under any other style.
    /// </summary>
    public int GetTileWidth()
    {
        return IsWindows11Mode ? TileWin11Width : TileWidth;
    }

    /// <summary>
    /// Raises StartViewWin11HeightChanged after a changed value has been saved.
    /// </summary>
    public void SetStartViewWin11Height(int startViewWin11Height)
    {
        if (this.StartViewWin11Height == startViewWin11Height)
            return;

        this.StartViewWin11Height = startViewWin11Height;
        localStorageService.SaveSettings(this);
        StartViewWin11HeightChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises StartViewWin11WidthChanged after a changed value has been saved.
    /// </summary>
    public void SetStartViewWin11Width(int startViewWin11Width)
    {
        if (this.StartViewWin11Width == startViewWin11Width)
            return;

        this.StartViewWin11Width = startViewWin11Width;
        localStorageService.SaveSettings(this);
        StartViewWin11WidthChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises TaskbarThicknessChanged after a changed value has been saved.
    /// </summary>
    public void SetTaskBarThickness(int taskbarThickness)
    {
        if (this.TaskbarThickness == taskbarThickness)
            return;

        this.TaskbarThickness = taskbarThickness;
        localStorageService.SaveSettings(this);
        TaskbarThicknessChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Updates only the classic tile width and raises TileWidthChanged.
    /// </summary>
    public void SetTileWidth(int tileWidth)
    {
        if (this.TileWidth == tileWidth)
            return;

        this.TileWidth = tileWidth;
        localStorageService.SaveSettings(this);
        TileWidthChanged?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Updates only the Win11 tile width and raises TileWin11WidthChanged.
    /// </summary>
    public void SetTileWin11Width(int tileWidth)
    {
        if (this.TileWin11Width == tileWidth)
            return;

        this.TileWin11Width = tileWidth;
        localStorageService.SaveSettings(this);
        TileWin11WidthChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises DesktopAppLabelSizeChanged after a changed value has been saved.
    /// </summary>
    public void SetDesktopAppLabelSize(int desktopAppLabelSize)
    {
        if (this.DesktopAppLabelSize == desktopAppLabelSize)
            return;

        this.DesktopAppLabelSize = desktopAppLabelSize;
        localStorageService.SaveSettings(this);
        DesktopAppLabelSizeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared CalendarSettingChanged event rather than an event of its own.
    /// </summary>
    public void SetCalendarAgendaViewSize(int calendarAgendaViewSize)
    {
        if (this.CalendarAgendaViewSize == calendarAgendaViewSize)
            return;

        this.CalendarAgendaViewSize = calendarAgendaViewSize;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises StartPanelAppLabelSizeChanged after a changed value has been saved.
    /// </summary>
    public void SetStartPanelAppLabelSize(int startPanelAppLabelSize)
    {
        if (this.StartPanelAppLabelSize == startPanelAppLabelSize)
            return;

        this.StartPanelAppLabelSize = startPanelAppLabelSize;
        localStorageService.SaveSettings(this);
        StartPanelAppLabelSizeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change; no event is raised.
    /// </summary>
    public void UpdateLockWidgetsSetting(bool newSetting)
    {
        if (this.LockWidgets == newSetting)
            return;

        this.LockWidgets = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Overwrites the path, label and media type on the existing nested object and always saves,
    /// even when the values are unchanged. No event is raised.
    /// </summary>
    public void UpdateLiveWallperSettings(string filePath, string fileLabel, StorageMediaType mediaType)
    {
        var settings = this.LiveWallperSettings;
        settings.FilePath = filePath;
        settings.FileName = fileLabel;
        settings.MediaType = mediaType;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Only the aspect flag on the nested object is compared, so a matching value skips the save.
    /// </summary>
    public void UpdateLiveWallperSettingsMaintainAspectRatio(bool liveWallpaperMaintainAspectRatio)
    {
        var settings = this.LiveWallperSettings;
        if (settings.KeepAspect == liveWallpaperMaintainAspectRatio)
            return;

        settings.KeepAspect = liveWallpaperMaintainAspectRatio;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateDontAlignWallpaperAspectRatioSetting(bool newSetting)
    {
        if (this.DontAlignWallpaperAspectRatio == newSetting)
            return;

        this.DontAlignWallpaperAspectRatio = newSetting;
        localStorageService.SaveSettings(this);
    }
    
    /// <summary>
    /// Saves on change without raising an event. DefaultSettingsForUltimateEdition starts with this
    /// flag on.
    /// </summary>
    public void UpdateUseHighResolutoinBingImageSetting(bool newSetting)
    {
        if (this.UseHighResolutoinBingImage == newSetting)
            return;

        this.UseHighResolutoinBingImage = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateChangeBingWallpaperDailySetting(bool newSetting)
    {
        if (this.ChangeBingWallpaperDaily == newSetting)
            return;

        this.ChangeBingWallpaperDaily = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raised by UpdateHidePinningAppsLabelSetting.
    /// </summary>
    public event EventHandler PinnedAppsLabelHideSettingChanged;
    /// <summary>
    /// Raises HideTaskBarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideTaskBarSetting(bool newSetting)
    {
        if (this.HideTaskBar == newSetting)
            return;

        this.HideTaskBar = newSetting;
        localStorageService.SaveSettings(this);
        HideTaskBarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateFreezeLayoutSetting(bool newSetting)
    {
        if (this.FreezeAppLayout == newSetting)
            return;

        this.FreezeAppLayout = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises DisableAnimationsSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateDisableAnimationsSetting(bool newSetting)
    {
        if (this.DisableAnimations == newSetting)
            return;

        this.DisableAnimations = newSetting;
        localStorageService.SaveSettings(this);
        DisableAnimationsSettingChanged?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Raises DesktopBackgroundChanged rather than an event of its own, so background listeners
    /// refresh when the slideshow is toggled.
    /// </summary>
    public void UpdateStartSlideshowSetting(bool newSetting)
    {
        if (this.StartSlideshow == newSetting)
            return;

        this.StartSlideshow = newSetting;
        localStorageService.SaveSettings(this);
        DesktopBackgroundChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises DarkAppLabelsSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateDarkAppLabelsSetting(bool newSetting)
    {
        if (this.DarkAppLabels == newSetting)
            return;

        this.DarkAppLabels = newSetting;
        localStorageService.SaveSettings(this);
        DarkAppLabelsSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised by UpdateStartSlideshowSetting and SetDesktopColor, and by SetBackgroundWallpaper and
    /// SetDefaultWallpaperIndex unless their flag argument is false.
    /// </summary>
    public event EventHandler DesktopBackgroundChanged;
    public event EventHandler DarkAppLabelsSettingChanged;

    /// <summary>
    /// Raises HidePageMarkerSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHidePageMarkerSetting(bool newSetting)
    {
        if (this.HidePageMarker == newSetting)
            return;

        this.HidePageMarker = newSetting;
        localStorageService.SaveSettings(this);
        HidePageMarkerSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HidePageMarkerSettingChanged;

    /// <summary>
    /// Raises KeepLabelAlwaysBelowIconSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateKeepLabelAlwaysBelowIconSetting(bool newSetting)
    {
        if (this.KeepLabelAlwaysBelowIcon == newSetting)
            return;

        this.KeepLabelAlwaysBelowIcon = newSetting;
        localStorageService.SaveSettings(this);
        KeepLabelAlwaysBelowIconSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler KeepLabelAlwaysBelowIconSettingChanged;
    public event EventHandler HideTaskBarSettingChanged;
    public event EventHandler DisableAnimationsSettingChanged;

    /// <summary>
    /// This and the other calendar display toggles all raise CalendarSettingChanged, so its
    /// handlers have to re-read every calendar option.
    /// </summary>
    public void UpdateDoNotDisplayDaysInYearViewSetting(bool newSetting)
    {
        if (this.DoNotDisplayDaysInYearView == newSetting)
            return;

        this.DoNotDisplayDaysInYearView = newSetting;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Also raises the shared CalendarSettingChanged.
    /// </summary>
    public void UpdateShowEventsAsAgendaSetting(bool newSetting)
    {
        if (this.ShowEventsAsAgenda == newSetting)
            return;

        this.ShowEventsAsAgenda = newSetting;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Treats zero or a negative stored value as "none recorded" and returns MaxBrightnessScale
    /// instead. For example, 0 gives 255 and 400 gives 400.
    /// </summary>
    public int GetBrightnessMaxScore()
    {
        return this.BrightnessMaxScore > 0 ? this.BrightnessMaxScore : MaxBrightnessScale;
    }

    /// <summary>
    /// Only ever raises the recorded ceiling. With nothing stored, the effective score is 255, so
    /// an input of 300 is saved while 200 is ignored. After 300 is stored, an input of 280 is
    /// ignored as well.
    /// </summary>
    public void UpdateBrightnessMaxScore(int brightnessScore)
    {
        var score = GetBrightnessMaxScore();
        if (brightnessScore <= score)
            return;

        this.BrightnessMaxScore = brightnessScore;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises the shared CalendarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateInheritEventColorsSetting(bool newSetting)
    {
        if (this.InheritEventColors == newSetting)
            return;

        this.InheritEventColors = newSetting;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared CalendarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateDoNotHighlightWeekendColumnsSetting(bool newSetting)
    {
        if (this.DoNotHighlightWeekendColumns == newSetting)
            return;

        this.DoNotHighlightWeekendColumns = newSetting;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared CalendarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateMondayAsFirstCalendarDaySetting(bool newSetting)
    {
        if (this.MondayAsFirstCalendarDay == newSetting)
            return;

        this.MondayAsFirstCalendarDay = newSetting;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised by SetPinnedAppsColumnsCount when TiledAppsColumnsCount changes.
    /// </summary>
    public event EventHandler PinnedAppsColumnsCountChanged;
    public event EventHandler HideDesktopAppsLabelSettingChanged;
    public event EventHandler HideDesktopFoldersLabelSettingChanged;
    public event EventHandler TilesColorChanged;
    public event EventHandler StartViewHeightChanged;
    public event EventHandler StartViewWidthChanged;
    public event EventHandler StartViewWin11HeightChanged;
    public event EventHandler StartViewWin11WidthChanged;
    
    public event EventHandler TileWidthChanged;
    public event EventHandler TileWin11WidthChanged;
    
    public event EventHandler DesktopAppSizeChanged;
    public event EventHandler FileExplorerGridViewColumnCountChanged;
    public event EventHandler ScreenInitialMarginChanged;
    public event EventHandler StartPanelAppSizeChanged;
    public event EventHandler DesktopAppLabelSizeChanged;
    public event EventHandler StartPanelAppLabelSizeChanged;
    /// <summary>
    /// Raised by SetCalendarAgendaViewSize and by six Update methods: DoNotDisplayDaysInYearView,
    /// ShowEventsAsAgenda, InheritEventColors, DoNotHighlightWeekendColumns,
    /// MondayAsFirstCalendarDay and SwipeVerticallyToChangeMonth.
    /// </summary>
    public event EventHandler CalendarSettingChanged;
    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateKeepNotificationIntactOnAppOpenSetting(bool newSetting)
    {
        if (this.KeepNotificationIntactOnAppOpen == newSetting)
            return;

        this.KeepNotificationIntactOnAppOpen = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises HideNotificationCenterWhenEmptyChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideNotificationCenterWhenEmptySetting(bool newSetting)
    {
        if (this.HideNotificationCenterWhenEmpty == newSetting)
            return;

        this.HideNotificationCenterWhenEmpty = newSetting;
        localStorageService.SaveSettings(this);
        HideNotificationCenterWhenEmptyChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateResetCalendarViewOnCloseSetting(bool newSetting)
    {
        if (this.ResetCalendarViewOnClose == newSetting)
            return;

        this.ResetCalendarViewOnClose = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises the shared CalendarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateSwipeVerticallyToChangeMonthSetting(bool newSetting)
    {
        if (this.SwipeVerticallyToChangeMonth == newSetting)
            return;

        this.SwipeVerticallyToChangeMonth = newSetting;
        localStorageService.SaveSettings(this);
        CalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Resets each premium option through its own Update method, so every option that actually
    /// changes is saved and raises its own event or dialog, while options already off return early.
    /// Win11 falls back to Win10Modern, and the color scheme goes to Dark, which also sets
    /// ColorSchemeChangedBeforeRestart if it changes. Finally the launcher-agnostic settings on the
    /// main activity are switched off too, which needs MainActivityBase.MainActivityInstance to be
    /// set.
    /// </summary>
    private void TurnOffPremiumFeatures()
    {
        UpdateShowEventsInCalendarSetting(false);
        if (this.LauncherStyle == LauncherStyle.Win11)
        {
            UpdateLauncherStyleSetting(LauncherStyle.Win10Modern);
        }
        
        UpdateSuperDarkModeSetting(false);
        UpdateOneDriveForBackupSetting(false);
        UpdateColorSchemeSetting(ColorScheme.Dark);
        UpdateHideSubscriptionButtonOnStartPanelSetting(false);
        MainActivityBase.MainActivityInstance.LauncherAgnosticSettings.TurnOffPremiumFeatures();
    }

    private void TurnOffUltimateFeatures()
    {
        UpdateSplitDesktopViewSetting(false);
        UpdateUseDesktopAffinityForNativeWindowsSetting(false);
    }
    
    /// <summary>
    /// The flag is saved only when it changes, but TurnOffPremiumFeatures runs on every call that
    /// leaves HasUserPaid false. For example, calling with false while the flag is already false
    /// skips the save and still turns the premium options off.
    /// </summary>
    public void UpdateHasUserPaidSetting(bool newSetting)
    {
        if (this.HasUserPaid != newSetting)
        {
            this.HasUserPaid = newSetting;
            localStorageService.SaveSettings(this);
        }

        if (!this.HasUserPaid)
        {
            TurnOffPremiumFeatures();
        }
    }

    /// <summary>
    /// Raises HideAppIndexSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideAppIndexSetting(bool newSetting)
    {
        if (this.HideAppIndex == newSetting)
            return;

        this.HideAppIndex = newSetting;
        localStorageService.SaveSettings(this);
        HideAppIndexSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideWin11RecentAppsSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideWin11RecentAppsSetting(bool newSetting)
    {
        if (this.HideWin11RecentApps == newSetting)
            return;

        this.HideWin11RecentApps = newSetting;
        localStorageService.SaveSettings(this);
        HideWin11RecentAppsSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HideNotificationCenterWhenEmptyChanged;
    public event EventHandler TakeWallpaperThemeSettingChanged;
    public event EventHandler ShowEventsInCalendarSettingChanged;
    public event EventHandler HideAppIndexSettingChanged;
    public event EventHandler HideWin11RecentAppsSettingChanged;

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateCloseStartPanelOnAppOpenSetting(bool newSetting)
    {
        if (this.CloseStartPanelOnAppOpen == newSetting)
            return;

        this.CloseStartPanelOnAppOpen = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises MakeAppIndexFontSmallSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateMakeAppIndexFontSmallSetting(bool newSetting)
    {
        if (this.MakeAppIndexFontSmall == newSetting)
            return;

        this.MakeAppIndexFontSmall = newSetting;
        localStorageService.SaveSettings(this);
        MakeAppIndexFontSmallSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler MakeAppIndexFontSmallSettingChanged;

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateLaunchAppsInMultiScreenSetting(bool newSetting)
    {
        if (this.LaunchAppsInMultiScreen == newSetting)
            return;

        this.LaunchAppsInMultiScreen = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// After saving, asks for a launcher restart through a confirmation dialog on the main activity
    /// instead of raising an event. The split layout in DesktopCountsOnTheScreen therefore shows
    /// only after a restart.
    /// </summary>
    public void UpdateSplitDesktopViewSetting(bool newSetting)
    {
        if (this.SplitDesktopView == newSetting)
            return;

        this.SplitDesktopView = newSetting;
        localStorageService.SaveSettings(this);
        BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivityBase.MainActivityInstance,
            Resource.String.personalize_restartLauncherToUpdateThisSetting);
    }

    /// <summary>
    /// Saves on change without raising an event. DefaultSettingsForFoldablesEdition starts with it
    /// on.
    /// </summary>
    public void UpdateUseDesktopAffinityForNativeWindowsSetting(bool newSetting)
    {
        if (this.UseDesktopAffinityForNativeWindows == newSetting)
            return;

        this.UseDesktopAffinityForNativeWindows = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateLaunchAppsInMultiTaskSetting(bool newSetting)
    {
        if (this.LaunchAppsInMultiTask == newSetting)
            return;

        this.LaunchAppsInMultiTask = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises its own ShowEventsInCalendarSettingChanged, not the shared calendar event.
    /// TurnOffPremiumFeatures calls it with false.
    /// </summary>
    public void UpdateShowEventsInCalendarSetting(bool newSetting)
    {
        if (this.ShowEventsInCalendar == newSetting)
            return;

        this.ShowEventsInCalendar = newSetting;
        localStorageService.SaveSettings(this);
        ShowEventsInCalendarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves only on a real change, but raises TakeWallpaperThemeSettingChanged on every call, so
    /// it also works as a way to re-apply the wallpaper theme.
    /// </summary>
    public void UpdateTakeWallpaperThemeSetting(bool newSetting)
    {
        if (this.TakeWallpaperTheme != newSetting)
        {
            this.TakeWallpaperTheme = newSetting;
            localStorageService.SaveSettings(this);
        }

        InvokeTakeWallpaperThemeSetting();
    }

    /// <summary>
    /// Shared by UpdateTakeWallpaperThemeSetting and UpdateColorSchemeChangedBeforeRestartSetting.
    /// </summary>
    private void InvokeTakeWallpaperThemeSetting()
    {
        TakeWallpaperThemeSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises DoNotShowTilesInThemeColorSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateDoNotShowTilesInThemeColorSetting(bool newSetting)
    {
        if (this.DoNotShowTilesInThemeColor == newSetting)
            return;

        this.DoNotShowTilesInThemeColor = newSetting;
        localStorageService.SaveSettings(this);
        DoNotShowTilesInThemeColorSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler DoNotShowTilesInThemeColorSettingChanged;

    public void UpdateHideAndroidStatusBarSetting(bool newSetting)
    {
        if (this.HideAndroidStatusBar == newSetting)
            return;

        this.HideAndroidStatusBar = newSetting;
        localStorageService.SaveSettings(this);
        ShowAndroidNavigationBarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises ShowAndroidNavigationBarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateShowAndroidNavigationBarSetting(bool newSetting)
    {
        if (this.ShowAndroidNavigationBar == newSetting)
            return;

        this.ShowAndroidNavigationBar = newSetting;
        localStorageService.SaveSettings(this);
        ShowAndroidNavigationBarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler ShowAndroidNavigationBarSettingChanged;

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateProtectHiddenAppsSetting(bool newSetting)
    {
        if (this.ProtectHiddenApps == newSetting)
            return;

        this.ProtectHiddenApps = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises ProfilePicSizeSettingChanged after a changed size has been saved.
    /// </summary>
    public void UpdateProfilePicSize(int newSetting)
    {
        if (this.ProfilePicSize == newSetting)
            return;

        this.ProfilePicSize = newSetting;
        localStorageService.SaveSettings(this);
        ProfilePicSizeSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideUserProfileSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideUserProfileSetting(bool newSetting)
    {
        if (this.HideUserProfile == newSetting)
            return;

        this.HideUserProfile = newSetting;
        localStorageService.SaveSettings(this);
        HideUserProfileSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises MakeProfilePicRoundSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateMakeProfilePicRoundSetting(bool newSetting)
    {
        if (this.MakeProfilePicRound == newSetting)
            return;

        this.MakeProfilePicRound = newSetting;
        localStorageService.SaveSettings(this);
        MakeProfilePicRoundSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HideUserProfileSettingChanged;
    public event EventHandler MakeProfilePicRoundSettingChanged;
    public event EventHandler ProfilePicSizeSettingChanged;

    /// <summary>
    /// Raises HideAppSearchViewSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideAppSearchViewSetting(bool newSetting)
    {
        if (this.HideAppSearchView == newSetting)
            return;

        this.HideAppSearchView = newSetting;
        localStorageService.SaveSettings(this);
        HideAppSearchViewSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateLockTiledAppsSetting(bool newSetting)
    {
        if (this.LockTiledApps == newSetting)
            return;

        this.LockTiledApps = newSetting;
        localStorageService.SaveSettings(this);
    }
    
    /// <summary>
    /// Raises HideDesktopFoldersLabelSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideDesktopFoldersLabelSetting(bool newSetting)
    {
        if (this.HideDesktopFoldersLabel == newSetting)
            return;

        this.HideDesktopFoldersLabel = newSetting;
        localStorageService.SaveSettings(this);
        HideDesktopFoldersLabelSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HideAppSearchViewSettingChanged;
    public void UpdateBingWallpaperSettings(DateTime bingWallpaperToChangeAtDateTimeUtc, string title, 
        string copyrightText)
    {
        BingWallpaperToChangeAtDateTimeUtc = bingWallpaperToChangeAtDateTimeUtc;
        BingWallpaperTitle = title;
        BingCopyright = copyrightText;
        ThemeColorToChange = true;
        localStorageService.SaveSettings(this);
        BingWallpaperChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler BingWallpaperChanged;

    /// <summary>
    /// Always saves, with no equality check, so repeated calls with the same time still write to
    /// storage.
    /// </summary>
    public void UpdateWinXWallpaperLastRefreshDateTimeInUtcSetting(DateTime newSetting)
    {
        WinXWallpaperLastRefreshDateTimeInUtc = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves on change without raising an event. UpdateHideSuggestionsSetting and
    /// UpdateHideSearchHistorySetting below work the same way.
    /// </summary>
    public void UpdateKeepQueryTextSetting(bool newSetting)
    {
        if (this.KeepQueryText == newSetting)
            return;

        this.KeepQueryText = newSetting;
        localStorageService.SaveSettings(this);
    }

    public void UpdateHideSuggestionsSetting(bool newSetting)
    {
        if (this.HideSuggestions == newSetting)
            return;

        this.HideSuggestions = newSetting;
        localStorageService.SaveSettings(this);
    }

    public void UpdateHideSearchHistorySetting(bool newSetting)
    {
        if (this.HideSearchHistory == newSetting)
            return;

        this.HideSearchHistory = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises HideDesktopAppsLabelSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideDesktopAppsLabelSetting(bool newSetting)
    {
        if (this.HideDesktopAppsLabel == newSetting)
            return;

        this.HideDesktopAppsLabel = newSetting;
        localStorageService.SaveSettings(this);
        HideDesktopAppsLabelSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Writes HidePinnedAppsLabel and raises PinnedAppsLabelHideSettingChanged.
    /// </summary>
    public void UpdateHidePinningAppsLabelSetting(bool newSetting)
    {
        if (this.HidePinnedAppsLabel == newSetting)
            return;

        this.HidePinnedAppsLabel = newSetting;
        localStorageService.SaveSettings(this);
        PinnedAppsLabelHideSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// String equality compares by value, so two nulls count as equal and skip the save.
    /// </summary>
    public void SetIconAppPackage(string value)
    {
        if (this.IconAppPackage == value) return;
        this.IconAppPackage = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises LauncherStyleChanged after saving. GetStartViewWidth and GetTileWidth switch to the
    /// new values immediately, because they read the style on each call.
    /// </summary>
    public void UpdateLauncherStyleSetting(LauncherStyle value)
    {
        if (this.LauncherStyle == value)
            return;

        this.LauncherStyle = value;
        localStorageService.SaveSettings(this);
        LauncherStyleChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Every real change also sets ColorSchemeChangedBeforeRestart, and both values are written in
    /// the same save. No event is raised.
    /// </summary>
    public void UpdateColorSchemeSetting(ColorScheme value)
    {
        if (this.ColorScheme == value)
            return;

        this.ColorScheme = value;
        ColorSchemeChangedBeforeRestart = true;
        localStorageService.SaveSettings(this);
    }
    
    /// <summary>
    /// Clearing the flag while TakeWallpaperTheme is on raises TakeWallpaperThemeSettingChanged.
    /// Setting it to true, or clearing it with that option off, only saves.
    /// </summary>
    public void UpdateColorSchemeChangedBeforeRestartSetting(bool value)
    {
        if (this.ColorSchemeChangedBeforeRestart == value)
            return;

        this.ColorSchemeChangedBeforeRestart = value;
        localStorageService.SaveSettings(this);
        if (!value && this.TakeWallpaperTheme)
        {
            InvokeTakeWallpaperThemeSetting();
        }
    }

    /// <summary>
    /// Raised by SetThemeColorSetting, and by UpdateSuperDarkModeSetting while IsDarkMode is true.
    /// </summary>
    public event EventHandler ThemeColorChanged;
    public event EventHandler LauncherStyleChanged;
    public event EventHandler TaskbarThicknessChanged;

    /// <summary>
    /// Assigns and saves without an equality check. Passing triggerEvent false stores the type
    /// without raising DesktopBackgroundChanged.
    /// </summary>
    public void SetBackgroundWallpaper(DesktopBackgroundType wallPaperType, bool triggerEvent = true)
    {
        this.DesktopBackgroundType = wallPaperType;
        localStorageService.SaveSettings(this);
        if (triggerEvent)
        {
            DesktopBackgroundChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Saves on change without raising an event. TurnOffPremiumFeatures calls it with false.
    /// </summary>
    public void UpdateOneDriveForBackupSetting(bool value)
    {
        if (this.UseOneDriveForBackup == value)
            return;

        this.UseOneDriveForBackup = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises HideAndroidSettingsButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideAndroidSettingsButtonSetting(bool value)
    {
        if (this.HideAndroidSettingsButton == value)
            return;

        this.HideAndroidSettingsButton = value;
        localStorageService.SaveSettings(this);
        HideAndroidSettingsButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HideAndroidSettingsButtonSettingChanged;

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateMakeContextMenuAccessibleSetting(bool value)
    {
        if (this.MakeContextMenuAccessible == value)
            return;

        this.MakeContextMenuAccessible = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises HideSubscriptionButtonOnTaskbarSettingChanged, whose name differs from the property
    /// it reports.
    /// </summary>
    public void UpdateHideSubscriptionButtonOnStartPanelSetting(bool value)
    {
        if (this.HideSubscriptionButtonOnStartPanel == value)
            return;

        this.HideSubscriptionButtonOnStartPanel = value;
        localStorageService.SaveSettings(this);
        HideSubscriptionButtonOnTaskbarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HideSubscriptionButtonOnTaskbarSettingChanged;

    /// <summary>
    /// Always saves a real change, but resets colors and raises ThemeColorChanged only while
    /// IsDarkMode is true. With IsDarkMode false, the stored flag changes and nothing visible is
    /// refreshed.
    /// </summary>
    public void UpdateSuperDarkModeSetting(bool value)
    {
        if (this.SuperDarkMode == value)
            return;

        this.SuperDarkMode = value;
        localStorageService.SaveSettings(this);
        if (this.IsDarkMode)
        {
            ThemeUtilities.ResetColors();
            ThemeColorChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Saves only; no event is raised, unlike the five file-explorer shortcut updates that raise
    /// FileExplorerQuickAccessShortcutSettingChanged.
    /// </summary>
    public void UpdateHideOneDriveShortcutSetting(bool value)
    {
        if (this.HideOneDriveShortcut == value)
            return;

        this.HideOneDriveShortcut = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves on change only; no event is raised.
    /// </summary>
    public void UpdateHideFtpShortcutSetting(bool value)
    {
        if (this.HideFtpShortcut == value)
            return;

        this.HideFtpShortcut = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises the shared FileExplorerQuickAccessShortcutSettingChanged event.
    /// </summary>
    public void UpdateHideDocumentsShortcutSetting(bool value)
    {
        if (this.HideDocumentsShortcut == value)
            return;

        this.HideDocumentsShortcut = value;
        localStorageService.SaveSettings(this);
        FileExplorerQuickAccessShortcutSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared FileExplorerQuickAccessShortcutSettingChanged event.
    /// </summary>
    public void UpdateHideDownloadsShortcutSetting(bool value)
    {
        if (this.HideDownloadsShortcut == value)
            return;

        this.HideDownloadsShortcut = value;
        localStorageService.SaveSettings(this);
        FileExplorerQuickAccessShortcutSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared FileExplorerQuickAccessShortcutSettingChanged event.
    /// </summary>
    public void UpdateHideAudioShortcutSetting(bool value)
    {
        if (this.HideAudioShortcut == value)
            return;

        this.HideAudioShortcut = value;
        localStorageService.SaveSettings(this);
        FileExplorerQuickAccessShortcutSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideLabelsInGridViewSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideLabelsInGridViewSetting(bool value)
    {
        if (this.HideLabelsInGridView == value)
            return;

        this.HideLabelsInGridView = value;
        localStorageService.SaveSettings(this);
        HideLabelsInGridViewSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared FileExplorerQuickAccessShortcutSettingChanged event.
    /// </summary>
    public void UpdateHideVideoShortcutSetting(bool value)
    {
        if (this.HideVideoShortcut == value)
            return;

        this.HideVideoShortcut = value;
        localStorageService.SaveSettings(this);
        FileExplorerQuickAccessShortcutSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the shared FileExplorerQuickAccessShortcutSettingChanged event.
    /// </summary>
    public void UpdateHidePicturesShortcutSetting(bool value)
    {
        if (this.HidePicturesShortcut == value)
            return;

        this.HidePicturesShortcut = value;
        localStorageService.SaveSettings(this);
        FileExplorerQuickAccessShortcutSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideFilesFooterSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideFilesFooterSetting(bool value)
    {
        if (this.HideFilesFooter == value)
            return;

        this.HideFilesFooter = value;
        localStorageService.SaveSettings(this);
        HideFilesFooterSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change without raising an event. The next several window, folder and gesture
    /// toggles behave the same way.
    /// </summary>
    public void UpdateCloseWindowsOnHomeButtonPressSetting(bool value)
    {
        if (this.CloseWindowsOnHomeButtonPress == value)
            return;

        this.CloseWindowsOnHomeButtonPress = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateCloseFolderOnAppOpenSetting(bool value)
    {
        if (this.CloseFolderOnAppOpen == value)
            return;

        this.CloseFolderOnAppOpen = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateShowAppIconPreviewSetting(bool value)
    {
        if (this.ShowAppIconPreview == value)
            return;

        this.ShowAppIconPreview = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateEnableGesturesSetting(bool value)
    {
        if (this.EnableGestures == value)
            return;

        this.EnableGestures = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateUseSystemViewerForMediaFilesSetting(bool value)
    {
        if (this.UseSystemViewerForMediaFiles == value)
            return;

        this.UseSystemViewerForMediaFiles = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateEnableDoubleClickSetting(bool value)
    {
        if (this.EnableDoubleClick == value)
            return;

        this.EnableDoubleClick = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateDoNotMoveWindowsFreelySetting(bool value)
    {
        if (this.DoNotMoveWindowsFreely == value)
            return;

        this.DoNotMoveWindowsFreely = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateLeaveWindowsMinimizedOnHomeButtonPressSetting(bool value)
    {
        if (this.LeaveWindowsMinimizedOnHomeButtonPress == value)
            return;

        this.LeaveWindowsMinimizedOnHomeButtonPress = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateQuickActionCollapsedSetting(bool value)
    {
        if (this.QuickActionCollapsed == value)
            return;

        this.QuickActionCollapsed = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises HideFileExplorerRibbonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideFileExplorerRibbonSetting(bool value)
    {
        if (this.HideFileExplorerRibbon == value)
            return;

        this.HideFileExplorerRibbon = value;
        localStorageService.SaveSettings(this);
        HideFileExplorerRibbonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideFileListHeaderSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideFileListHeaderSetting(bool value)
    {
        if (this.HideFileListHeader == value)
            return;

        this.HideFileListHeader = value;
        localStorageService.SaveSettings(this);
        HideFileListHeaderSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises ShowFileExploreCheckBoxesSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateShowFileExploreCheckBoxesSetting(bool value)
    {
        if (this.ShowFileExploreCheckBoxes == value)
            return;

        this.ShowFileExploreCheckBoxes = value;
        localStorageService.SaveSettings(this);
        ShowFileExploreCheckBoxesSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler HideFileListHeaderSettingChanged;
    public event EventHandler HideFilesFooterSettingChanged;
    public event EventHandler ShowFileExploreCheckBoxesSettingChanged;
    public event EventHandler HideFileExplorerRibbonSettingChanged;
    public event EventHandler HideLabelsInGridViewSettingChanged;
    /// <summary>
    /// Raised by the Documents, Downloads, Audio, Video and Pictures shortcut updates.
    /// </summary>
    public event EventHandler FileExplorerQuickAccessShortcutSettingChanged;

    /// <summary>
    /// The three volume setters save on change only; none raises an event.
    /// </summary>
    public void SetNotificationVolume(int volume)
    {
        if (this.NotificationVolume == volume)
            return;

        this.NotificationVolume = volume;
        localStorageService.SaveSettings(this);
    }

    public void SetSystemVolume(int volume)
    {
        if (this.SystemVolume == volume)
            return;

        this.SystemVolume = volume;
        localStorageService.SaveSettings(this);
    }

    public void SetRingerVolume(int volume)
    {
        if (this.RingerVolume == volume)
            return;

        this.RingerVolume = volume;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Forces the background type to Color before storing the color, then saves once and raises
    /// DesktopBackgroundChanged. There is no equality check, so the same color still saves and
    /// notifies.
    /// </summary>
    public void SetDesktopColor(string color)
    {
        DesktopBackgroundType = DesktopBackgroundType.Color;
        DesktopColor = color;
        localStorageService.SaveSettings(this);
        DesktopBackgroundChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Set membership test. SelectedCalendars must be non-null.
    /// </summary>
    public bool IsCalendarSelected(long calendarId)
    {
        return SelectedCalendars.Contains(calendarId);
    }

    /// <summary>
    /// Adds or removes the id and always saves, even when the set did not change, such as adding an
    /// id that is already present or removing one that is absent.
    /// </summary>
    public void UpdateSelectedCalendars(long calendarId, bool isChecked)
    {
        if (isChecked)
        {
            SelectedCalendars.Add(calendarId);
        }
        else
        {
            SelectedCalendars.Remove(calendarId);
        }

        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// No equality check, so every call saves and raises WindowsStartButtonIconChanged.
    /// </summary>
    public void SetWindowsStartButtonIcon(Bitmap bitmap)
    {
        WindowsStartButtonIcon = bitmap;
        localStorageService.SaveSettings(this);
        WindowsStartButtonIconChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler WindowsStartButtonIconChanged;

    /// <summary>
    /// Saves without raising an event. GetFolderImageIconResource picks up the new bitmap on its
    /// next call.
    /// </summary>
    public void SetFolderFullIcon(Bitmap bitmap)
    {
        FolderFullIcon = bitmap;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Saves without raising an event. GetFolderImageIconResource reads the bitmap on each call.
    /// </summary>
    public void SetLockedFolderFullIcon(Bitmap bitmap)
    {
        LockedFolderFullIcon = bitmap;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Records the caller's time and clears ThemeColorToChange together with the new color, so one
    /// save covers all three. Colors are reset before ThemeColorChanged is raised, so handlers run
    /// after the reset. There is no equality check.
    /// </summary>
    public void SetThemeColorSetting(string color, DateTime timeAOfChange)
    {
        ThemeColorChangeDateTimeUtc = timeAOfChange;
        ThemeColor = color;
        ThemeColorToChange = false;
        localStorageService.SaveSettings(this);
        ThemeUtilities.ResetColors();
        ThemeColorChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Resets only the tile color in ThemeUtilities, then raises TilesColorChanged.
    /// </summary>
    public void SetTilesColorSetting(string color)
    {
        if (TilesColor == color)
            return;

        TilesColor = color;
        localStorageService.SaveSettings(this);
        ThemeUtilities.ResetTileColor();
        TilesColorChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// After saving, shows a restart confirmation instead of raising an event, so the new badge
    /// color shows only after a restart.
    /// </summary>
    public void SetBadgeColorSetting(string color)
    {
        if (BadgeColor == color)
            return;

        BadgeColor = color;
        localStorageService.SaveSettings(this);
        BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivityBase.MainActivityInstance,
            Resource.String.personalize_restartLauncherToUpdateThisSetting);
    }

    /// <summary>
    /// No equality check. Passing raiseEvent false stores the index without raising
    /// DesktopBackgroundChanged.
    /// </summary>
    public void SetDefaultWallpaperIndex(int wallPaperPosition, bool raiseEvent = true)
    {
        this.WinXWallpaperIndex = wallPaperPosition;
        localStorageService.SaveSettings(this);
        if (raiseEvent)
        {
            DesktopBackgroundChanged?.Invoke(this, EventArgs.Empty);
        }
    }


    /// <summary>
    /// Shares CellsCountChanged with SetGridCellsCountY.
    /// </summary>
    public void SetGridCellsCountX(int gridCellsX)
    {
        if (this.CellsCountX == gridCellsX)
            return;

        this.CellsCountX = gridCellsX;
        localStorageService.SaveSettings(this);
        CellsCountChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Shares CellsCountChanged with SetGridCellsCountX.
    /// </summary>
    public void SetGridCellsCountY(int gridCellsY)
    {
        if (this.CellsCountY == gridCellsY)
            return;

        this.CellsCountY = gridCellsY;
        localStorageService.SaveSettings(this);
        CellsCountChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler CellsCountChanged;

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void SetRecentViewAppsCount(int value)
    {
        if (this.RecentViewAppsCount == value)
            return;

        this.RecentViewAppsCount = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Writes TiledAppsColumnsCount and raises PinnedAppsColumnsCountChanged.
    /// </summary>
    public void SetPinnedAppsColumnsCount(int value)
    {
        if (this.TiledAppsColumnsCount == value)
            return;

        this.TiledAppsColumnsCount = value;
        localStorageService.SaveSettings(this);
        PinnedAppsColumnsCountChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void SetSlideshowTimerHours(int value)
    {
        if (this.SlideshowTimerHours == value)
            return;

        this.SlideshowTimerHours = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// This and the calendar, search, widget and contacts size updates below save on change and
    /// raise no event.
    /// </summary>
    public void UpdateNotificationHeight(int value)
    {
        if (this.NotificationHeight == value)
            return;

        this.NotificationHeight = value;
        localStorageService.SaveSettings(this);
    }
    
    public void UpdateCalendarHeight(int value)
    {
        if (this.CalendarHeight == value)
            return;

        this.CalendarHeight = value;
        localStorageService.SaveSettings(this);
    }
        
    public void UpdateCalendarWidth(int value)
    {
        if (this.CalendarWidth == value)
            return;

        this.CalendarWidth = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateSearchViewHeight(int value)
    {
        if (this.SearchViewHeight == value)
            return;

        this.SearchViewHeight = value;
        localStorageService.SaveSettings(this);
    }
    
    public void UpdateSearchViewWidth(int value)
    {
        if (this.SearchViewWidth == value)
            return;

        this.SearchViewWidth = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateWidgetViewHeight(int value)
    {
        if (this.WidgetViewHeight == value)
            return;

        this.WidgetViewHeight = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateWidgetViewWidth(int value)
    {
        if (this.WidgetViewWidth == value)
            return;

        this.WidgetViewWidth = value;
        localStorageService.SaveSettings(this);
    }
    
    public void UpdateContactsViewHeight(int value)
    {
        if (this.ContactsViewHeight == value)
            return;

        this.ContactsViewHeight = value;
        localStorageService.SaveSettings(this);
    }

    public void UpdateContactsViewWidth(int value)
    {
        if (this.ContactsViewWidth == value)
            return;

        this.ContactsViewWidth = value;
        localStorageService.SaveSettings(this);
    }
    
    /// <summary>
    /// Stores the caller's list reference as it is, so later changes to that list show up in this
    /// object and are written on the next save.
    /// </summary>
    public void SetSelectedQuickActions(List<int> value)
    {
        this.SelectedQuickActions = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Replaces the whole gesture list by reference and always saves.
    /// </summary>
    public void SetSelectedGestures(List<GestureAction> value)
    {
        this.SelectedGestures = value;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Uses the motion's enum value as the list index and saves only when that index exists. For
    /// example, a motion whose value is 3 with a two-item list changes nothing and saves nothing.
    /// SelectedGestures must be non-null.
    /// </summary>
    public void UpdateSelectedGestures(GestureMotion gestureMotion, GestureAction value)
    {
        var motionIndex = (int)gestureMotion;
        if (SelectedGestures.Count > motionIndex)
        {
            SelectedGestures[motionIndex] = value;
            localStorageService.SaveSettings(this);
        }
    }

    /// <summary>
    /// Raises CurrentTaskbarPositionChanged after saving. IsTaskbarVertical reflects the new
    /// position immediately.
    /// </summary>
    public void UpdateCurrentTaskbarPosition(TaskbarPosition value)
    {
        if (this.CurrentTaskbarPosition == value)
            return;

        this.CurrentTaskbarPosition = value;
        localStorageService.SaveSettings(this);
        CurrentTaskbarPositionChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler CurrentTaskbarPositionChanged;

    /// <summary>
    /// Saves on change without raising an event. IsFolderViewStyleGridBased reads the new style on
    /// its next call.
    /// </summary>
    public void UpdateFolderAppsViewStyleSetting(FolderAppsViewStyle newSetting)
    {
        if (this.SelectedFolderAppsViewStyle == newSetting)
            return;

        this.SelectedFolderAppsViewStyle = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises ShowRecentAppsOnTaskbarSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateShowRecentAppsOnTaskbarSetting(bool newSetting)
    {
        if (this.ShowRecentAppsOnTaskbar == newSetting)
            return;

        this.ShowRecentAppsOnTaskbar = newSetting;
        localStorageService.SaveSettings(this);
        ShowRecentAppsOnTaskbarSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideWifiButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideWifiButtonSetting(bool newSetting)
    {
        if (this.HideWifiButton == newSetting)
            return;

        this.HideWifiButton = newSetting;
        localStorageService.SaveSettings(this);
        HideWifiButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideCortanaButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideCortanaButtonSetting(bool newSetting)
    {
        if (this.HideCortanaButton == newSetting)
            return;

        this.HideCortanaButton = newSetting;
        localStorageService.SaveSettings(this);
        HideCortanaButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Saves on change without raising an event.
    /// </summary>
    public void UpdateContinuouslyPlayMediaSetting(bool newSetting)
    {
        if (this.ContinuouslyPlayMedia == newSetting)
            return;

        this.ContinuouslyPlayMedia = newSetting;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Writes CollapseSystemTray and raises CollapseSystemTraySettingChanged.
    /// </summary>
    public void UpdateCollpaseSystemTraySetting(bool newSetting)
    {
        if (this.CollapseSystemTray == newSetting)
            return;

        this.CollapseSystemTray = newSetting;
        localStorageService.SaveSettings(this);
        CollapseSystemTraySettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideVolumeButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideVolumeButtonSetting(bool newSetting)
    {
        if (this.HideVolumeButton == newSetting)
            return;

        this.HideVolumeButton = newSetting;
        localStorageService.SaveSettings(this);
        HideVolumeButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideBatteryButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideBatteryButtonSetting(bool newSetting)
    {
        if (this.HideBatteryButton == newSetting)
            return;

        this.HideBatteryButton = newSetting;
        localStorageService.SaveSettings(this);
        HideBatteryButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideDateTimeButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideDateTimeButtonSetting(bool newSetting)
    {
        if (this.HideDateTimeButton == newSetting)
            return;

        this.HideDateTimeButton = newSetting;
        localStorageService.SaveSettings(this);
        HideDateTimeButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises AlignWin11AppTrayToStartSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateAlignWin11AppTrayToStartSetting(bool newSetting)
    {
        if (this.AlignWin11AppTrayToStart == newSetting)
            return;

        this.AlignWin11AppTrayToStart = newSetting;
        localStorageService.SaveSettings(this);
        AlignWin11AppTrayToStartSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises HideContactsButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateHideContactsButtonSetting(bool newSetting)
    {
        if (this.HideContactsButton == newSetting)
            return;

        this.HideContactsButton = newSetting;
        localStorageService.SaveSettings(this);
        HideContactsButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises ShowBluetoothButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateShowBluetoothButtonSetting(bool newSetting)
    {
        if (this.ShowBluetoothButton == newSetting)
            return;

        this.ShowBluetoothButton = newSetting;
        localStorageService.SaveSettings(this);
        ShowBluetoothButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises LeaveSpaceForRoundedCornersSettingChanged. DefaultSettings starts with this option
    /// on.
    /// </summary>
    public void UpdateLeaveSpaceForRoundedCornersSetting(bool newSetting)
    {
        if (this.LeaveSpaceForRoundedCorners == newSetting)
            return;

        this.LeaveSpaceForRoundedCorners = newSetting;
        localStorageService.SaveSettings(this);
        LeaveSpaceForRoundedCornersSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns the stored location for the window type, or a new Center location with null start
    /// and end positions when the dictionary is null or has no entry. The fallback is never added
    /// to the dictionary, so reading an unknown type leaves storage untouched.
    /// </summary>
    public WindowViewLocation GetWindowViewLocation(string windowType)
    {
        if (WindowLocationDictionary == null || !WindowLocationDictionary.TryGetValue(windowType, out var pointF))
        {
            return new WindowViewLocation
            {
                WindowLocation = WindowLocation.Center,
                StartPosition = null,
                EndPosition = null
            };
        }

        return pointF;
    }

    /// <summary>
    /// Creates the dictionary on first use, then inserts or overwrites the entry for this window
    /// type. TryAdd fails only when the key already exists, and the indexer then replaces the
    /// value. It always saves.
    /// </summary>
    public void SetWindowViewLocation(string windowType, WindowViewLocation windowViewLocation)
    {
        WindowLocationDictionary ??= new Dictionary<string, WindowViewLocation>();
        if (!WindowLocationDictionary.TryAdd(windowType, windowViewLocation))
        {
            WindowLocationDictionary[windowType] = windowViewLocation;
        }
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Raises ShowCellSignalButtonSettingChanged after a changed value has been saved.
    /// </summary>
    public void UpdateShowCellSignalButtonSetting(bool newSetting)
    {
        if (this.ShowCellSignalButton == newSetting)
            return;

        this.ShowCellSignalButton = newSetting;
        localStorageService.SaveSettings(this);
        ShowCellSignalButtonSettingChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each of these taskbar and tray events is raised by its matching Update method only after a
    /// real change has been saved.
    /// </summary>
    public event EventHandler HideCortanaButtonSettingChanged;
    public event EventHandler CollapseSystemTraySettingChanged;
    public event EventHandler HideWifiButtonSettingChanged;
    public event EventHandler HideVolumeButtonSettingChanged;
    public event EventHandler HideBatteryButtonSettingChanged;
    public event EventHandler HideDateTimeButtonSettingChanged;
    public event EventHandler AlignWin11AppTrayToStartSettingChanged;
    public event EventHandler HideContactsButtonSettingChanged;
    public event EventHandler ShowBluetoothButtonSettingChanged;
    public event EventHandler LeaveSpaceForRoundedCornersSettingChanged;
    public event EventHandler ShowCellSignalButtonSettingChanged;
    public event EventHandler ShowRecentAppsOnTaskbarSettingChanged;

    public delegate Task EventHandlerAsync(object sender, EventArgs e);
}
