using System;
using System.Collections.Generic;
using Android.Media.Session;
using Android.Views;
using static Android.Views.ViewGroup;

namespace Com.TalmeRex.Launcher.WinX.Utility;

/// <summary>
/// Members carry implicit values from 0 in declaration order, so reordering or inserting changes
/// any persisted integer.
/// </summary>
public enum WindowLocation
{
    FreeFlow,
    Top,
    Left,
    Right,
    Bottom,
    Center,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    FullScreen,
    /// <summary>
    /// A separate member from FullScreen so callers can choose whether split placement applies.
    /// </summary>
    FullScreenIgnoreSplit,
    /// <summary>
    /// The middle two thirds of the window's own desktop on each axis.
    /// </summary>
    Default,
}

public enum MySwipeDirection
{
    None,
    Left,
    Right
}

public enum ViewState
{
    Press,
    Unpress,
    HoverEnter,
    HoverExit,
    ViewMadeActive,
    ViewMadeInactive
}

public enum LiveWallpaperRotation
{
    /// <summary>
    /// Each member's value is its angle in degrees, so a cast to int yields 0, 90, 180 or 270 and
    /// can feed rotation math directly.
    /// </summary>
    ZeroDegrees = 0,
    NintyDegrees = 90,
    HundredEightyDegrees = 180,
    TwoHundredSeventyDegrees = 270
}

public enum WifiSignalStrength
{
    AirplaneMode,
    NoSignal,
    Week,
    Medium,
    Good
}

public enum WifiSecurity
{
    Open,
    WPA,
    WEP
}

public enum StorageMediaType
{
    None,
    Images,
    Videos,
    Audio,
    Files,
    FolderAppControl,
    OneDrive,
    Ftp
}

public enum GestureAction
{
    NoAction,
    ShowStartPanel,
    ShowQuickAction,
    ToggleLeftAndRightTaskBars,
    ToggleTopAndBottomTaskBars,
    LockDevice,
    ToggleTaskbarVisibility,
    ShowSearchView,
    ShowAndroidStatusBar,
    ShowHiddenApps
}

public enum TaskbarPosition
{
    Bottom,
    Top,
    LeftVertical,
    RightVertical
}

public enum WindowTouchIntent
{
    None,
    Move,
    Resize
}

public enum GestureMotion
{
    /// <summary>
    /// Rises from the left edge of the screen, moving up.
    /// </summary>
    SwipeUpFromLeft,

    /// <summary>
    /// Rises from the right edge of the screen, moving up.
    /// </summary>
    SwipeUpFromRight,

    /// <summary>
    /// Falls from the left edge of the screen, moving down.
    /// </summary>
    SwipeDownFromLeft,

    /// <summary>
    /// Falls from the right edge of the screen, moving down.
    /// </summary>
    SwipeDownFromRight,

    /// <summary>
    /// Double click anywhere on the screen.
    /// </summary>
    DoubleTap,

    /// <summary>
    /// Rises from the bottom edge of the screen, moving up.
    /// </summary>
    SwipeUp,

    /// <summary>
    /// Falls from the top edge of the screen, moving down.
    /// </summary>
    SwipeDownFromTop
}

public enum NotificationAction
{
    Posted,
    Removed
}

public enum FolderAppsViewStyle
{
    SmallGrid,
    MediumGrid,
    LargeGrid,
    List,
    Details
}

public enum LauncherStyle
{
    Win10Legacy,
    Win10Modern,
    Win11
}
