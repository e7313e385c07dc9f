// Stand-in of Mono.Android: Android.Telephony.PhoneStateListener, the callbacks TelephonyManager.Listen calls.
using System;

namespace Android.Telephony
{
    public partial class PhoneStateListener : Java.Lang.Object
    {
        public PhoneStateListener()
        {
        }

        protected PhoneStateListener(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnCallStateChanged(CallState state, string phoneNumber)
        {
        }

        public virtual void OnSignalStrengthsChanged(SignalStrength signalStrength)
        {
        }

        public virtual void OnServiceStateChanged(ServiceState serviceState)
        {
        }
    }
}
