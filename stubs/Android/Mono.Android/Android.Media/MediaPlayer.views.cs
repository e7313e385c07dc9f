// Stand-in of Mono.Android: shell of Android.Media.MediaPlayer.IOnCompletionListener for the views helper's worktree
// (VideoView takes one); its owner writes the type, and this goes when theirs is there.
namespace Android.Media
{
    public partial class MediaPlayer
    {
        public partial interface IOnCompletionListener
        {
            void OnCompletion(MediaPlayer mp);
        }
    }
}
