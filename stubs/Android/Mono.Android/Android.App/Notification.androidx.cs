// Stand-in of Mono.Android: Android.App.Notification (and its Builder) — minimal partial declaration added by the androidx helper so that
// the AndroidX stand-in compiles before the owner's version is merged; the owner's file replaces it.
namespace Android.App
{
    public partial class Notification
    {
        public partial class Builder
        {
            public Builder(Android.Content.Context context, string channelId)
            {
            }
        }
    }
}
