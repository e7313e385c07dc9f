using Android.Appwidget;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Widgets;
using System;
using System.Threading.Tasks;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Widgets
{
    /// <summary>
    /// List element that represents a single widget in the <see cref="WidgetPanel"/>.
    /// </summary>
    public class WidgetPreviewControl : LinearLayout, View.IOnClickListener
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(WidgetPreviewControl).Name;
        private MainActivityBase mainActivity;
        private TextView labelTextView;

        /// <summary>
        /// Gets the widget package name.
        /// </summary>
        public string PackageName { get; protected set; }

        /// <summary>
        /// Gets the widget class name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label of the element.
        /// </value>
        public string Label
        {
            get => labelTextView == null ? string.Empty : labelTextView.Text;
            protected set
            {
                labelTextView.Text = value;
            }
        }

        /// <summary>
        /// Gets the widget provider.
        /// </summary>
        /// <value>
        /// The widget provider.
        /// </value>
        public LauncherAppWidgetInfo WidgetProviderInfo { get; private set; }

        /// <summary>
        /// Gets the icon view.
        /// </summary>
        /// <value>
        /// The icon view.
        /// </value>
        protected ImageView IconView => FindViewById<ImageView>(Resource.Id.icon);

        public override string ToString()
        {
            return PackageName + "," + Label;
        }

        /// <summary>
        /// Sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public Android.Graphics.Drawables.Drawable Icon
        {
            get => IconView.Drawable;
            private set
            {
                IconView.SetImageDrawable(value);
                // Icons shorter than 10 pixels intrinsically, such as drawables with no real size,
                // are stretched to fill the view; anything else is scaled down to fit without
                // cropping.
                var scaleType = (Icon != null && Icon.IntrinsicHeight < 10) ?
                    ImageView.ScaleType.FitXy :
                    ImageView.ScaleType.CenterInside;
                IconView.SetScaleType(scaleType);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetPreviewControl"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public WidgetPreviewControl(Context context) : base(context)
        {
            DrawViews(context);

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetPreviewControl"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public WidgetPreviewControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetPreviewControl"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public WidgetPreviewControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetPreviewControl"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected WidgetPreviewControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Draw all the views required.
        /// </summary>
        /// <param name="context">The context.</param>
        private void DrawViews(Context context)
        {
            // The control must be created from a MainActivityBase context, because the cast throws
            // for any other context. The same activity later supplies the margin and the widget
            // host.
            mainActivity = (MainActivityBase)context;
            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflating with this control as the root attaches the layout's children directly, so
            // the label and icon lookups below find them.
            layoutInflater.Inflate(Resource.Layout.WidgetPreview, this);


            LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

            var margin = mainActivity.DeviceConstants.ControlMargin;
            // Only bottom padding is applied, which spaces consecutive previews in the panel apart
            // vertically.
            SetPadding(0, 0, 0, margin);


            // label
            labelTextView = FindViewById<TextView>(Resource.Id.label);

            Orientation = Orientation.Horizontal;

        }

        /// <summary>
        /// Initializes the specified widget provider info.
        /// </summary>
        /// <param name="widgetProviderInfo">Details of the widget.</param>
        public virtual void InitializeLight(LauncherAppWidgetInfo widgetProviderInfo)
        {
            Log.Info(TAG, "InitializeLight");
            WidgetProviderInfo = widgetProviderInfo;
            // Label is set through labelTextView, so DrawViews must have run before this. Objects
            // built through the JNI handle constructor skip DrawViews and would fail here.
            Label = widgetProviderInfo.Label;
            Name = widgetProviderInfo.Name;
            PackageName = widgetProviderInfo.PackageName;

            // The task is not awaited, so the icon appears once the preview finishes loading and
            // initialization returns straight away. Exceptions from loading the preview are not
            // observed here.
            SetIconAsync(widgetProviderInfo);

            SetOnClickListener(this);
        }

        /// <summary>
        /// Sets the icon asynchronous.
        /// </summary>
        /// <param name="widgetProviderInfo">The widget provider information.</param>
        private async Task SetIconAsync(LauncherAppWidgetInfo widgetProviderInfo)
        {
            // The setter touches the ImageView, so the continuation must resume on the UI thread.
            // That depends on the synchronization context of the caller.
            Icon = await widgetProviderInfo.GetPreviewIcon();
        }

        /// <summary>
        /// Initializes the specified widget provider info.
        /// </summary>
        /// <param name="widgetProviderInfo">Details of the widget.</param>
        public virtual void Initialize(LauncherAppWidgetInfo widgetProviderInfo)
        {
            InitializeLight(widgetProviderInfo);
        }

        /// <summary>
        ///     Invoked when a view has been clicked.
        /// </summary>
        /// <param name="v">The view that was clicked.</param>
        public void OnClick(View v)
        {
            // Only providers whose category includes the home screen can be placed, so taps on
            // other widgets, such as keyguard-only ones, are ignored.
            if (!WidgetProviderInfo.AppWidgetProviderInfo.WidgetCategory.HasFlag(AppWidgetCategory.HomeScreen))
            {
                return;
            }

            // This runs before the widget is added. The out value is discarded.
            BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out var _, false);
            mainActivity.AppWidgetHost.AddWidget(WidgetProviderInfo);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // References are cleared so the disposed view keeps the activity and widget info
                // alive no longer. A click after disposal would throw on the null
                // WidgetProviderInfo.
                mainActivity = null;
                SetOnClickListener(null);
                WidgetProviderInfo = null;

                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
    }
}
