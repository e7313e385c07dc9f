using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// StartViewWin11ResizeControl
    /// </summary>
    /// <seealso cref="StartViewResizeControlBase" />
    public class StartViewWin11ResizeControl : StartViewResizeControlBase {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin11ResizeControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public StartViewWin11ResizeControl(Context context)
            : base(context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin11ResizeControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public StartViewWin11ResizeControl(Context context, IAttributeSet attrs)
            : base(context, attrs) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin11ResizeControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public StartViewWin11ResizeControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin11ResizeControl" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected StartViewWin11ResizeControl(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region Protected methods

        /// <summary>
        /// Button clicked event
        /// </summary>
        /// <param name="buttonId"></param>
        protected override void OnButtonClicked(MainActivityBase mainActivity, int buttonId) {
            // Same clamping rules as the Win10 control but applied to the separate Win11 settings,
            // so the two layouts keep independent sizes.
            var settings = MainActivity.LauncherSettings;

            int resizeStep = MainActivity.DeviceConstants.ResizeStep;
            // Minimum height is four button sizes, as in the Win10 control.
            int minStartButtonHeight = MainActivity.DeviceConstants.ButtonSize * 4;

            switch (buttonId) {
                case UpButtonId:
                    settings.SetStartViewWin11Height(Math.Min(settings.StartViewWin11Height + resizeStep, MainActivity.WindowsManagerBase.DesktopHeight + MainActivity.DeviceConstants.ButtonSize));
                    break;
                case DownButtonId:
                    settings.SetStartViewWin11Height(Math.Max(settings.StartViewWin11Height - resizeStep, minStartButtonHeight));
                    break;
                case LeftButtonId:
                    settings.SetStartViewWin11Width(Math.Max(settings.StartViewWin11Width - resizeStep, MainActivity.DeviceConstants.AppDefaultSize));
                    break;
                case RightButtonId:
                    settings.SetStartViewWin11Width(Math.Min(settings.StartViewWin11Width + resizeStep, MainActivity.WindowsManagerBase.DesktopWidth));
                    break;
                case TileLeftButtonId:
                    // The tile lower bound here is AppDefaultSize.
                    settings.SetTileWin11Width(Math.Max(settings.TileWin11Width - resizeStep, MainActivity.DeviceConstants.AppDefaultSize));
                    break;
                case TileRightButtonId:
                    settings.SetTileWin11Width(settings.TileWin11Width + resizeStep);  // No max_min check because tile width is automatically re-duced based on number of tiles in a row
                    break;
                default:
                    // Taskbar ids and NoButton go to the base.
                    base.OnButtonClicked(mainActivity, buttonId);
                    break;
            }
        }

        /// <summary>
        /// Reset to Default Button Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ResetToDefaultButton_Click(object? sender, EventArgs e) {
            // Base call already resets the taskbar thickness; the final line here sets it to the
            // same value again.
            base.ResetToDefaultButton_Click(sender, e);

            var settings = MainActivity.LauncherSettings;

            settings.SetStartViewWin11Height(MainActivity.DeviceConstants.StartViewWin11DefaultHeight);
            settings.SetStartViewWin11Width(MainActivity.DeviceConstants.StartViewWin11DefaultWidth);
            // Win11 tiles reset to the same default width as the Win10 tiles.
            settings.SetTileWin11Width(MainActivity.DeviceConstants.TileControlTileWidth);
            settings.SetTaskBarThickness(MainActivity.DeviceConstants.ButtonSize);
        }

        #endregion Protected methods
    }
}
