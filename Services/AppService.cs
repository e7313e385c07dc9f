/*
 * Subclass of AppServiceBase that adds one-time upgrade steps to the base class's processing
 * stages and supplies the help and release video entries. Each processing override first runs the
 * base step, then checks LocalStorageService.FeatureVersion on the main activity. Below 7, the
 * legacy style setting is switched to Win10Modern. Below 11, the entry matching a fixed unique id
 * has its icon resource replaced, and the affected list is saved back to storage. AppServiceBase
 * decides when these hooks run. Each override reads its list through base members after its own
 * base call.
 */
using Com.TalmeRex.Launcher.WinX.Data.App;
using System.Collections.Generic;
using Android.Content;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class AppService : AppServiceBase
    {
        protected override void AnyOtherProcessing()
        {
            base.AnyOtherProcessing();

            // A one-time migration tied to stored feature version: installs below 7 that used the
            // legacy mode are moved to the Win10Modern style.
            if (base.mainActivity.LocalStorageService.FeatureVersion < 7)
            {
                // Only the legacy mode is migrated; any other style stored below feature version 7
                // is left as it is.
                if (base.mainActivity.LauncherSettings.IsLegacyWindows10Mode)
                {
                    base.mainActivity.LauncherSettings.UpdateLauncherStyleSetting(LauncherStyle.Win10Modern);
                }
            }
        }

        /// <summary>
        /// The search runs over base.desktopApps rather than the initialDesktopApps argument, so it
        /// sees the list as the base call leaves it. When no entry matches, nothing is changed or
        /// saved.
        /// </summary>
        protected override void DesktopAppsProcessing(List<DesktopApp> initialDesktopApps)
        {
            base.DesktopAppsProcessing(initialDesktopApps);

            if (base.mainActivity.LocalStorageService.FeatureVersion < 11)
            {
                var appUniqueInfo = new AppUniqueInfo("{F67CAE96-D637-4048-819C-34C51DED1E9F}", null, null); // Control Panel

                var controlPanelDesktopApp = AppServiceBase.FindUniqueItem(base.desktopApps, appUniqueInfo);

                if (controlPanelDesktopApp != null)
                {
                    // The icon is set on the object FindUniqueItem returned. Only the save call
                    // that follows writes the change to storage.
                    controlPanelDesktopApp.IconResource = 2131231010;
                    // Save Updated desktopApps
                    base.SaveDesktopAppsToStorage();
                }
            }
        }

        /// <summary>
        /// Same upgrade as for desktop apps, applied to the list returned by GetTiledApps after the
        /// base step. The tiledpApps argument itself is not searched.
        /// </summary>
        protected override void TiledAppsProcessing(List<App> tiledpApps)
        {
            base.TiledAppsProcessing(tiledpApps);

            if (base.mainActivity.LocalStorageService.FeatureVersion < 11)
            {
                var appUniqueInfo = new AppUniqueInfo("{F67CAE96-D637-4048-819C-34C51DED1E9F}", null, null); // Control Panel

                var controlPanelDesktopApp = AppServiceBase.FindUniqueItem(base.GetTiledApps(), appUniqueInfo);

                if (controlPanelDesktopApp != null)
                {
                    controlPanelDesktopApp.IconResource = 2131231010;
                    // Save Updated TiledApps
                    base.SaveTiledAppsToStorage();
                }
            }
        }

        /// <summary>
        /// Same upgrade again, for the list returned by GetPinnedApps. Only that list is saved, and
        /// only when a matching entry is found.
        /// </summary>
        protected override void PinnedAppsProcessing(List<App> pinnedApps)
        {
            base.PinnedAppsProcessing(pinnedApps);

            if (base.mainActivity.LocalStorageService.FeatureVersion < 11)
            {
                var appUniqueInfo = new AppUniqueInfo("{F67CAE96-D637-4048-819C-34C51DED1E9F}", null, null); // Control Panel

                var controlPanelDesktopApp = AppServiceBase.FindUniqueItem(base.GetPinnedApps(), appUniqueInfo);

                if (controlPanelDesktopApp != null)
                {
                    controlPanelDesktopApp.IconResource = 2131231010;
                    // Save Updated PinnedApps
                    base.SavePinnedAppsToStorage();
                }
            }
        }

        /// <summary>
        /// Fills WelcomeVideoApps with two entries keyed by BaseConstants ids. It then appends
        /// release entries to VersionReleaseVideoApps, newest first. Each entry is a DesktopApp of
        /// type File whose PackageName holds the video link and whose Label comes from string
        /// resources.
        /// </summary>
        protected override void InitializeYoutubeVideos()
        {
            // How to use Launcher Video
            base.WelcomeVideoApps.Add(BaseConstants.YoutubeIntroductionVideoId, new DesktopApp()
            {
                PackageName = "https://youtu.be/DxV63Qr2zio",
                Label = base.mainActivity.GetString(Resource.String.helpPage_introduction_video),
                AppType = AppType.File
            });

            // Premium Video
            base.WelcomeVideoApps.Add(BaseConstants.YoutubePremiumFeaturesVideoId, new DesktopApp()
            {
                PackageName = "https://youtu.be/46vxcOUP65o",
                Label = base.mainActivity.GetString(Resource.String.paymentControl_viewPremiumFeatures),
                AppType = AppType.File
            });

            #region Version Release Videos

            // The format string is read once and filled per entry. For example, the first entry
            // substitutes "22.5" into it to build its label.
            var versionReleaseVideoFormatString = base.mainActivity.GetString(Resource.String.helpPage_releaseVersion_videoFormat);

            // v22.5 release
            base.VersionReleaseVideoApps.Add(new DesktopApp()
            {
                PackageName = "https://youtu.be/zIW0VsoELSg",
                Label = string.Format(versionReleaseVideoFormatString, "22.5"),
                AppType = AppType.File
            });

            // v22.2 release
            base.VersionReleaseVideoApps.Add(new DesktopApp()
            {
                PackageName = "https://youtu.be/GlQmJpEkWH0",
                Label = string.Format(versionReleaseVideoFormatString, "22.2"),
                AppType = AppType.File
            });

            // release v21.9
            base.VersionReleaseVideoApps.Add(new DesktopApp()
            {
                PackageName = "https://youtu.be/lr1KsIu7QrM",
                Label = string.Format(versionReleaseVideoFormatString, "21.9"),
                AppType = AppType.File
            });

            // release v21.2
            base.VersionReleaseVideoApps.Add(new DesktopApp()
            {
                PackageName = "https://youtu.be/C7E4SDEuMm4",
                Label = string.Format(versionReleaseVideoFormatString, "21.2"),
                AppType = AppType.File
            });

            #endregion

            // The base implementation runs last, so it works with all the entries added above
            // already present.
            base.InitializeYoutubeVideos();
        }
    }
}
