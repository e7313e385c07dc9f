using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// ThumbnailControl
    /// </summary>
    /// <seealso cref="LinearLayout" />
    public abstract class ThumbnailControl : LinearLayout {
        #region Properties

        /// <summary>
        /// Assigned in Initialize; before that, setting Selected throws.
        /// </summary>
        protected CustomFontTextView selectorLayout;

        /// <summary>
        /// Selection shows or hides the selector overlay; hidden views use Gone so they take no
        /// space.
        /// </summary>
        public override bool Selected {
            get {
                return base.Selected;
            }
            set {
                base.Selected = value;
                selectorLayout.Visibility = value == true ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Set from the construction context, which must be a MainActivityBase.
        /// </summary>
        protected MainActivityBase mainActivity { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public ThumbnailControl(Context context)
            : base(context) {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public ThumbnailControl(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public ThumbnailControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailControl" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected ThumbnailControl(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected void Initialize() {
            selectorLayout = FindViewById<CustomFontTextView>(Resource.Id.selector);
            Selected = false;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                selectorLayout?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private methods

        private void DrawViews(Context context) {
            // The cast fails fast when the control is created from a non-launcher context.
            mainActivity = (MainActivityBase)context;

            var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)!;
            layoutInflater.Inflate(Resource.Layout.ThumbnailControl, this);
            // Set after inflation so the selector and thumbnail stack vertically.
            this.Orientation = Android.Widget.Orientation.Vertical;
        }

        #endregion Private methods
    }
}
