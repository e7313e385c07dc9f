/*
 * Provides two taskbar views, one horizontal and one vertical, which override the same
 * settings-change handlers from WindowsTaskBarLayoutBase and mirror each other along the other
 * axis. Each view reads MainActivity.LauncherSettings on every event. It shows itself only when
 * IsTaskbarVertical matches its orientation and otherwise sets itself to Gone, so these handlers
 * never make both views visible at once. The thickness setting becomes the horizontal bar's height
 * or the vertical bar's width, and the buttons are resized after that. The gesture overrides do
 * nothing in the horizontal view, so those gestures take effect only through the vertical one.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Horizontal taskbar, visible only when LauncherSettings.IsTaskbarVertical is false; its
    /// thickness controls height and its margins run along the start and end edges.
    /// </summary>
    public class WindowsTaskBarLayoutHorizontal : WindowsTaskBarLayoutBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(WindowsTaskBarLayoutHorizontal);
        public WindowsTaskBarLayoutHorizontal(Context context) : base(context) { }
        public WindowsTaskBarLayoutHorizontal(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WindowsTaskBarLayoutHorizontal(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WindowsTaskBarLayoutHorizontal(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void LauncherSettings_TaskbarThicknessChanged(object sender, EventArgs e)
        {
            // The null-forgiving operator only silences the compiler; if the view has no layout
            // params yet, the next line throws NullReferenceException.
            var layoutParams = LayoutParameters!;
            // Set height to TaskbarThickness dp
            layoutParams.Height = MainActivity.LauncherSettings.TaskbarThickness;
            // Assigning the modified params back to LayoutParameters is what makes Android lay the
            // view out again; changing the object alone would not.
            LayoutParameters = layoutParams;
            // Runs after the new height is assigned so the buttons are sized against the updated
            // thickness.
            ResizeButtonsOnTaskbarResize();
        }

        protected override void LauncherSettings_CurrentTaskbarPositionChanged(object sender, EventArgs e)
        {
            if (MainActivity.LauncherSettings.IsTaskbarVertical)
            {
                // Gone rather than Invisible, so the hidden bar takes no space and the vertical
                // view can take over.
                Visibility = ViewStates.Gone;
            }
            else
            {

                Visibility = ViewStates.Visible;
                BaseUtilities.SetLayoutPositionBasedOnTaskbarPosition(MainActivity, this);
                // The button text names the other horizontal position, the one a tap would move to:
                // Bottom offers the second one, every other position offers Bottom.
                var resId = MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.Bottom ? Resource.String.move_taskbar_to_bottommiddle : Resource.String.move_taskbar_to_bottomleft;
                // Set every time the bar becomes visible, so the label matches the position just
                // applied.
                showHiddenTrayButtons.Text = MainActivity.GetString(resId);
                // Started only after the view is made visible and positioned; the vertical branch
                // above starts no timer.
                StartHideTaskBarCallbackTimer();
            }
        }

        protected override void OnHideTaskBarSettingChanged(object sender, EventArgs e)
        {
            var paramsForTaskbar = MainActivity.LauncherSettings;
            // Either setting is enough to hide the bar: a hidden taskbar and a vertical position
            // both mean Gone here, so turning HideTaskBar off never shows this view while the
            // vertical layout is active.
            if (paramsForTaskbar.HideTaskBar || MainActivity.LauncherSettings.IsTaskbarVertical)
                Visibility = ViewStates.Gone;
            else
                Visibility = ViewStates.Visible;
        }

        protected override void LauncherSettings_LeaveSpaceForRoundedCornersSettingChanged(object sender, EventArgs e)
        {
            // With the setting on, the margin is DeviceConstants.MediumMargin; with it off, it is
            // 0, which also clears any margin set earlier.
            var marginStart = this.MainActivity.LauncherSettings.LeaveSpaceForRoundedCorners ? MainActivity.DeviceConstants.MediumMargin : 0;
            // The cast assumes the buttons sit in a LinearLayout; any other parent type throws
            // InvalidCastException. Each params object is written back so the new margin takes
            // effect.
            var margins = (LinearLayout.LayoutParams)windowsFontIconButton.LayoutParameters;
            margins.MarginStart = marginStart;
            windowsFontIconButton.LayoutParameters = margins;
            margins = (LinearLayout.LayoutParams)windowsIconButton.LayoutParameters;
            margins.MarginStart = marginStart;
            windowsIconButton.LayoutParameters = margins;
            // The quick action button gets an end margin instead, keeping both ends of the bar
            // clear of the corners.
            margins = (LinearLayout.LayoutParams)quickActionOptionsButton.LayoutParameters;
            margins.MarginEnd = marginStart;
            quickActionOptionsButton.LayoutParameters = margins;
        }

        protected override void ShowTaskbarTemporarily()
        {
            // Guards against restarting the timer while already visible, and keeps this bar hidden
            // while the taskbar is vertical.
            if (this.Visibility != ViewStates.Visible && !this.MainActivity.LauncherSettings.IsTaskbarVertical)
            {
                this.Visibility = ViewStates.Visible;
                StartHideTaskBarCallbackTimer();
            }
        }

        protected override void LauncherSettings_AlignWin11AppTrayToStartSettingChanged(object sender, EventArgs e)
        {
            // Centered only when Windows 11 mode is on and start alignment is off; for example,
            // IsWindows11Mode true with AlignWin11AppTrayToStart false gives CenterHorizontal, and
            // every other combination gives Start.
            var shouldGravityBeCenter = MainActivity.LauncherSettings.IsWindows11Mode && !MainActivity.LauncherSettings.AlignWin11AppTrayToStart;
            LeftsideContainer.SetGravity(shouldGravityBeCenter ? GravityFlags.CenterHorizontal : GravityFlags.Start);
        }

        protected override bool ValidityCheckForTaskbarPassed()
        {
            // True only for horizontal positions, the reverse of the vertical view's check.
            return !MainActivity.LauncherSettings.IsTaskbarVertical;
        }

        protected override void ToogleTaskbarPositionViaGesture(bool vertical)
        {
            //NO OP: this is for vertical taskbar
        }

        protected override void ToogleTaskbarVisibilityViaGesture()
        {
            //NO OP: this is for vertical taskbar
        }

        protected override void LockDeviceViaGesture()
        {
            //NO OP: not with horizontal taskbar for now
        }
    }

    /// <summary>
    /// Vertical taskbar, the mirror of the horizontal one: visible only when IsTaskbarVertical is
    /// true, thickness sets width, and margins go on the top and bottom edges.
    /// </summary>
    public class WindowsTaskBarLayoutVertical : WindowsTaskBarLayoutBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(WindowsTaskBarLayoutVertical);
        public WindowsTaskBarLayoutVertical(Context context) : base(context) { }
        public WindowsTaskBarLayoutVertical(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WindowsTaskBarLayoutVertical(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WindowsTaskBarLayoutVertical(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void LauncherSettings_TaskbarThicknessChanged(object sender, EventArgs e)
        {
            var layoutParams = LayoutParameters!;
            // Set Width to TaskbarThickness dp
            layoutParams.Width = MainActivity.LauncherSettings.TaskbarThickness;
            LayoutParameters = layoutParams;
            ResizeButtonsOnTaskbarResize();
        }

        protected override void LauncherSettings_CurrentTaskbarPositionChanged(object sender, EventArgs e)
        {
            if (!MainActivity.LauncherSettings.IsTaskbarVertical)
            {
                Visibility = ViewStates.Gone;
            }
            else
            {
                Visibility = ViewStates.Visible;
                BaseUtilities.SetLayoutPositionBasedOnTaskbarPosition(MainActivity, this);
                // LeftVertical picks the move-to-right string and every other position picks
                // move-to-left, so the label names the opposite side.
                var resId = MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.LeftVertical ? Resource.String.move_taskbar_to_right : Resource.String.move_taskbar_to_left;
                showHiddenTrayButtons.Text = MainActivity.GetString(resId);
                StartHideTaskBarCallbackTimer();
            }
        }

        protected override void OnHideTaskBarSettingChanged(object sender, EventArgs e)
        {
            var launcherSettings = MainActivity.LauncherSettings;
            // Same rule as the horizontal view with the orientation test inverted.
            if (launcherSettings.HideTaskBar || !launcherSettings.IsTaskbarVertical)
                Visibility = ViewStates.Gone;
            else
                Visibility = ViewStates.Visible;
        }

        protected override void LauncherSettings_LeaveSpaceForRoundedCornersSettingChanged(object sender, EventArgs e)
        {
            // MediumMargin with the setting on, otherwise 0; the first two buttons take it as a
            // top margin and the quick action button as a bottom margin.
            var marginTop = this.MainActivity.LauncherSettings.LeaveSpaceForRoundedCorners ? MainActivity.DeviceConstants.MediumMargin : 0;
            var margins = (LinearLayout.LayoutParams)windowsFontIconButton.LayoutParameters;
            margins.TopMargin = marginTop;
            windowsFontIconButton.LayoutParameters = margins;
            margins = (LinearLayout.LayoutParams)windowsIconButton.LayoutParameters;
            margins.TopMargin = marginTop;
            windowsIconButton.LayoutParameters = margins;
            margins = (LinearLayout.LayoutParams)quickActionOptionsButton.LayoutParameters;
            margins.BottomMargin = marginTop;
            quickActionOptionsButton.LayoutParameters = margins;
        }

        protected override void ShowTaskbarTemporarily()
        {
            if (this.Visibility != ViewStates.Visible && this.MainActivity.LauncherSettings.IsTaskbarVertical)
            {
                this.Visibility = ViewStates.Visible;
                StartHideTaskBarCallbackTimer();
            }
        }

        protected override void LauncherSettings_AlignWin11AppTrayToStartSettingChanged(object sender, EventArgs e)
        {
            var shouldGravityBeCenter = MainActivity.LauncherSettings.IsWindows11Mode && !MainActivity.LauncherSettings.AlignWin11AppTrayToStart;
            // CenterVertical and Top play the roles that CenterHorizontal and Start play in the
            // horizontal view.
            LeftsideContainer.SetGravity(shouldGravityBeCenter ? GravityFlags.CenterVertical : GravityFlags.Top);
        }

        protected override bool ValidityCheckForTaskbarPassed()
        {
            return MainActivity.LauncherSettings.IsTaskbarVertical;
        }

        protected override void ToogleTaskbarPositionViaGesture(bool vertical)
        {
            // The horizontal branch toggles only between the two horizontal positions: Bottom goes
            // to Top, any other position goes to Bottom. The vertical branch likewise
            // goes left unless already left, then right.
            var newPosition = vertical ? (MainActivity.LauncherSettings.CurrentTaskbarPosition != TaskbarPosition.LeftVertical ? TaskbarPosition.LeftVertical : TaskbarPosition.RightVertical) : (MainActivity.LauncherSettings.CurrentTaskbarPosition != TaskbarPosition.Bottom ? TaskbarPosition.Bottom : TaskbarPosition.Top);
            // The new position goes through LauncherSettings, which is where the position-changed
            // handlers get their values.
            MainActivity.LauncherSettings.UpdateCurrentTaskbarPosition(newPosition);
            // Shows the bar only if this view is still hidden and IsTaskbarVertical is true after
            // the update; when the new position is horizontal, the guard in ShowTaskbarTemporarily
            // makes this call do nothing.
            ShowTaskbarTemporarily();
        }

        protected override void ToogleTaskbarVisibilityViaGesture()
        {
            // Flips the stored HideTaskBar flag; OnHideTaskBarSettingChanged then sets the
            // visibility when that setting's change event is raised.
            MainActivity.LauncherSettings.UpdateHideTaskBarSetting(!MainActivity.LauncherSettings.HideTaskBar);
        }

        protected override void LockDeviceViaGesture()
        {
            // Delegates to MainActivity.DeviceAdminService; the horizontal view leaves this
            // gesture as a no-op.
            MainActivity.DeviceAdminService.LockDevice();
        }
    }
}
