/*
 * Supplies the base storage service with its defaults by returning the static DefaultSettings of
 * LauncherSettings and LauncherAgnosticSettings.
 */
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class LocalStorageService : LocalStorageServiceBase
    {
        public LocalStorageService(MainActivityBase mainActivity) : base(mainActivity)
        {
        }

        

        public override LauncherSettings DefaultLauncherSettings => LauncherSettings.DefaultSettings;
        public override LauncherAgnosticSettings DefaultLauncherAgnosticSettings => LauncherAgnosticSettings.DefaultSettings;

    }
}
