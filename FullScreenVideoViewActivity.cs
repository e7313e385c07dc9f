/*
 * Hosts a full-screen LiveWallPaperPreferences view. OnCreate applies the theme, inflates the
 * FullScreenVideoView layout and starts the view's asynchronous initialization. OnPause and
 * OnDestroy then both tell the view that the activity is closing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;

namespace Com.TalmeRex.Launcher.WinX
{
    [Activity(Name = "com.talmerex.launcher.winx.fullScreenVideoViewActivity", 
        Label = "BlahBlah", Theme = "@style/AppTheme.Wallpaper", Exported = true)]
    public class FullScreenVideoViewActivity : AppCompatActivity
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(FullScreenVideoViewActivity);


        private LiveWallPaperPreferences liveWallPaperPreferences { get; set; }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            Android.Util.Log.Info(TAG, "Inside OnCreate");

            base.OnCreate(savedInstanceState);

            {
                try
                {
                    // A theme failure is swallowed, so the layout still loads with the theme from
                    // the Activity attribute.
                    ThemeUtilities.OnActivityCreateSetTheme(this);
                }
                catch { }
            }

            SetContentView(Resource.Layout.FullScreenVideoView);

            InitializeLayouts();
        }

        private void InitializeLayouts()
        {
            liveWallPaperPreferences = FindViewById<LiveWallPaperPreferences>(Resource.Id.liveWallPaperPreferences);
            // FindViewById returns null if the layout lacks this id, and the null-conditional
            // calls here and in OnPause and OnDestroy then do nothing. InitializeAsync is not
            // awaited, so OnCreate returns before it finishes.
            liveWallPaperPreferences?.InitializeAsync();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Runs on every pause, including pauses after which the activity resumes, and
            // OnDestroy calls it again.
            liveWallPaperPreferences?.OnActivityClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            liveWallPaperPreferences?.OnActivityClose();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
