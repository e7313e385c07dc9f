// Stand-in of Mono.Android: the enums of Android.Content.PM (Permission, LaunchMode, ScreenOrientation, ConfigChanges, ...).
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        /// <summary>
        /// Android's UserLandscape (11), UserPortrait (12) and FullUser (13) have no members in
        /// this stub.
        /// </summary>
        Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1,
        Mnc = 0x2,
        Locale = 0x4,
        Touchscreen = 0x8,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        Receivers = 0x2,
        Services = 0x4,
        MetaData = 0x80,
        MatchAll = 0x20000,
        MatchDefaultOnly = 0x10000,
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        System = 0x1,
        Debuggable = 0x2,
        UpdatedSystemApp = 0x80,
    }

    [Flags]
    public enum LauncherAppsShortcutQueryFlags
    {
        MatchDynamic = 0x1,
        MatchPinned = 0x2,
        MatchManifest = 0x8,
        MatchCached = 0x10,
    }

    public enum PinItemRequestType
    {
        Shortcut = 1,
        AppWidget = 2,
    }
}
