// Stand-in of Mono.Android: Android.Content.IntentSender, what a PendingIntent hands out to be started.
namespace Android.Content
{
    public partial class IntentSender : Java.Lang.Object, Android.OS.IParcelable
    {
        internal IntentSender(Android.App.PendingIntent pendingIntent)
        {
            PendingIntent = pendingIntent;
        }

        internal Android.App.PendingIntent PendingIntent { get; }

        public override string ToString() => PendingIntent?.ToString() ?? "IntentSender";
    }
}
