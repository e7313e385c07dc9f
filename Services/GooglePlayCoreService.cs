/*
 * Supplies the base Google Play core service with two addresses: a remote JSON version file and
 * this launcher's Play Store listing.
 */
using Com.TalmeRex.Launcher.WinX.Services;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class GooglePlayCoreService : GooglePlayCoreServiceBase
    {




        public GooglePlayCoreService(MainActivityBase mainActivity) : base(mainActivity)
        {

        }




        protected override string LauncherVersionExternalUrl() => "https://www.talmerex.com/launcherversion.json";
        protected override string PlaystoreLauncherLink() => "https://play.google.com/store/apps/details?id=com.TalmeRex.Launcher.WinX";







    }
}
