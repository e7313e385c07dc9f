/*
 * Hosts the live wallpaper preferences screen. On creation it applies the launcher theme, inflates
 * the layout and starts the LiveWallPaperPreferences view's initialization. It tells that view the
 * activity is closing on both pause and destroy.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;

namespace Com.TalmeRex.Launcher.WinX.Services.LiveWallpaper
{
    [Activity(Name = "com.talmerex.launcher.winx.livewallpaperpreferencesactivity",
        Label = "@string/app_name",
        Theme = "@style/AppTheme.Wallpaper",
        Exported = true)]
    public class LiveWallpaperPreferencesActivity : Activity
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(LiveWallpaperPreferencesActivity).Name;

        private LiveWallPaperPreferences liveWallPaperPreferences;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Log.Info(TAG, "Inside OnCreate");
            base.OnCreate(savedInstanceState);
            // Theme errors are swallowed so the preferences screen still opens with the manifest
            // theme.
            try
            {
                ThemeUtilities.OnActivityCreateSetTheme(activity: this);
            }
            catch
            {
            }

            SetContentView(Resource.Layout.LiveWallPaperPreferences);

            InitializeLayouts();
        }

        private void InitializeLayouts()
        {
            // The view can only be found after SetContentView has inflated the layout, which is
            // why OnCreate calls this last.
            this.liveWallPaperPreferences = base.FindViewById<LiveWallPaperPreferences>(Resource.Id.liveWallPaperPreferences);

            this.liveWallPaperPreferences.InitializeAsync();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Runs on every pause, so OnActivityClose is reached even if the activity is never
            // destroyed; OnDestroy calls it again.
            this.liveWallPaperPreferences.OnActivityClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.liveWallPaperPreferences.OnActivityClose();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
