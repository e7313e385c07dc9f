// Stand-in of Mono.Android: shell of Android.Graphics.Canvas for the views helper's worktree; its owner writes it.
namespace Android.Graphics
{
    public partial class Canvas
    {
    }
}
