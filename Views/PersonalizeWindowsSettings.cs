/*
 * A settings panel that inflates its layout, binds five toggle switches to LauncherSettings values
 * and writes each change straight back. Two switches show the inverse of their stored flag, so
 * their handlers negate the checked state when saving. The switch for reopening minimized windows
 * is enabled only while closing windows on home press is off. That check runs once at setup and
 * again whenever the close-on-home switch changes. Dispose detaches every handler before disposing
 * the switches.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views;

public class PersonalizeWindowsSettings : PersonalizeSettingsBase
{
    private readonly static string TAG = $"TalmeRexWinX_{typeof(PersonalizeWindowsSettings).Name}";

    private IconizedSwitch openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch;
    private IconizedSwitch closeWindowsOnHomeButtonPressSwitch;
    private IconizedSwitch moveWindowsFreelySwitch;
    private IconizedSwitch enableDoubleClickSwitch;
    private IconizedSwitch closeFolderOnAppOpenSwitch;

    public PersonalizeWindowsSettings(Context context) : base(context) { }
    public PersonalizeWindowsSettings(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public PersonalizeWindowsSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    /// <summary>
    /// Used by the Android binding runtime when it wraps an existing Java-side instance instead of
    /// creating a new one.
    /// </summary>
    protected PersonalizeWindowsSettings(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    /// <summary>
    /// Inflates the layout with this view as its root, so the switches become children that
    /// FindViewById in InitializeView can locate once this has run.
    /// </summary>
    protected override void DrawViews(Context context)
    {
        base.DrawViews(context);
        LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        layoutInflater.Inflate(Resource.Layout.personalize_windows_settings_view, this);
        LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        Orientation = Android.Widget.Orientation.Vertical;
    }
    protected override void InitializeView()
    {
        Log.Info(TAG, "Inside InitializeView");

        // Each switch gets its initial Checked value before its handler is attached, so loading
        // the stored value does not fire a write back to settings.
        enableDoubleClickSwitch = FindViewById<IconizedSwitch>(Resource.Id.switchEnableDoubleClick);
        enableDoubleClickSwitch.Checked = LauncherSettings.EnableDoubleClick;
        enableDoubleClickSwitch.CheckedChange += this.EnableDoubleClickSwitch_CheckedChange;

        closeWindowsOnHomeButtonPressSwitch = FindViewById<IconizedSwitch>(Resource.Id.switchCloseOpenWindows);
        closeWindowsOnHomeButtonPressSwitch.Checked = LauncherSettings.CloseWindowsOnHomeButtonPress;
        closeWindowsOnHomeButtonPressSwitch.CheckedChange += this.CloseWindowsOnHomeButtonPressSwitch_CheckedChange;

        closeFolderOnAppOpenSwitch = FindViewById<IconizedSwitch>(Resource.Id.switchCloseFolderOnAppOpen);
        closeFolderOnAppOpenSwitch.Checked = LauncherSettings.CloseFolderOnAppOpen;
        closeFolderOnAppOpenSwitch.CheckedChange += this.CloseFolderOnAppOpenSwitch_CheckedChange;

        moveWindowsFreelySwitch = FindViewById<IconizedSwitch>(Resource.Id.switchMoveWindowsFreely);
        // Inverted. A stored DoNotMoveWindowsFreely of true shows the switch off, and false shows
        // it on.
        moveWindowsFreelySwitch.Checked = !LauncherSettings.DoNotMoveWindowsFreely;
        moveWindowsFreelySwitch.CheckedChange += this.MoveWindowsFreelySwitch_CheckedChange;

        openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch = FindViewById<IconizedSwitch>(Resource.Id.switchOpenMinimizedWindowsOnDoubleTapOnHomeButton);
        // Also inverted. LeaveWindowsMinimizedOnHomeButtonPress true shows the switch off.
        openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch.Checked = !LauncherSettings.LeaveWindowsMinimizedOnHomeButtonPress;
        openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch.CheckedChange += this.OpenMinimizedWindowsOnDoubleTapOnHomeButtonSwitch_CheckedChange;

        // Runs last, after the target switch field has been assigned, and sets its enabled state
        // from the stored close-on-home flag.
        VerifyOpenMinimizedWindowsOnDoubleTapOnHomeButtonSwitchEnabledState();
    }

    private void EnableDoubleClickSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        LauncherSettings.UpdateEnableDoubleClickSetting(enableDoubleClickSwitch.Checked);
    }
    private void OpenMinimizedWindowsOnDoubleTapOnHomeButtonSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        // Negates the switch back into the stored flag, so turning the switch on saves false.
        LauncherSettings.UpdateLeaveWindowsMinimizedOnHomeButtonPressSetting(!openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch.Checked);
    }
    private void MoveWindowsFreelySwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        LauncherSettings.UpdateDoNotMoveWindowsFreelySetting(!moveWindowsFreelySwitch.Checked);
    }
    private void CloseWindowsOnHomeButtonPressSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        LauncherSettings.UpdateCloseWindowsOnHomeButtonPressSetting(closeWindowsOnHomeButtonPressSwitch.Checked);
        // Must follow the update above because the check reads LauncherSettings, not the switch.
        // Turning close-on-home on saves true, and the check then disables the reopen switch.
        VerifyOpenMinimizedWindowsOnDoubleTapOnHomeButtonSwitchEnabledState();
    }

    private void CloseFolderOnAppOpenSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        LauncherSettings.UpdateCloseFolderOnAppOpenSetting(closeFolderOnAppOpenSwitch.Checked);
    }

    private void VerifyOpenMinimizedWindowsOnDoubleTapOnHomeButtonSwitchEnabledState()
    {
        // Only enablement changes here. The reopen switch keeps its checked state and stored value
        // while disabled.
        openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch.Enabled = !LauncherSettings.CloseWindowsOnHomeButtonPress;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Log.Debug(TAG, "Disposing");
            // Unsubscribing uses no null checks, so every switch field must already be set, as
            // InitializeView does.
            enableDoubleClickSwitch.CheckedChange -= this.EnableDoubleClickSwitch_CheckedChange;
            closeWindowsOnHomeButtonPressSwitch.CheckedChange -= this.CloseWindowsOnHomeButtonPressSwitch_CheckedChange;
            moveWindowsFreelySwitch.CheckedChange -= this.MoveWindowsFreelySwitch_CheckedChange;
            openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch.CheckedChange -= this.OpenMinimizedWindowsOnDoubleTapOnHomeButtonSwitch_CheckedChange;
            closeFolderOnAppOpenSwitch.CheckedChange -= this.CloseFolderOnAppOpenSwitch_CheckedChange;
            openMinimizedWindowsOnDoubleTapOnHomeButtonSwitch?.Dispose();
            closeWindowsOnHomeButtonPressSwitch?.Dispose();
            moveWindowsFreelySwitch?.Dispose();
            enableDoubleClickSwitch?.Dispose();
            closeFolderOnAppOpenSwitch?.Dispose();
            Log.Debug(TAG, "Disposed");
        }
        base.Dispose(disposing);
    }

    public override void OnViewClosed()
    {
        // Calls the parameterless Dispose, which through the standard dispose pattern reaches the
        // Dispose(bool) override above with disposing true.
        base.Dispose();
    }
}
