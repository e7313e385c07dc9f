// Stand-in of Mono.Android: shell of Android.Graphics.Typeface and Bitmap for the views helper's worktree; their owner
// writes them.
namespace Android.Graphics
{
    public partial class Typeface
    {
    }

    public partial class Bitmap
    {
    }
}
