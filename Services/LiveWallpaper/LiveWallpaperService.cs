/*
 * Runs an animated GIF, decoded as an Android Movie, as the live wallpaper. The service creates
 * one engine per wallpaper instance, and each engine decodes the file named in the launcher's live
 * wallpaper settings and redraws it from a self-rescheduling handler callback while visible. The
 * frame shown comes from the system tick count modulo the movie duration. The redraw interval
 * lives in a static field that the draw method sets for animated, still or still-loading content,
 * and a cycling loading text is drawn while no movie is available. A static flag, set when a
 * non-preview engine gets a surface or a movie, makes the next drawn frame sample the movie's
 * colour for the launcher theme.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Service.Wallpaper;
using Android.Util;
using Android.Views;
using Android.OS;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Services.LiveWallpaper
{
    [Service(Label = "@string/app_name", Permission = "android.permission.BIND_WALLPAPER", Exported = true)]
    [IntentFilter(new String[] { "android.service.wallpaper.WallpaperService" })]
    [MetaData("android.service.wallpaper", Resource = "@xml/live_wallpaper")]
    class LiveWallpaperService : WallpaperService
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(LiveWallpaperService).Name;

        // Drives the loading-text animation; shared by all engines and reset whenever a new engine
        // is created.
        private static int STAR_COUNT = 0;
        private static string STARS = "";

        // Set by a non-preview engine when its surface is created or a movie finishes loading, and
        // cleared after the next frame that has a movie, so the theme colour is sampled once per
        // trigger instead of on every frame.
        private static bool IsItTimeToRefreshWallpaperTheme = false;

        public override WallpaperService.Engine OnCreateEngine()
        {
            Log.Info(TAG, "Inside OnCreateEngine");

            STAR_COUNT = 0;
            STARS = string.Empty;

            return new GIFLiveWallpaperEngine(gifLiveWallpaperService: this);
        }

        public static async Task<Movie> CreateMovieAsync()
        {
            // StartNew with an async lambda yields a Task<Task<Movie>>, which is why the result is
            // awaited twice below.
            var t = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var mainActivity = MainActivityBase.MainActivityInstance;
                    LiveWallperSettings settings = mainActivity.LauncherSettings.LiveWallperSettings;
                    // Any failure here, including a missing main activity or an undecodable file,
                    // ends in the catch and yields null, which the drawer shows as the loading
                    // text.
                    using (var fileStream = await FileExplorerService.LoadStreamAsync(mainActivity, settings.FilePath, settings.MediaType))
                    {
                        var movie = await Movie.DecodeStreamAsync(fileStream);

                        return movie;
                    }
                }
                catch
                {
                    return null;
                }
            });
            return await await t;
        }

        // Clears to the window colour, then draws either the current movie frame or, with no movie
        // and a paint, the loading text; it also sets the engine's next redraw delay. The canvas
        // state is saved first and restored in the finally block so the scaling applied here does
        // not carry over.
        public static void DrawMovieFrameToCanvas(Movie movie, Canvas canvas, LiveWallperSettings wallpaperSettings, Paint paint = null)
        {
            MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;

            if (canvas != null)
            {
                canvas.Save();

                try
                {
                    //read and loop gif!!
                    canvas.DrawColor(ThemeUtilities.WindowColor);

                    if (movie != null)
                    {
                        // Picks the frame from wall-clock ticks: for a 2000 ms movie and a tick
                        // count of 12345 the movie is set to 345 ms, so playback loops without
                        // per-engine timing state.
                        int now = System.Environment.TickCount;
                        int dur = movie.Duration();
                        if (dur > 0)
                        {
                            // About 20 redraws per second for animated content.
                            GIFLiveWallpaperEngine.wallpaperRefreshDuration = 50;

                            movie.SetTime(now % dur);
                        }
                        else
                        {
                            // A zero duration means there is no animation to advance, so the
                            // redraw delay is set to -1.
                            GIFLiveWallpaperEngine.wallpaperRefreshDuration = -1;
                        }

                        ScaleCanvas(movie, canvas, wallpaperSettings.KeepAspect);
                        movie.Draw(canvas, 0, 0);
                        if (IsItTimeToRefreshWallpaperTheme)
                        {
                            SetThemeColorAsPrimaryColorOfWallpaperAsync(mainActivity, movie);
                            IsItTimeToRefreshWallpaperTheme = false;
                        }
                    }
                    else
                    {
                        if (paint != null)
                        {
                            // Slower 500 ms refresh while waiting for the movie.
                            GIFLiveWallpaperEngine.wallpaperRefreshDuration = 500;

                            // The count runs 0 to 19 and each tick appends " ."; when it wraps to
                            // 0 the dots are cleared, so after three ticks STARS is " . . .". At
                            // 500 ms per tick one cycle takes ten seconds.
                            STAR_COUNT = ((STAR_COUNT + 1) % 20);
                            STARS = (STAR_COUNT == 0 ? string.Empty : STARS + " .");

                            string text = System.String.Format(
                                mainActivity.Resources.GetString(Resource.String.liveWallpaper_loadingFormat),
                                STARS);

                            // The text starts at the device's extra wide margin from the left,
                            // with its baseline at half the canvas height.
                            canvas.DrawText(text, mainActivity.DeviceConstants.ExtraWideMargin, canvas.Height / 2, paint);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    canvas.Restore();
                }
            }
        }

        // Switches the background setting to the system wallpaper. If the launcher takes its theme
        // from the wallpaper, it renders the current frame into a 20x20 bitmap and derives the
        // theme colour from it. Any failure is ignored, leaving the theme unchanged.
        private static void SetThemeColorAsPrimaryColorOfWallpaperAsync(MainActivityBase mainActivity, Movie movie)
        {
            try
            {
                mainActivity.LauncherSettings.SetBackgroundWallpaper(DesktopBackgroundType.SystemWallpaper, false);

                if (mainActivity.LauncherSettings.TakeWallpaperTheme)
                {
                    // A tiny bitmap is enough for colour sampling, and ScaleCanvas shrinks the
                    // movie to fit it.
                    Bitmap bitmap = Bitmap.CreateBitmap(20, 20, Bitmap.Config.Argb8888);

                    Canvas canvas = new Canvas(bitmap);

                    ScaleCanvas(movie, canvas, mainActivity.LauncherSettings.LiveWallperSettings.KeepAspect);

                    movie.Draw(canvas, 0, 0);

                    // WallpaperColors.FromBitmap is available from API 27 onward; older devices
                    // take the bitmap path.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.OMr1)
                    {
                        var wallpaperColors = WallpaperColors.FromBitmap(bitmap);
                        var colors = wallpaperColors.PrimaryColor;

                        WinXWallpaperService.SetThemeColor(mainActivity, colorObject: colors);
                    }
                    else
                    {
                        WinXWallpaperService.SetThemeColorFromBitmap(mainActivity, bitmap);
                    }

                    // Frees the pixel memory right away, since the bitmap is not used after the
                    // colour is taken.
                    bitmap.Recycle();
                }
            }
            catch
            {
            }
        }

        // Scales the canvas from movie pixels to canvas pixels. With keepAspect the larger ratio
        // is used on both axes, so the movie covers the whole canvas and the overflow past the
        // right or bottom edge is cropped. A 480x480 movie on a 1080x1920 canvas gives ratios 2.25
        // and 4, so it is drawn at 4x, 1920 wide, and the right side is cut off. Without
        // keepAspect it is stretched 2.25x by 4x.
        private static void ScaleCanvas(Movie movie, Canvas canvas, bool keepAspect)
        {
            float scalew = (float)canvas.Width / (float)movie.Width();
            float scaleh = (float)canvas.Height / (float)movie.Height();

            if (keepAspect)
            {
                float scale = Math.Max(scalew, scaleh);

                canvas.Scale(scale, scale);
            }
            else
            {
                canvas.Scale(scalew, scaleh);
            }
        }

        class GIFLiveWallpaperEngine : Engine
        {
            private static readonly string TAG = "TalmeRexWinX_" + typeof(GIFLiveWallpaperEngine).Name;

            private Paint paint;

            /// <summary>
            /// Runs DrawGifFrames after a delay; the engine keeps at most one pending callback by
            /// removing callbacks before each repost.
            /// </summary>
            private WeakHandler handler;

            /// <summary>
            /// Static, so it is shared by every engine, including a preview one;
            /// DrawMovieFrameToCanvas sets it on each frame.
            /// </summary>
            public static int wallpaperRefreshDuration;

            /// <summary>
            /// File path of the movie last loaded by a non-preview engine, compared against the
            /// settings to detect a changed wallpaper file.
            /// </summary>
            private string currentWallPaperUri;
            private Movie movie;
            private bool isVisible;

            private bool isDisposed = false;

            /// <summary>
            /// https://developer.android.com/training/wallpaper/preserving-state.html
            /// </summary>
            public GIFLiveWallpaperEngine(LiveWallpaperService gifLiveWallpaperService) : base(gifLiveWallpaperService)
            {
                // Starts with the fast interval until the first drawn frame sets the real one.
                wallpaperRefreshDuration = 50;

                Action drawGifFramesAction = () =>
                {
                    this.DrawGifFrames();
                };

                this.handler = new WeakHandler(drawGifFramesAction);

                ConfigurePaint();
                // Loading is started without awaiting; until it completes, frames show the loading
                // text.
                LoadNewMovie();
            }

            /// <summary>
            /// Used by the Xamarin runtime when it wraps an existing Java object; no paint, handler
            /// or movie is set up here.
            /// </summary>
            protected GIFLiveWallpaperEngine(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            private void ConfigurePaint()
            {
                try
                {
                    paint = new Paint
                    {
                        AntiAlias = true,
                        StrokeJoin = Paint.Join.Bevel,
                        StrokeWidth = 4.0f,
                        TextAlign = Paint.Align.Left,
                        TextSize = MainActivityBase.MainActivityInstance.DeviceConstants.XLTextSize
                    };
                    paint.Color = ThemeUtilities.MyTextColor;
                }
                catch
                {
                }
            }

            private async Task LoadNewMovie()
            {
                try
                {
                    movie = await LiveWallpaperService.CreateMovieAsync();
                    // Preview engines do not trigger a theme refresh, so previewing a wallpaper
                    // does not recolour the launcher.
                    if (!this.IsPreview)
                    {
                        IsItTimeToRefreshWallpaperTheme = true;
                    }
                }
                catch
                {
                }
            }

            public override void OnVisibilityChanged(bool visible)
            {
                this.isVisible = visible;
                try
                {
                    if (visible)
                    {
                        // A zero delay draws the first frame right away, and each draw then
                        // schedules the next one.
                        this.handler?.PostDelayed(0);
                    }
                    else
                    {
                        // Removing pending callbacks stops the loop while the wallpaper is hidden.
                        this.handler?.RemoveCallbacks(false);
                    }
                }
                catch
                {
                }
            }

            public override void OnSurfaceDestroyed(ISurfaceHolder holder)
            {
                base.OnSurfaceDestroyed(holder);
                this.isVisible = false;
                // The surface can no longer be locked, so the draw loop is stopped.
                this.handler?.RemoveCallbacks(false);
            }

            public override void OnCreate(ISurfaceHolder surfaceHolder)
            {
                base.OnCreate(surfaceHolder);
                SetTouchEventsEnabled(enabled: true);
            }

            public override void OnSurfaceCreated(ISurfaceHolder holder)
            {
                base.OnSurfaceCreated(holder);

                //When live wallpaper is applied using settings
                if (!this.IsPreview)
                {
                    IsItTimeToRefreshWallpaperTheme = true;
                }
            }

            private void DrawGifFrames()
            {
                try
                {
                    // A callback that fires after Dispose returns here without touching the
                    // released surface or movie.
                    if (this.isDisposed)
                    {
                        return;
                    }

                    ISurfaceHolder holder = this.SurfaceHolder;
                    if (this.isVisible)
                    {
                        Canvas canvas = null;
                        try
                        {
                            canvas = holder.LockCanvas();
                            DisplayMetrics metrics = MainActivityBase.MainActivityInstance.Resources.DisplayMetrics;

                            var wallpaperSettings = MainActivityBase.MainActivityInstance.LauncherSettings.LiveWallperSettings;

                            // Outside preview, an empty or changed path releases the old movie and
                            // starts a new load. On the first frame currentWallPaperUri is still
                            // empty, so the movie started in the constructor is replaced by a
                            // fresh load. Preview engines keep the movie from the constructor.
                            if ((string.IsNullOrEmpty(this.currentWallPaperUri) || this.currentWallPaperUri != wallpaperSettings.FilePath) && !this.IsPreview)
                            {
                                if (this.movie != null)
                                {
                                    this.movie.Dispose();
                                    this.movie = null;
                                }

                                LoadNewMovie();

                                // Recorded right away, before the load completes, so later frames
                                // do not start another load for the same path.
                                this.currentWallPaperUri = wallpaperSettings.FilePath;
                            }

                            LiveWallpaperService.DrawMovieFrameToCanvas(this.movie, canvas, wallpaperSettings, this.paint);
                        }
                        finally
                        {
                            // Errors from posting are swallowed so the rescheduling below still
                            // runs.
                            try
                            {
                                if (canvas != null)
                                    holder.UnlockCanvasAndPost(canvas);
                            }
                            catch
                            {
                            }
                        }
                        // Clears any callback queued elsewhere, such as by a visibility change, so
                        // only one draw is pending at a time.
                        this.handler?.RemoveCallbacks(false);

                        if (this.isVisible)
                        {
                            // Uses the interval chosen by the frame just drawn: 50 ms when
                            // animated, 500 ms while loading, or -1 for a still frame.
                            this.handler.PostDelayed(wallpaperRefreshDuration);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(TAG, $"GIFLiveWallpaperEngine.DrawGifFrames. Exception: {exception}");
                }
            }

            public override void OnDestroy()
            {
                base.OnDestroy();
                // Releases the handler and the movie when the system destroys the engine.
                base.Dispose();
            }

            protected override void Dispose(bool disposing)
            {
                // The guard makes repeated disposal a no-op.
                if (this.isDisposed)
                    return;

                if (disposing)
                {
                    Android.Util.Log.Debug(TAG, "Disposing");

                    // The handler is cleared first so no further draws are scheduled, then the
                    // movie is released; isDisposed is set below even when disposing is false.
                    this.handler?.Dispose();
                    this.handler = null;
                    this.movie?.Dispose();
                    this.movie = null;
                    Android.Util.Log.Debug(TAG, "Disposing");
                }

                this.isDisposed = true;

                base.Dispose(disposing);
            }
        }
    }
}
