/*
 * Holds a Microsoft authentication service whose constructor ignores its activity argument.
 */
namespace Com.TalmeRex.Launcher.WinX.Services;

public class MicrosoftAuthenticationService
{
    public MicrosoftAuthenticationService(MainActivityBase mainActivity)
    {
    }
}
