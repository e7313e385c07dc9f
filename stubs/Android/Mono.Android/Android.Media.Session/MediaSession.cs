// Stand-in of Mono.Android: Android.Media.Session.MediaSession and its Token (what a media notification
// carries in its extras).
namespace Android.Media.Session
{
    public sealed partial class MediaSession : Java.Lang.Object
    {
        public MediaSession(Android.Content.Context context, string tag)
        {
            Tag = tag;
            SessionToken = new Token(tag);
        }

        public string Tag { get; }

        public Token SessionToken { get; }

        public bool Active { get; set; }

        public void Release() => Active = false;

        public sealed partial class Token : Java.Lang.Object
        {
            internal Token(string tag)
            {
                SessionTag = tag;
            }

            internal string SessionTag { get; }
        }
    }
}
