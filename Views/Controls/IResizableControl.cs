/*
 * Pairs three read-only capability flags with dialog launch and dismiss hooks, four arrow-key
 * handlers and a size reset for implementing controls.
 */
namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public interface IResizableControl
{
    bool SupportSmoothResize { get; }
    bool IsWidthChangeable { get; }
    bool SupportsResettingSize { get; }

    void OnDialogLaunch();

    void OnPressDownArrow();

    void OnPressLeftArrow();

    void OnPressRightArrow();

    void OnDialogDismiss();

    void OnPressUpArrow();

    void OnResetSize();
}
