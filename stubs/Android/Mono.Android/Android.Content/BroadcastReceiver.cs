// Stand-in of Mono.Android: Android.Content.BroadcastReceiver.
namespace Android.Content
{
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);

        public bool IsOrderedBroadcast => false;

        public bool IsInitialStickyBroadcast { get; internal set; }

        public int ResultCode { get; set; }

        public string ResultData { get; set; }

        public void AbortBroadcast()
        {
        }

        public PendingResult GoAsync() => new PendingResult();

        public partial class PendingResult : Java.Lang.Object
        {
            public void Finish()
            {
            }
        }
    }
}
