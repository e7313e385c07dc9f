/*
 * Wraps a widget provider's info with the label, package and short class name shown for it, and
 * finds a picture to display for it. GetPreviewIcon tries the provider's preview image, then the
 * provider's icon, then the icon of the installed app with the same package, with each step
 * guarded so a failure moves on to the next.
 */
using Android.Appwidget;
using Android.Graphics.Drawables;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Widgets
{
    public class LauncherAppWidgetInfo
    {
        /// <summary>
        /// The activity is kept out of debugger views, and GetPreviewIcon uses it to load the
        /// images and the fallback app icon.
        /// </summary>
        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        MainActivityBase mainActivity;
        public LauncherAppWidgetInfo(MainActivityBase mainActivity, AppWidgetProviderInfo widgetProviderInfo)
        {
            this.mainActivity = mainActivity;
            this.AppWidgetProviderInfo = widgetProviderInfo;
            // Provider is read here, so provider info without a provider component makes the
            // constructor throw.
            this.Label = widgetProviderInfo.LoadLabel(mainActivity.PackageManager);
            this.PackageName = widgetProviderInfo.Provider.PackageName;
            this.Name = widgetProviderInfo.Provider.ShortClassName;
        }

        public AppWidgetProviderInfo AppWidgetProviderInfo { get; set; }

        public string Label { get; private set; }

        public string PackageName { get; private set; }

        public string Name { get; private set; }

        internal async Task<Drawable> GetPreviewIcon()
        {
            Drawable previewIcon = null;

            try
            {
                // Density 0 lets the platform choose. A drawable 10 px tall or less, or one with
                // no intrinsic size (-1), is treated as unusable, and the next source is tried.
                previewIcon = this.AppWidgetProviderInfo.LoadPreviewImage(mainActivity, 0);
                if (previewIcon != null && previewIcon.IntrinsicHeight > 10)
                {
                    return previewIcon;
                }
            }
            catch
            {
                // Sometimes widget provider info does not Load the preview Image AppWidgetProvider.Preview
            }

            Drawable icon = null;
            try
            {
                icon = this.AppWidgetProviderInfo.LoadIcon(mainActivity, 0);
                if (icon != null && icon.IntrinsicHeight > 10)
                {
                    return icon;
                }
            }
            catch
            {
                // Sometimes widget provider info does not Load the Icon AppWidgetProvider.Icon
            }

            // Then fallback to search package with name PackageName and take its icon From there
            try
            {
                // This searches the packages from GetUnsecuredAppPackages for one matching this
                // PackageName, and awaits that app's icon from the app service.
                var appMatchingPackageName = AppServiceBase.FindUniqueItem(mainActivity.AppService.GetUnsecuredAppPackages(), new AppUniqueInfo(this.PackageName));
                if (appMatchingPackageName != null)
                {
                    return await mainActivity.AppService.LoadIcon(appMatchingPackageName);
                }
            }
            catch
            {
            }

            // When every step fails, a small drawable from an earlier step still beats nothing,
            // with the icon preferred; for example, an 8 px preview and no icon gives the preview.
            return icon ?? previewIcon;
        }
    }
}
