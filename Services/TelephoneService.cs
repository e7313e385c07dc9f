/*
 * Caches the phone's call state, signal level and roaming flag as telephony callbacks arrive, and
 * turns them into icon text and labels from string resources. The constructor registers the
 * listener and Dispose unregisters it. The getters can be called at any time and only read the
 * cached values. Until the first callback these stay at their defaults: level 0, Idle and not
 * roaming. The icon and signal-label getters check airplane mode through the activity's Wi-Fi
 * service before looking at anything else.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Telephony;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Content;
using System;

namespace Com.TalmeRex.Launcher.WinX.Services
{
	public class TelephoneService : PhoneStateListener
	{
		private static readonly string TAG = "TalmeRexWinX_" + typeof (TelephoneService).Name;
		private TelephonyManager telephonyManager;
		
		/// <summary>
		/// Resolved through the static instance on every access, so each getter and the constructor
		/// depend on it being set at that moment.
		/// </summary>
		private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

		/// <summary>
		/// Reads the manager directly; if the constructor's lookup threw before assigning it, the
		/// field is still null and this access throws.
		/// </summary>
		public string CarrierName => telephonyManager.NetworkOperatorName;

		/// <summary>
		/// Runtime wrapping constructor; it does not run TelephoneServicePrivate, so an instance
		/// created this way registers no listener.
		/// </summary>
		protected TelephoneService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public TelephoneService()
		{
			TelephoneServicePrivate();
		}

		private void TelephoneServicePrivate()
		{
			try
			{
				Log.Info(TAG, "Inside TelephoneServicePrivate");
				telephonyManager = (TelephonyManager) MainActivity.GetSystemService(Context.TelephonyService);
				// Registers this listener for call, signal, service and data-connection changes;
				// any failure is only logged, leaving the properties at their defaults.
				telephonyManager.Listen(this, PhoneStateListenerFlags.CallState | PhoneStateListenerFlags.SignalStrengths | PhoneStateListenerFlags.ServiceState | PhoneStateListenerFlags.DataConnectionState);
			}
			catch (Exception ex)
			{
				Log.Error(TAG, $"TelephoneServicePrivate. Exception: {ex}");
			}
		}

		public int SignalLevel { get; private set; }

		public bool Roaming { get; private set; }

		public CallState CallState { get; private set; }

		/// <summary>
		/// Raised with empty arguments after CallState has been updated, so handlers read the new
		/// state from the property.
		/// </summary>
		public event EventHandler OnPhoneCallStateChanged;

		/// <summary>
		/// The phone number is not stored; only the state is kept.
		/// </summary>
		public override void OnCallStateChanged([GeneratedEnum] CallState state, string phoneNumber)
		{
			CallState = state;
			OnPhoneCallStateChanged?.Invoke(this, new EventArgs());
		}

		public override void OnSignalStrengthsChanged(SignalStrength signalStrength)
		{
			try
			{
				SignalLevel = signalStrength.Level;
			}
			catch (Exception)
			{
				// If the level cannot be read, three bars is assumed rather than zero.
				SignalLevel = 3;
			}
		}

		public override void OnServiceStateChanged(ServiceState serviceState)
		{
			// Updated only by service-state callbacks, so it keeps its last value between them.
			Roaming = serviceState.Roaming;
		}

		/// <summary>
		/// For example, an idle phone with SignalLevel 2 gets icon_cellData_4, while a ringing
		/// phone gets icon_callInbound whatever the level.
		/// </summary>
		public string GetIconTextForCellSignal()
		{
			if (MainActivity.LauncherWifiService.IsAirplaneModeOn())
			{
				return MainActivity.GetString(Resource.String.icon_airplaneMode);
			}

			int stringResourceId;
			// An active call takes priority over signal strength for the icon.
			if (CallState != CallState.Idle)
			{
				switch (CallState)
				{
					case CallState.Offhook:
						stringResourceId = Resource.String.icon_callOffHook;
						break;
					case CallState.Ringing:
						stringResourceId = Resource.String.icon_callInbound;
						break;
					// Any other non-idle state is shown with the inbound-call icon.
					default:
						stringResourceId = Resource.String.icon_callInbound;
						break;
				}
			}
			else
			{
				// Icon resource names run opposite to the level: level 1 maps to cellData_5 and
				// level 5 or above to cellData_1.
				switch (SignalLevel)
				{
					case 0:
						stringResourceId = Resource.String.icon_cellData_off;
						break;
					case 1:
						stringResourceId = Resource.String.icon_cellData_5;
						break;
					case 2:
						stringResourceId = Resource.String.icon_cellData_4;
						break;
					case 3:
						stringResourceId = Resource.String.icon_cellData_3;
						break;
					case 4:
						stringResourceId = Resource.String.icon_cellData_2;
						break;
					case 5:
						stringResourceId = Resource.String.icon_cellData_1;
						break;
					default:
						stringResourceId = Resource.String.icon_cellData_1;
						break;
				}
			}

			return MainActivity.GetString(stringResourceId);
		}

		/// <summary>
		/// Unlike the icon, this label ignores call state; an idle or ringing phone at level 3 both
		/// get the three-bar label.
		/// </summary>
		public string GetCellSignalLabel()
		{
			if (MainActivity.LauncherWifiService.IsAirplaneModeOn())
			{
				return MainActivity.GetString(Resource.String.wifi_airplanemode);
			}

			int cellInfo;
			switch (SignalLevel)
			{
				case 0:
					cellInfo = Resource.String.cellInfo_cell0barLabel;
					break;
				case 1:
					cellInfo = Resource.String.cellInfo_cell1barLabel;
					break;
				case 2:
					cellInfo = Resource.String.cellInfo_cell2barLabel;
					break;
				case 3:
					cellInfo = Resource.String.cellInfo_cell3barLabel;
					break;
				case 4:
					cellInfo = Resource.String.cellInfo_cell4barLabel;
					break;
				// Level 5 shares the four-bar label, and unknown levels fall back to two bars.
				case 5:
					cellInfo = Resource.String.cellInfo_cell4barLabel;
					break;
				default:
					cellInfo = Resource.String.cellInfo_cell2barLabel;
					break;
			}

			return MainActivity.GetString(cellInfo);
		}

		public string GetCallStateLabel()
		{
			int callState;
			switch (CallState)
			{
				case CallState.Idle:
					callState = Resource.String.cellInfo_phoneIdle;
					break;
				case CallState.Offhook:
					callState = Resource.String.cellInfo_phoneOffhook;
					break;
				case CallState.Ringing:
					callState = Resource.String.cellInfo_phoneRinging;
					break;
				// Unrecognised states are labelled as idle.
				default:
					callState = Resource.String.cellInfo_phoneIdle;
					break;
			}

			return MainActivity.GetString(callState);
		}



		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//get rid of managed resources
				Log.Debug(TAG, "Disposing");

				try
				{
					// Listening with no flags unregisters this listener so the telephony manager
					// stops calling into a disposed object.
					telephonyManager?.Listen(this, PhoneStateListenerFlags.None);
				}
				catch
				{
				}

				OnPhoneCallStateChanged = null;
				Log.Debug(TAG, "Disposed");
			}

			// Runs whether or not disposing is true, so the base class always gets to release its
			// own state.
			base.Dispose(disposing);
		}
	}
}
