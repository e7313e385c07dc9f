/*
 * A compact taskbar tray row made of Wi-Fi, cell signal, volume, battery, contacts and Bluetooth
 * buttons. Initialize wires most buttons to one shared click handler, storing a dialog resource id
 * in each button's Tag, and hides the Bluetooth and cell buttons when the device lacks those
 * features. Once loaded, ResizeButtons scales the row and its text to the taskbar thickness. Every
 * 5 s the status icons are refreshed through static helpers on WindowsTaskBarLayoutBase. A change
 * in taskbar transparency reruns the settings handling, and Dispose removes every handler and
 * subscription made in Initialize.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class CollapsedTrayView : DynamicViewLayoutBase
    {
        private static readonly string TAG = $"TalmeRexWinX_{typeof(CollapsedTrayView).Name}";

        #region Member variables
        CustomFontTextView cellSignalButton;
        CustomFontTextView volumeButton;
        CustomFontTextView wifiButton;
        CustomFontTextView contactsButton;
        CustomFontTextView bluetoothButton;
        LinearLayout batteryButton;
        #endregion //Member variables

        #region Construction, Initialization and Disposal Code Related methods
        public CollapsedTrayView(Context context) : base(context) { }
        public CollapsedTrayView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CollapsedTrayView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CollapsedTrayView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            base.Initialize();

            // WinXSettingsChanged is reused as the transparency handler, so a transparency change
            // reapplies the End alignment and the base settings handling. Dispose unsubscribes
            // this handler.
            MainActivityBase.LauncherSettings.TaskbarTransparencyChanged += WinXSettingsChanged;

            batteryButton = FindViewById<LinearLayout>(Resource.Id.layoutCollapsedTrayButtonBattery);
            // The Tag stores a dialog resource id. Five buttons share OnButtonClickAsync, and this
            // tag is the only value set here that differs between them.
            batteryButton.Tag = Resource.Id.PowerDialog;
            batteryButton.ConfigureAsyncButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);

            bluetoothButton = FindViewById<CustomFontTextView>(Resource.Id.layoutCollapsedTrayButtonBluetooth);
            // Bluetooth has no Tag and uses its own handler instead of the shared one.
            bluetoothButton.ConfigureAsyncButtonHandlers(WindowsTaskBarLayoutBase.OnBluetoothButtonClick);

            contactsButton = FindViewById<CustomFontTextView>(Resource.Id.layoutCollapsedTrayButtonContacts);
            contactsButton.Tag = Resource.Id.PeopleDialog;
            contactsButton.ConfigureAsyncButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);

            cellSignalButton = FindViewById<CustomFontTextView>(Resource.Id.layoutCollapsedTrayButtonCell);
            cellSignalButton.Tag = Resource.Id.CellSignalDialog;
            cellSignalButton.ConfigureAsyncButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);

            volumeButton = FindViewById<CustomFontTextView>(Resource.Id.layoutCollapsedTrayButtonVolume);
            volumeButton.Tag = Resource.Id.VolumeDialog;
            volumeButton.ConfigureAsyncButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);

            wifiButton = FindViewById<CustomFontTextView>(Resource.Id.layoutCollapsedTrayButtonWifi);
            wifiButton.Tag = Resource.Id.WifiDialog;
            wifiButton.ConfigureAsyncButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);

            //Remove icons that need special permissions not available
            bluetoothButton.Visibility = !MainActivityBase.PermissionsManager.IsBluetoothFeatureAvailable() ? ViewStates.Gone : ViewStates.Visible;
            // Gone removes the button from the row, so the other buttons close the gap.
            cellSignalButton.Visibility = !MainActivityBase.PermissionsManager.IsTelephonyFeatureAvailable() ? ViewStates.Gone : ViewStates.Visible;
        }
        #endregion // Construction, Initialization and Disposal Code Related methods

        #region Overridden base methods
        /// <summary>
        /// At 5 * 1000 = 5000 ms, this view refreshes twice as often as the 10 s panels.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds { get { return 5 * 1000; } }

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");

            await Task.Delay(0);//To suppress await keyword error
            // The resizing runs once, after the first load, not on every refresh tick.
            ResizeButtons();
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            if (IsDisposed)
            {
                return false;
            }

            await Task.Delay(0);//To suppress await keyword error

            WindowsTaskBarLayoutBase.RefreshWifiButtonStatusIcon(wifiButton, MainActivityBase);
            WindowsTaskBarLayoutBase.RefreshCellButtonStatusIcon(cellSignalButton, MainActivityBase);
            // The battery refresh is passed the whole tray view rather than a single button,
            // because the battery button is a layout with several children.
            WindowsTaskBarLayoutBase.RefreshBatteryButtonIcon(this, MainActivityBase);
            WindowsTaskBarLayoutBase.RefreshVolumeButtonIcon(volumeButton, MainActivityBase);

            return true;
        }

        private void ResizeButtons()
        {
            // The height is set to the taskbar thickness. Reassigning LayoutParameters is what
            // makes Android apply the new height, because only changing the field on the returned
            // object would not trigger a new layout.
            var layoutParams = this.LayoutParameters;
            layoutParams.Height = MainActivityBase.LauncherSettings.TaskbarThickness;
            this.LayoutParameters = layoutParams;

            //The controls on the left
            var leftLinearLayout = FindViewById<LinearLayout>(Resource.Id.layoutCollapsedTrayLeftSection);

            // Both values are cast to float to avoid integer division. For example, a thickness of
            // 48 and a ButtonSize of 40 give 1.2, whereas integer division would give 1. With a
            // SmallTextSize of 12, that makes resizeSmall 14.4.
            float multiplier = (float)MainActivityBase.LauncherSettings.TaskbarThickness / (float)MainActivityBase.DeviceConstants.ButtonSize;
            float resizeSmall = multiplier * MainActivityBase.DeviceConstants.SmallTextSize, resizeLarge = multiplier * MainActivityBase.DeviceConstants.LargeTextSize;

            // The left section and the battery section are resized with the same sizes, and differ
            // only in the final flag: false here, true for the battery.
            WindowsTaskBarLayoutBase.ResizeTextViewInsideLinearLayout(leftLinearLayout,
                MainActivityBase.LauncherSettings.TaskbarThickness, resizeLarge, resizeSmall, false);
            LinearLayout batteryLinearLayout = FindViewById<LinearLayout>(Resource.Id.layoutCollapsedTrayButtonBattery);
            WindowsTaskBarLayoutBase.ResizeTextViewInsideLinearLayout(batteryLinearLayout,
                MainActivityBase.LauncherSettings.TaskbarThickness, resizeLarge, resizeSmall, true);
        }

        /// <summary>
        /// The taskbar colour is used in place of the base theme colour, so this row matches the
        /// taskbar's transparency.
        /// </summary>
        protected override Color GetThemeColorWithTransparency()
        {
            return ThemeUtilities.TaskbarColorWithTransparency;
        }

        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.End);
            base.WinXSettingsChanged(sender, e);
        }
        #endregion // Overridden base methods

        #region Dispose Pattern implementation

        /// <summary>
        /// Handles cleanup of managed resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // Both the activity and its settings are checked before unsubscribing, since
                // either may already be gone.
                if (MainActivityBase != null &&
                    MainActivityBase.LauncherSettings != null)
                {
                    MainActivityBase.LauncherSettings.TaskbarTransparencyChanged -= WinXSettingsChanged;
                }

                // Each RemoveButtonHandlers call must name the same handler that Initialize passed
                // for that button.
                batteryButton.RemoveButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);
                bluetoothButton.RemoveButtonHandlers(WindowsTaskBarLayoutBase.OnBluetoothButtonClick);
                contactsButton.RemoveButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);
                cellSignalButton.RemoveButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);
                volumeButton.RemoveButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);
                wifiButton.RemoveButtonHandlers(WindowsTaskBarLayoutBase.OnButtonClickAsync);

                //Dispose all the controls
                volumeButton?.Dispose();
                bluetoothButton?.Dispose();
                contactsButton?.Dispose();
                cellSignalButton?.Dispose();
                wifiButton?.Dispose();
                // These two child views have no field, so they are found by id here just to be
                // disposed. The null-conditional call handles a missing view.
                FindViewById<CustomFontTextView>(Resource.Id.layoutCollapsedTrayButtonBrightness)?.Dispose();
                FindViewById<CustomFontTextView>(Resource.Id.batteryValue)?.Dispose();

                Log.Debug(TAG, "Disposed");
            }

            // base.Dispose runs last, after the tray's own cleanup.
            base.Dispose(disposing);
        }
        #endregion // Dispose Pattern implementation
    }
}
