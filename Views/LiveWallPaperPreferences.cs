/*
 * Shows an animated preview of the live wallpaper on a settings page and lets the user choose
 * whether it keeps its aspect ratio. InitializeAsync must run after the child views exist: it
 * looks them up, binds the switch to LauncherSettings, loads the movie from LiveWallpaperService
 * and creates a screen-sized bitmap with a canvas that draws into it. DrawGifFramesToImageView
 * draws one frame onto that shared canvas, shows the bitmap and posts itself again through the
 * WeakHandler, so the preview runs as a loop. OnActivityClose ends the loop and disposes the view,
 * which releases the handler, canvas and controls and recycles the bitmap on a background task.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Services.LiveWallpaper;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Threading.Tasks;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Settings page with an animated wallpaper preview. The frames are drawn onto a bitmap the
    /// size of the screen every 50 ms, until the activity closes.
    /// </summary>
    public class LiveWallPaperPreferences : LinearLayout
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(LiveWallPaperPreferences).Name;
        public bool IsSoftKeyboardShowing { get; private set; }
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        private ImageView liveWallPaperImageView;
        private IconizedSwitch liveWallpaperMaintainAspectRatio;
        private Bitmap bitmap;
        private Canvas canvas;
        private WeakHandler handler;
        private Movie movie;
        /// <summary>
        /// Only OnActivityClose sets this, and nothing resets it, so a closed page cannot restart
        /// its draw loop.
        /// </summary>
        private bool activityClosed;
        /// <summary>
        /// Set at the end of Dispose. Both the Dispose guard and the finally block in
        /// InitializeAsync read it.
        /// </summary>
        private bool isDisposed;
        private ProgressBar liveWallpaperImageLoadingProgress;

        public LiveWallPaperPreferences(Context context) : base(context) { }
        public LiveWallPaperPreferences(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LiveWallPaperPreferences(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        private void DisposeBitmapAsync()
        {
            // Recycling waits a second, because the ImageView can still be drawing the bitmap at
            // the moment of disposal.
            Task.Factory.StartNew(async () =>
            {
                // Nothing awaits this background task, so the catch drops any failure during
                // recycling instead of leaving it unobserved.
                try
                {
                    if (bitmap != null)
                    {
                        await Task.Delay(1000);
                        bitmap.Recycle();
                        bitmap.Dispose();
                    }
                }
                catch { }
            });
        }

        protected LiveWallPaperPreferences(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            try
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
            catch (Exception ex)
            {
                // Measurement failures are reported and swallowed rather than rethrown. The cast
                // assumes the view's Context is a MainActivityBase.
                BaseUtilities.SendEmailForBenignException((MainActivityBase)Context, ex, "LiveWallPaperPreferences.OnMeasure");
            }
        }

        internal async Task InitializeAsync()
        {
            Log.Info(TAG, "Inside InitializeAsync");

            // The progress bar is looked up before the try, so the finally block can still hide it
            // if a later step throws.
            liveWallpaperImageLoadingProgress = FindViewById<ProgressBar>(Resource.Id.liveWallpaperImageLoadingProgress);

            try
            {
                liveWallpaperImageLoadingProgress.Visibility = ViewStates.Visible;

                liveWallPaperImageView = FindViewById<ImageView>(Resource.Id.liveWallPaperImageView);
                liveWallpaperMaintainAspectRatio = FindViewById<IconizedSwitch>(Resource.Id.liveWallpaperMaintainAspectRatio);
                liveWallpaperMaintainAspectRatio.Checked = MainActivity.LauncherSettings.LiveWallperSettings.KeepAspect;
                // The handler is attached only after Checked is set, so the initial value is not
                // written back to the settings.
                liveWallpaperMaintainAspectRatio.CheckedChange += LiveWallpaperMaintainAspectRatio_CheckedChange;

                // The bitmap matches the display in pixels, so the preview matches what the
                // wallpaper service draws.
                movie = await LiveWallpaperService.CreateMovieAsync();
                var metrics = MainActivity.Resources.DisplayMetrics;
                bitmap = Bitmap.CreateBitmap(metrics.WidthPixels, metrics.HeightPixels, Bitmap.Config.Argb8888);
                canvas = new Canvas(bitmap);
                // The runnable draws a single frame. The repeating comes from
                // DrawGifFramesToImageView posting this same runnable again.
                Action runnable = new(() => DrawGifFramesToImageView());
                handler = new WeakHandler(runnable);
                // The first frame is drawn straight away. Each later frame is posted by the frame
                // before it.
                DrawGifFramesToImageView();
            }
            finally
            {
                // The progress bar is hidden even when loading fails, unless disposal has already
                // released it.
                if (!isDisposed)
                {
                    liveWallpaperImageLoadingProgress.Visibility = ViewStates.Gone;
                }
            }
        }

        private void LiveWallpaperMaintainAspectRatio_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            MainActivity.LauncherSettings.UpdateLiveWallperSettingsMaintainAspectRatio(liveWallpaperMaintainAspectRatio.Checked);
        }

        private void DrawGifFramesToImageView()
        {
            // The loop stops once the activity closes or the handler is released during disposal.
            if (!activityClosed && handler != null)
            {
                // Every frame is drawn onto the same canvas, which is backed by the bitmap.
                // Passing that bitmap to the ImageView on each tick makes it show the new frame.
                LiveWallpaperService.DrawMovieFrameToCanvas(movie,
                                                             canvas,
                                                             MainActivity.LauncherSettings.LiveWallperSettings);
                liveWallPaperImageView.SetImageBitmap(bitmap);
                // A 50 ms delay gives at most 1000 / 50 = 20 frames per second, and more time
                // passes if drawing is slow.
                handler.PostDelayed(50);
            }
        }

        internal void OnActivityClose()
        {
            // The flag is set before Dispose, so any frame that still runs finds the loop closed.
            activityClosed = true;
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // The guard makes a repeated Dispose a no-op, because the fields are released only
            // once.
            if (isDisposed) return;
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                liveWallPaperImageView?.Dispose();
                handler?.Dispose();
                // A null handler is the second condition that stops DrawGifFramesToImageView from
                // posting another frame.
                handler = null;
                try
                {
                    if (canvas != null)
                    {
                        // The shared bitmap is filled with white before its canvas is released, so
                        // the last wallpaper frame is overwritten.
                        canvas.DrawColor(Color.White);
                        canvas.Dispose();
                        canvas = null;
                    }
                }
                catch { }

                // The switch's handler is removed before the switch is disposed, so no settings
                // update can reach a released view.
                if (liveWallpaperMaintainAspectRatio != null)
                    liveWallpaperMaintainAspectRatio.CheckedChange -= LiveWallpaperMaintainAspectRatio_CheckedChange;
                liveWallpaperMaintainAspectRatio?.Dispose();
                liveWallpaperMaintainAspectRatio = null;

                liveWallpaperImageLoadingProgress?.Dispose();
                liveWallpaperImageLoadingProgress = null;

                // The bitmap is released last, after the canvas that drew into it is gone.
                DisposeBitmapAsync();

                Log.Debug(TAG, "Disposed");
            }

            // This is set outside the disposing branch, so a call with disposing false also marks
            // the view as disposed.
            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
