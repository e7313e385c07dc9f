// Stand-in of Mono.Android: shell of Android.Content.ClipData for the views helper's worktree (DragEvent.ClipData);
// its owner writes the type.
namespace Android.Content
{
    public partial class ClipData
    {
    }
}
