// Stand-in of Mono.Android: the small enums of Android.Views (view states, gravity, flags of views and windows).
using System;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        AxisSpecified = 1,
        AxisPullBefore = 2,
        AxisPullAfter = 4,
        AxisClip = 8,
        AxisXShift = 0,
        AxisYShift = 4,
        Left = 3,
        Right = 5,
        CenterHorizontal = 1,
        FillHorizontal = 7,
        HorizontalGravityMask = 7,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        FillVertical = 112,
        VerticalGravityMask = 112,
        Center = 17,
        Fill = 119,
        ClipHorizontal = 8,
        ClipVertical = 128,
        RelativeLayoutDirection = 8388608,
        Start = 8388611,
        End = 8388613,
        RelativeHorizontalGravityMask = 8388615,
        DisplayClipHorizontal = 16777216,
        DisplayClipVertical = 268435456,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }

    public enum LayoutDirection
    {
        Ltr = 0,
        Rtl = 1,
        Inherit = 2,
        Locale = 3,
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LightNavigationBar = 16,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096,
        LightStatusBar = 8192,
    }

    public enum SoundEffects
    {
        Click = 0,
        NavigationLeft = 1,
        NavigationUp = 2,
        NavigationRight = 3,
        NavigationDown = 4,
    }

    public enum DragAction
    {
        Started = 1,
        Location = 2,
        Drop = 3,
        Ended = 4,
        Entered = 5,
        Exited = 6,
    }

    [Flags]
    public enum DragFlags
    {
        Global = 256,
        GlobalUriRead = 1,
        GlobalUriWrite = 2,
        GlobalPersistableUriPermission = 64,
        GlobalPrefixUriPermission = 128,
        Opaque = 512,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        MaskState = 15,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48,
        MaskAdjust = 240,
        IsForwardNavigation = 256,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        AllowLockWhileScreenOn = 1,
        DimBehind = 2,
        BlurBehind = 4,
        NotFocusable = 8,
        NotTouchable = 16,
        NotTouchModal = 32,
        TouchableWhenWaking = 64,
        KeepScreenOn = 128,
        LayoutInScreen = 256,
        LayoutNoLimits = 512,
        Fullscreen = 1024,
        ForceNotFullscreen = 2048,
        Dither = 4096,
        Secure = 8192,
        Scaled = 16384,
        IgnoreCheekPresses = 32768,
        LayoutInsetDecor = 65536,
        AltFocusableIm = 131072,
        WatchOutsideTouch = 262144,
        ShowWhenLocked = 524288,
        ShowWallpaper = 1048576,
        TurnScreenOn = 2097152,
        DismissKeyguard = 4194304,
        SplitTouch = 8388608,
        HardwareAccelerated = 16777216,
        LayoutInOverscan = 33554432,
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        LocalFocusMode = 268435456,
        LayoutAttachedInDecor = 1073741824,
        DrawsSystemBarBackgrounds = -2147483648,
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    public enum WindowInsetsControllerBehavior
    {
        /// <summary>
        /// ShowBarsBySwipe is 0 in this stub, the same value as ShowBarsByTouch, unlike Android,
        /// where BEHAVIOR_SHOW_BARS_BY_SWIPE is 1, the value of Default.
        /// </summary>
        ShowBarsBySwipe = 0,
        ShowBarsByTouch = 0,
        Default = 1,
        ShowTransientBarsBySwipe = 2,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2,
        SymOn = 4,
        FunctionOn = 8,
        AltLeftOn = 16,
        AltRightOn = 32,
        ShiftLeftOn = 64,
        ShiftRightOn = 128,
        CtrlOn = 4096,
        CtrlLeftOn = 8192,
        CtrlRightOn = 16384,
        MetaOn = 65536,
        MetaLeftOn = 131072,
        MetaRightOn = 262144,
        CapsLockOn = 1048576,
        NumLockOn = 2097152,
        ScrollLockOn = 4194304,
        ShiftMask = 193,
        AltMask = 50,
        CtrlMask = 28672,
        MetaMask = 458752,
    }

    [Flags]
    public enum InputSourceType
    {
        Unknown = 0,
        Keyboard = 257,
        Dpad = 513,
        Gamepad = 1025,
        Touchscreen = 4098,
        Mouse = 8194,
        Stylus = 16386,
        Trackball = 65540,
        Touchpad = 1048584,
        Joystick = 16777232,
        Any = -256,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        HoverMove = 7,
        Scroll = 8,
        HoverEnter = 9,
        HoverExit = 10,
        ButtonPress = 11,
        ButtonRelease = 12,
        Mask = 255,
        PointerIndexMask = 65280,
        PointerIndexShift = 8,
        Pointer1Down = 5,
        Pointer1Up = 6,
        Pointer2Down = 261,
        Pointer2Up = 262,
        Pointer3Down = 517,
        Pointer3Up = 518,
    }
}
