/*
 * A full-view viewer for a still bitmap or an animated GIF. It fits the media to the view and lets
 * the user pinch-zoom, drag while zoomed and rotate in 90° steps. OnDraw computes a fit-to-view
 * scale and centring offset on the first draw and whenever the canvas size changes, keeping them
 * as the original values. ScaleListener and OnTouchEvent then change scaleFactor and posX/posY,
 * which OnDraw applies as translate, scale and rotate. SwipingEnabled becomes false while zoomed
 * in and true again at the fitted scale, raising events so a host can stop or resume paging, and
 * GIFs animate through a handler that invalidates the view and reposts itself.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Utility;
using Environment = Android.OS.Environment;
using Object = Java.Lang.Object;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class ZoomableImageView : View
    {
        /// <summary>
        /// Multiplies the current scale by each pinch step and clamps it between the fitted scale
        /// and 10x; reaching the fitted scale re-centres the image and re-enables swiping.
        /// </summary>
        class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            ZoomableImageView imageView;

            public ScaleListener(ZoomableImageView imageView) => this.imageView = imageView;

            public override bool OnScale(ScaleGestureDetector detector)
            {
                imageView.scaleFactor *= detector.ScaleFactor;
                // For example, fitted scale 0.5, current 0.6 and pinch step 0.5 give 0.3, which is
                // clamped to 0.5 and so snaps back to the original position.
                imageView.scaleFactor = Math.Max(imageView.originalScaleFactor, Math.Min(imageView.scaleFactor, 10.0f));

                if (imageView.scaleFactor == imageView.originalScaleFactor)
                {
                    imageView.posX = imageView.originalPosX;
                    imageView.posY = imageView.originalPosY;
                    imageView.SwipingEnabled = true;
                }
                else
                {
                    imageView.SwipingEnabled = false;
                }

                imageView.Invalidate();
                return true;
            }
        }

        private const int INVALID_POINTER_ID = -1;

        private static readonly string TAG = $"TalmeRexWinX_{nameof(ZoomableImageView)}";

        private readonly ScaleGestureDetector scaleDetector;

        private Drawable? bitmapDrawable;
        private Movie? movie;
        /// <summary>
        /// Drives GIF redraws; it is created with a callback that runs DrawGifFrames.
        /// </summary>
        private WeakHandler? handler;

        // The ‘active’ pointer is the one currently moving our object.
        private float lastTouchX;
        private float lastTouchY;
        /// <summary>
        /// Id of the pointer whose movement pans the image, or INVALID_POINTER_ID when no finger is
        /// being tracked.
        /// </summary>
        private int activePointerId;
        private bool swipingEnabled;

        /// <summary>
        /// Delay between GIF redraws: 50 when the movie has a positive duration and -1 otherwise;
        /// it is set during drawing.
        /// </summary>
        private int wallpaperRefreshDuration;
        private int rotationAngle;
        /// <summary>
        /// Last canvas size seen; a change forces the fit to be recomputed.
        /// </summary>
        private int oldCanvasWidth;
        private int oldCanvasHeight;

        private MainActivityBase? mainActivity;

        public event EventHandler? OnEnableSwipe;
        public event EventHandler? OnDisableSwipe;

        /// <summary>
        /// The events fire only when the value actually changes.
        /// </summary>
        public bool SwipingEnabled
        {
            get
            {
                return this.swipingEnabled;
            }
            set
            {
                if (this.swipingEnabled != value)
                {
                    this.swipingEnabled = value;

                    if (this.swipingEnabled)
                    {
                        this.OnEnableSwipe?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        this.OnDisableSwipe?.Invoke(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Chains to the three-argument constructor, so every public path sets up the detector and
        /// the handler.
        /// </summary>
        public ZoomableImageView(Context context) : this(context, null!, default)
        {
        }

        public ZoomableImageView(Context context, IAttributeSet attrs) : this(context, attrs, default)
        {
        }

        /// <summary>
        /// A negative scale means the media is not yet fitted; OnDraw computes the fit on the first
        /// draw.
        /// </summary>
        private float scaleFactor = -1f;
        private float posX = -1;
        private float posY = -1;

        /// <summary>
        /// Fitted scale and offset: zoom cannot go below this scale, and panning is disabled while
        /// at it.
        /// </summary>
        private float originalScaleFactor;
        private float originalPosX;
        private float originalPosY;

        public ZoomableImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.mainActivity = (MainActivityBase)context;
            this.scaleDetector = new ScaleGestureDetector(context, new ScaleListener(this));
            this.activePointerId = INVALID_POINTER_ID;
            Action a = new(() =>
            {
                this.DrawGifFrames();
            });
            this.handler = new(a);
            // Set on the field rather than the property, so no event fires during construction.
            this.swipingEnabled = true;
        }

        protected ZoomableImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private bool isDisposed;

        /// <summary>
        /// Every event goes to the scale detector first. Panning uses only the tracked pointer and
        /// happens only when zoomed and not in the middle of a pinch. Always returns true so the
        /// view receives the whole gesture.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Let the ScaleGestureDetector inspect all events.
            this.scaleDetector.OnTouchEvent(ev);

            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    {
                        // A new touch first has the activity update the visibility of its dynamic
                        // views.
                        this.mainActivity!.UpdateDynamicViewsVisibility(null, out bool _);
                        this.lastTouchX = ev.GetX();
                        this.lastTouchY = ev.GetY();
                        this.activePointerId = ev.GetPointerId(0);
                        break;
                    }

                case MotionEventActions.Move:
                    {
                        var pointerIndex = ev.FindPointerIndex(this.activePointerId);
                        var x = ev.GetX(pointerIndex);
                        var y = ev.GetY(pointerIndex);

                        // Only move if the ScaleGestureDetector isn't processing a gesture.
                        if (!scaleDetector!.IsInProgress)
                        {
                            var dx = x - this.lastTouchX;
                            var dy = y - this.lastTouchY;

                            if (this.scaleFactor != this.originalScaleFactor)
                            {
                                this.posX += dx;
                                this.posY += dy;
                                this.Invalidate();
                            }
                        }

                        // Updated even when no pan happened, so the next move is measured from
                        // here rather than from an older position.
                        this.lastTouchX = x;
                        this.lastTouchY = y;
                        break;
                    }

                case MotionEventActions.Up:
                    {
                        this.activePointerId = INVALID_POINTER_ID;
                        break;
                    }

                case MotionEventActions.Cancel:
                    {
                        this.activePointerId = INVALID_POINTER_ID;
                        break;
                    }

                case MotionEventActions.PointerUp:
                    {
                        // Extracts the index of the pointer that lifted from the packed action
                        // value.
                        var pointerIndex = (int)(ev.Action & MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
                        var pointerId = ev.GetPointerId(pointerIndex);

                        // If the tracked finger lifts, tracking moves to the other pointer (index
                        // 1 if the lifted one was 0, else 0), and its position becomes the new
                        // reference so the image does not jump.
                        if (pointerId == this.activePointerId)
                        {
                            // This was our active pointer going up. Choose a new
                            // active pointer and adjust accordingly.
                            var newPointerIndex = pointerIndex == 0 ? 1 : 0;
                            this.lastTouchX = ev.GetX(newPointerIndex);
                            this.lastTouchY = ev.GetY(newPointerIndex);
                            this.activePointerId = ev.GetPointerId(newPointerIndex);
                        }
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Any exception during drawing is caught and ignored.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            try
            {
                base.OnDraw(canvas);

                if (!IsMediaNull())
                {
                    canvas.Save();

                    // A size change discards the zoom and position; posX and posY are reset to 0
                    // so that only the centring offset below applies.
                    if (this.oldCanvasHeight != canvas.Height || this.oldCanvasWidth != canvas.Width)
                    {
                        this.scaleFactor = -1;
                        this.oldCanvasWidth = canvas.Width;
                        this.oldCanvasHeight = canvas.Height;
                        this.posX = this.posY = 0;
                    }

                    var mediaWidth = GetMediaWidth();
                    var mediaHeight = GetMediaHeight();

                    // Uses the smaller of the two fit ratios so the whole media fits, and centres
                    // it along the other axis. For example, a 1080x1920 canvas and a 2000x1000
                    // image give ratios 0.54 and 1.92, so the scale is 0.54, the height becomes
                    // 540 and posY is (1920-540)/2 = 690.
                    if (this.scaleFactor < 0f)
                    {
                        // Resize to Width
                        var scaleForWidth = canvas.Width / (float)mediaWidth;
                        var scaleForHeight = canvas.Height / (float)mediaHeight;

                        if (scaleForWidth < scaleForHeight)
                        {
                            this.scaleFactor = scaleForWidth;
                            var imageHeightResized = mediaHeight * this.scaleFactor;
                            this.posY = (canvas.Height - imageHeightResized) / 2f;
                        }
                        else// Resize to height
                        {
                            this.scaleFactor = scaleForHeight;
                            var imageWidthResized = mediaWidth * this.scaleFactor;
                            this.posX = (canvas.Width - imageWidthResized) / 2f;
                        }
                        this.originalScaleFactor = this.scaleFactor;
                        this.originalPosX = this.posX;
                        this.originalPosY = this.posY;
                    }

                    // Set the scale.
                    canvas.Translate(this.posX, this.posY);
                    // The order matters: translate in screen pixels, then scale, then rotate about
                    // the media centre in unscaled media coordinates.
                    canvas.Scale(this.scaleFactor, this.scaleFactor);
                    canvas.Rotate(this.rotationAngle, mediaWidth / 2, mediaHeight / 2);

                    this.DrawToCanvas(canvas);

                    canvas.Restore();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// A GIF takes precedence over a bitmap when both are set. The frame time is the tick count
        /// modulo the movie duration, so playback loops; for example, a duration of 1000 ms at tick
        /// 12345 shows the frame at 345 ms.
        /// </summary>
        private void DrawToCanvas(Canvas canvas)
        {
            if (this.movie != null)
            {
                var now = System.Environment.TickCount;
                var dur = this.movie.Duration();

                if (dur > 0)
                {
                    this.wallpaperRefreshDuration = 50;
                    this.movie.SetTime(now % dur);
                }
                else
                {
                    this.wallpaperRefreshDuration = -1;
                }

                this.movie.Draw(canvas, 0, 0);
            }
            else if (this.bitmapDrawable != null)
            {
                this.bitmapDrawable.Draw(canvas);
            }
        }

        private bool IsMediaNull()
        {
            return this.movie == null && this.bitmapDrawable == null;
        }

        /// <summary>
        /// Media size in unscaled pixels: the movie size first, then the bitmap's intrinsic size,
        /// otherwise 0.
        /// </summary>
        private int GetMediaWidth()
        {
            if (this.movie != null)
            {
                return this.movie.Width();
            }
            else if (this.bitmapDrawable != null)
            {
                return this.bitmapDrawable.IntrinsicWidth;
            }
            else
                return 0;
        }

        private int GetMediaHeight()
        {
            if (this.movie != null)
            {
                return this.movie.Height();
            }
            else if (this.bitmapDrawable != null)
            {
                return this.bitmapDrawable.IntrinsicHeight;
            }
            else
                return 0;
        }

        /// <summary>
        /// Each call invalidates the view and reposts itself after wallpaperRefreshDuration, which
        /// forms the redraw loop; it stops after disposal or when there is no movie or handler.
        /// </summary>
        private void DrawGifFrames()
        {
            if (this.isDisposed)
                return;

            if (this.movie != null && this.handler != null)
            {
                Invalidate();
                this.handler.RemoveCallbacks(false);
                this.handler.PostDelayed(this.wallpaperRefreshDuration);
            }
        }

        /// <summary>
        /// The bounds are set to the intrinsic size, so the bitmap draws in the media coordinates
        /// that OnDraw's transform maps onto the screen.
        /// </summary>
        public void SetImageBitmap(Bitmap bitmap)
        {
            this.bitmapDrawable = BaseUtilities.ConvertBitmapToDrawable(this.mainActivity!, bitmap);
            this.bitmapDrawable.SetBounds(0, 0, this.bitmapDrawable.IntrinsicWidth, this.bitmapDrawable.IntrinsicHeight);
            Invalidate();
        }

        /// <summary>
        /// Starts the redraw loop once decoding finishes; a bitmap set earlier stays, but the movie
        /// is drawn instead.
        /// </summary>
        public async Task SetGIFImageStreamAsync(Stream stream)
        {
            this.movie = await Movie.DecodeStreamAsync(stream);
            DrawGifFrames();
        }

        /// <summary>
        /// Cycles the angle through 0, 90, 180 and 270, then back to 0.
        /// </summary>
        public void RotateView()
        {
            this.rotationAngle = (this.rotationAngle + 90) % 360;
            Invalidate();
        }

        /// <summary>
        /// True whenever the current scale differs from the fitted scale.
        /// </summary>
        public bool IsZoomedIn()
        {
            return this.scaleFactor != this.originalScaleFactor;
        }

        /// <summary>
        /// Restores the fitted scale, offset and rotation, and re-enables swiping, which raises
        /// OnEnableSwipe if swiping was off.
        /// </summary>
        public void ResetZoom()
        {
            this.rotationAngle = 0;
            this.scaleFactor = this.originalScaleFactor;
            this.posX = this.originalPosX;
            this.posY = this.originalPosY;
            Invalidate();
            this.SwipingEnabled = true;
        }

        /// <summary>
        /// The isDisposed guard makes repeat calls return early. Dropping the handler ends the GIF
        /// loop, the media objects are released with their errors ignored, and the event
        /// subscribers are cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                this.handler?.Dispose();
                this.handler = null;

                try
                {
                    this.movie?.Dispose();
                    this.movie = null;
                }
                catch { }

                try
                {
                    this.bitmapDrawable?.Dispose();
                    this.bitmapDrawable = null;
                }
                catch { }

                this.OnEnableSwipe = null;
                this.OnDisableSwipe = null;
                this.mainActivity = null;
                this.isDisposed = true;
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
    }
}
