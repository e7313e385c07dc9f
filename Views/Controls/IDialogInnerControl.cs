/*
 * Declares one dismissal callback that every implementing control must provide.
 */
namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public interface IDialogInnerControl
{
    void OnDialogDismiss();
}
