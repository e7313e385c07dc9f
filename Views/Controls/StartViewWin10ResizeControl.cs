using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls {
    /// <summary>
    /// StartViewWin10ResizeControl
    /// </summary>
    /// <seealso cref="StartViewResizeControlBase" />
    public class StartViewWin10ResizeControl : StartViewResizeControlBase {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin10ResizeControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public StartViewWin10ResizeControl(Context context)
            : base(context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin10ResizeControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public StartViewWin10ResizeControl(Context context, IAttributeSet attrs)
            : base(context, attrs) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin10ResizeControl" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyleAttr">The definition style attribute.</param>
        public StartViewWin10ResizeControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartViewWin10ResizeControl" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected StartViewWin10ResizeControl(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {
        }

        #endregion Constructors

        #region Protected methods

        /// <summary>
        /// Reset to Default Button Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ResetToDefaultButton_Click(object? sender, EventArgs e) {
            // Base call restores the taskbar thickness; this override adds start view size and
            // tile width.
            base.ResetToDefaultButton_Click(sender, e);

            var settings = MainActivity.LauncherSettings;

            settings.SetStartViewHeight(MainActivity.DeviceConstants.StartViewDefaultHeight);
            settings.SetStartViewWidth(MainActivity.DeviceConstants.StartViewDefaultWidth);
            settings.SetTileWidth(MainActivity.DeviceConstants.TileControlTileWidth);
        }

        /// <summary>
        /// Button clicked event
        /// </summary>
        /// <param name="buttonId"></param>
        protected override void OnButtonClicked(MainActivityBase mainActivity, int buttonId) {
            var settings = MainActivity.LauncherSettings;

            // One step size drives every dimension, so a held button grows width, height or tiles
            // at the same rate.
            int resizeStep = MainActivity.DeviceConstants.ResizeStep;

            switch (buttonId) {
                case LeftButtonId:
                    // Width never drops below AppDefaultSize and never exceeds the desktop width.
                    settings.SetStartViewWidth(Math.Max(settings.StartViewWidth - resizeStep, MainActivity.DeviceConstants.AppDefaultSize));
                    break;
                case RightButtonId:
                    settings.SetStartViewWidth(Math.Min(settings.StartViewWidth + resizeStep, MainActivity.WindowsManagerBase.DesktopWidth));
                    break;
                case TileLeftButtonId:
                    // Tile width shrinks to AppMinSize at least; note the Win11 control uses
                    // AppDefaultSize here instead.
                    settings.SetTileWidth(Math.Max(settings.TileWidth - resizeStep, MainActivity.DeviceConstants.AppMinSize));
                    break;
                case TileRightButtonId:
                    settings.SetTileWidth(settings.TileWidth + resizeStep);  // No max_min check because tile width is automatically re-duced based on number of tiles in a row
                    break;
                case UpButtonId:
                    // The height cap exceeds the desktop height by one button size.
                    settings.SetStartViewHeight(Math.Min(settings.StartViewHeight + resizeStep, MainActivity.WindowsManagerBase.DesktopHeight + MainActivity.DeviceConstants.ButtonSize));
                    break;
                case DownButtonId:
                    // Minimum height is four button sizes; with a button size of 48 that is 192.
                    int minStartButtonHeight = MainActivity.DeviceConstants.ButtonSize * 4;
                    settings.SetStartViewHeight(Math.Max(settings.StartViewHeight - resizeStep, minStartButtonHeight));
                    break;
                default:
                    // Taskbar ids and NoButton go to the base, which handles the taskbar and
                    // ignores the rest.
                    base.OnButtonClicked(mainActivity, buttonId);
                    break;
            }
        }

        #endregion Protected methods
    }
}
