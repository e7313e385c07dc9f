// Stand-in of Mono.Android: Android.App.PendingIntent; sending it starts its activity intent.
using Android.Content;

namespace Android.App
{
    public sealed partial class PendingIntent : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly Context context;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            Intent = intent;
        }

        /// <summary>Stand-in: the intent it holds.</summary>
        public Intent Intent { get; }

        public IntentSender IntentSender => new IntentSender(this);

        /// <summary>
        /// The requestCode and flags are ignored and each call gives a new object; on Android they
        /// decide whether an existing PendingIntent is reused, updated or replaced.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => (context ?? Android.Stub.ContextImpl.Instance).StartActivity(Intent);

        public void Send(Android.OS.Bundle options) => Send();

        public override string ToString() => "PendingIntent{" + Intent + "}";
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
        Mutable = 0x2000000,
        AllowUnsafeImplicitIntent = 0x1000000,
    }

    public partial class ActivityOptions : Java.Lang.Object
    {
        public static ActivityOptions MakeBasic() => new ActivityOptions();

        public BackgroundActivityStartMode PendingIntentBackgroundActivityStartMode { get; private set; }

        public BackgroundActivityStartMode PendingIntentCreatorBackgroundActivityStartMode { get; private set; }

        public ActivityOptions SetPendingIntentBackgroundActivityStartMode(BackgroundActivityStartMode mode)
        {
            PendingIntentBackgroundActivityStartMode = mode;
            return this;
        }

        public ActivityOptions SetPendingIntentCreatorBackgroundActivityStartMode(BackgroundActivityStartMode mode)
        {
            PendingIntentCreatorBackgroundActivityStartMode = mode;
            return this;
        }

        public Android.OS.Bundle ToBundle()
        {
            var bundle = new Android.OS.Bundle();
            bundle.PutInt("android.pendingIntent.backgroundActivityAllowed", (int)PendingIntentBackgroundActivityStartMode);
            return bundle;
        }
    }

    public enum BackgroundActivityStartMode
    {
        SystemDefined = 0,
        Allowed = 1,
        Denied = 2,
    }
}
