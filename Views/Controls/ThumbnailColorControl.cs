using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// ThumbnailColorControl
    /// </summary>
    /// <seealso cref="Controls.ThumbnailControl" />
    public class ThumbnailColorControl : ThumbnailControl {
        #region Public Properties

        /// <summary>
        /// The colour string as given to Initialize; set only there.
        /// </summary>
        public string ThemeColor {
            get; private set;
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailColorControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public ThumbnailColorControl(Context context)
            : base(context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailColorControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public ThumbnailColorControl(Context context, IAttributeSet attrs)
            : base(context, attrs) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailColorControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public ThumbnailColorControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailColorControl" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected ThumbnailColorControl(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="color"></param>
        public void Initialize(string color) {
            // Base Initialize must run first so the selector exists before Selected is used.
            Initialize();

            this.ThemeColor = color;

            themeColorLayout = FindViewById<LinearLayout>(Resource.Id.thumbnail);
            // ParseColor throws on an unrecognised string, so Initialize fails for invalid
            // colours.
            themeColorLayout.SetBackgroundColor(Color.ParseColor(color));

            int thumbnailSize = mainActivity.DeviceConstants.ThumbnailPalatteSize;
            // Square thumbnail: both sides use the same palette size.
            LayoutParameters = new LayoutParams(thumbnailSize, thumbnailSize);
        }

        #endregion Public Methods

        #region Fields

        private LinearLayout themeColorLayout;

        #endregion Fields
    }
}
