// Stand-in of Mono.Android: shell of Android.Graphics.Drawables.Drawable for the views helper's worktree; its owner
// writes the type.
namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
    }
}
