/*
 * Shows one Wi-Fi network as a list row. Initialize fills the SSID, a status line, a security icon
 * and a signal icon from a WifiNetwork, and wires the connect button. The Checked property marks
 * the row selected and shows the connect button only while the row is checked, labelled by
 * Connected. Pressing the button hides the WifiDialog view and opens the system Wi-Fi settings.
 */
using System;
using Android.Content;
using Android.Net.Wifi;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Wifi;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class WifiNetworkLayout : LinearLayout
    {
        #region Properties

        public bool Connected { get; set; }

        /// <summary>
        /// The backing value is stored even after disposal, but views are touched only before it.
        /// The button is looked up again on every set.
        /// </summary>
        public bool Checked
        {
            get => checkedBool;
            set
            {
                checkedBool = value;
                if (isDisposed) return;
                Selected = value;
                wifiConnectButton = FindViewById<IconizedButton>(Resource.Id.wifiConnectButton);
                // Connected must already be set for the label to be right. Initialize sets Checked
                // to false before Connected, which only hides the button.
                wifiConnectButton.ButtonText = Connected ? Context.GetString(Resource.String.connectedButtonText) : Context.GetString(Resource.String.connect);
                wifiConnectButton.Visibility = checkedBool ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public WifiNetwork WifiConnection { get; internal set; }

        #endregion

        #region Fields

        private static readonly string TAG = "TalmeRexWinX_" + typeof(WifiNetworkLayout).Name;

        private bool isDisposed;
        private bool checkedBool;
        private IconizedButton connectButton;
        private IconizedButton wifiConnectButton;

        #endregion

        #region Constructors

        public WifiNetworkLayout(Context context) : base(context)
        {
        }

        public WifiNetworkLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WifiNetworkLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        protected WifiNetworkLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        #endregion

        #region Event Handlers

        public void ConnectButton_Click(object sender, EventArgs e)
        {
            // Assumes the hosting Context is a MainActivity, since both lookups and the activity
            // start cast to it.
            var wifiViewLayout = ((MainActivity) Context).FindViewById<WifiViewLayout>(Resource.Id.WifiDialog);
            wifiViewLayout.Visibility = ViewStates.Gone;
            ((MainActivity) Context).TryStartActivityForResult(new Intent(Settings.ActionWifiSettings), 0,
                Resource.String.wifiSettingsUnavailable, nameof(ConnectButton_Click), true);
        }

        #endregion

        #region Methods

        public void Initialize(WifiNetwork wifiConnection)
        {
            Log.Info(TAG, "Inside Initialize");
            // Starts unselected, so the connect button is hidden until the row is checked.
            Checked = false;
            var ssidTextView = FindViewById<TextView>(Resource.Id.ssidTextView);
            ssidTextView.Text = wifiConnection.Ssid;
            // Example: a connected network with Security 0 gets the "connected" string, a comma
            // and a space, then the "open" string. A disconnected protected network gets only the
            // "password protected" string.
            var infoString = string.Empty;
            var currentContext = ((MainActivity) Context);

            if (wifiConnection.WifiConnected)
            {
                infoString = $"{currentContext.GetString(Resource.String.connected)}, ";
            }

            Connected = wifiConnection.WifiConnected;
            WifiConnection = wifiConnection;
            infoString += wifiConnection.Security == 0
                ? currentContext.GetString(Resource.String.open)
                : currentContext.GetString(Resource.String.password_protected);
            var securityButton = FindViewById<CustomFontTextView>(Resource.Id.securityButton);
            // The icon text is set only when Security is 0; any other value clears it.
            securityButton.Text = wifiConnection.Security == 0
                ? currentContext.GetString(Resource.String.securityIcon)
                : string.Empty;
            var ssidInfoTextView = FindViewById<TextView>(Resource.Id.ssidInfoTextView);
            ssidInfoTextView.Text = infoString;
            var wifiSignalButton = FindViewById<CustomFontTextView>(Resource.Id.wifiSignalButton);
            wifiSignalButton.Text =
                BaseUtilities.GetIconTextForWifiSignal(currentContext, wifiConnection.SignalStrength);
            // This looks up the same view id that the Checked setter caches in wifiConnectButton.
            // Dispose disposes both references.
            connectButton = FindViewById<IconizedButton>(Resource.Id.wifiConnectButton);
            connectButton.ConfigureAsyncButtonHandlers(ConnectButton_Click);
        }

        #endregion

        #region Overrides of Object

        /// <summary>
        /// isDisposed is set first, so later Checked assignments stop touching views.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                isDisposed = true;
                Log.Debug(TAG, "Disposing");
                connectButton.RemoveButtonHandlers(ConnectButton_Click);
                wifiConnectButton?.Dispose();
                connectButton?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
