// Stand-in of Mono.Android: Android.App.Service. Started services are created by the stand-in's context.
namespace Android.App
{
    public abstract partial class Service : Android.Content.ContextWrapper
    {
        protected Service() : base(null)
        {
        }

        protected Service(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        /// <summary>Abstract on Android; here a plain virtual (no binding), so that framework services of the stand-in need not override it.</summary>
        public virtual Android.OS.IBinder OnBind(Android.Content.Intent intent) => null;

        public virtual void OnDestroy()
        {
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [System.Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }
}
