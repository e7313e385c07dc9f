using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// ThumbnailImageControl control base, for Wallpaper
    /// </summary>
    /// <seealso cref="Controls.ThumbnailControl" />
    public class ThumbnailImageControl : ThumbnailControl {
        #region Private Fields

        private static readonly string TAG = "TalmeRexWinX_" + typeof(ThumbnailImageControl).Name;

        private ImageView imageView;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the wallpaper.
        /// </summary>
        /// <value>
        /// The wallpaper.
        /// </value>
        public WallpaperThumbnail WallpaperThumbnail {
            get; private set;
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailImageControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public ThumbnailImageControl(Context context)
            : base(context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailImageControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public ThumbnailImageControl(Context context, IAttributeSet attrs)
            : base(context, attrs) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailImageControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public ThumbnailImageControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailImageControl" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected ThumbnailImageControl(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region 'Public' methods

        /// <summary>
        /// Initializes the specified application.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="wallpaperResource"></param>
        /// <param name="wallpaperThumbnailResource"></param>
        public void Initialize(int id, int wallpaperResource, int wallpaperThumbnailResource) {
            Log.Info(TAG, "Inside Initialize");

            Initialize();

            // Save the app-data
            WallpaperThumbnail = new WallpaperThumbnail() {
                Id = id,
                WallpaperResource = wallpaperResource,
                WallpaperThumbnailResource = wallpaperThumbnailResource
            };

            int thumbnailWidth = mainActivity.DeviceConstants.ThumbnailImageWidth;
            int thumbnailHeight = mainActivity.DeviceConstants.ThumbnailImageHeight;
            // Width and height come from separate device constants, unlike the square colour
            // thumbnail.
            LayoutParameters = new LayoutParams(thumbnailWidth, thumbnailHeight);

            imageView = FindViewById<ImageView>(Resource.Id.imageView);
            imageView.SetImageResource(wallpaperThumbnailResource);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                Log.Debug(TAG, "Disposing");
                imageView?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        #endregion 'Public' methods
    }
}
