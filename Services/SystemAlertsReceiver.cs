/*
 * Receives battery-low, power connect and disconnect, and volume-change broadcasts. It shows a
 * toast for the two power events and forwards every received intent to SystemAlertsReceived
 * subscribers. The constructor builds the IntentFilter exposed for registering the receiver;
 * disposing clears all subscribers.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Services
{
	public class SystemAlertsReceiver : BroadcastReceiver
	{
		private static readonly string TAG = "TalmeRexWinX_" + typeof (SystemAlertsReceiver).Name;

		public delegate void SystemAlertsEventHandler(object sender, SystemAlertsEventArgs e);

		public event SystemAlertsEventHandler SystemAlertsReceived;

		public IntentFilter IntentFilter { get; private set; }

		public SystemAlertsReceiver()
		{
			Initialize();
		}

		protected SystemAlertsReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		private void Initialize()
		{
			IntentFilter = new IntentFilter();
			IntentFilter.AddAction("android.intent.action.BATTERY_LOW");
			IntentFilter.AddAction("android.intent.action.ACTION_POWER_CONNECTED");
			IntentFilter.AddAction("android.intent.action.ACTION_POWER_DISCONNECTED");
			IntentFilter.AddAction("android.media.VOLUME_CHANGED_ACTION");
		}

		/// <summary>
		/// Only the two power actions map to a string. Any other action keeps 0, so no toast
		/// appears, but the intent still reaches the event.
		/// </summary>
		public override void OnReceive(Context context, Intent intent)
		{
			int stringResourceId = 0;

			switch (intent.Action)
			{
				case "android.intent.action.ACTION_POWER_CONNECTED":
					stringResourceId = Resource.String.systemAlerts_deviceCharging;
					break;
				case "android.intent.action.ACTION_POWER_DISCONNECTED":
					stringResourceId = Resource.String.systemAlerts_powerDisconnected;
					break;
			}

			// Android resource ids are positive, so 0 marks no message.
			if (stringResourceId > 0)
			{
				BaseUtilities.ShowToast(context, stringResourceId, ToastLength.Long);
			}

			// Raised for every broadcast after any toast; handlers read details from the Intent.
			SystemAlertsReceived?.Invoke(this, new SystemAlertsEventArgs(intent));
		}



		/// <summary>
		/// Clears all handlers, so broadcasts arriving after disposal reach no subscriber.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// get rid of managed resources
				Log.Debug(TAG, "Disposing");
				SystemAlertsReceived = null;
				Log.Debug(TAG, "Disposed");
			}

			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Carries the raw broadcast intent without extracting any fields.
	/// </summary>
	public class SystemAlertsEventArgs
	{
		public SystemAlertsEventArgs(Intent intent)
		{
			this.Intent = intent;
		}

		public Intent Intent { get; }
	}
}
