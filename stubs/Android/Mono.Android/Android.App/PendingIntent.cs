// Stand-in of Mono.Android: Android.App.PendingIntent; sending it starts or broadcasts its intent.
using Android.Content;

namespace Android.App
{
    public sealed partial class PendingIntent : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly Context context;
        readonly int kind;

        PendingIntent(Context context, Intent intent, int kind)
        {
            this.context = context;
            Intent = intent;
            this.kind = kind;
        }

        /// <summary>Stand-in: the intent it holds.</summary>
        public Intent Intent { get; }

        public string CreatorPackage => context?.PackageName;

        public IntentSender IntentSender => new IntentSender(this);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, 0);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags, Android.OS.Bundle options) => new PendingIntent(context, intent, 0);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, 1);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, 2);

        public void Send()
        {
            switch (kind)
            {
                case 1: (context ?? Android.Stub.ContextImpl.Instance).SendBroadcast(Intent); break;
                case 2: (context ?? Android.Stub.ContextImpl.Instance).StartService(Intent); break;
                default: (context ?? Android.Stub.ContextImpl.Instance).StartActivity(Intent); break;
            }
        }

        public void Send(Android.OS.Bundle options) => Send();

        public void Send(Context context, Result code, Intent intent) => Send();

        public void Send(Context context, int code, Intent intent, IOnFinished onFinished, Android.OS.Handler handler, string requiredPermission, Android.OS.Bundle options) => Send();

        public void Cancel()
        {
        }

        public override string ToString() => "PendingIntent{" + Intent + "}";

        public partial interface IOnFinished : Android.Runtime.IJavaObject
        {
            void OnSendFinished(PendingIntent pendingIntent, Intent intent, int resultCode, string resultData, Android.OS.Bundle resultExtras);
        }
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
