// Stand-in of Mono.Android: Android.Media.Session.MediaSession and its Token (what a media notification
// carries in its extras; the code only reads it from there).
namespace Android.Media.Session
{
    public sealed partial class MediaSession : Java.Lang.Object
    {
        MediaSession()
        {
        }

        public sealed partial class Token : Java.Lang.Object
        {
            internal Token()
            {
            }
        }
    }
}
