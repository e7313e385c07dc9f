// Stand-in of Mono.Android: shell of Android.Graphics.Rect for the views helper's worktree; its owner writes the
// type, and these members go when the owner's are there.
namespace Android.Graphics
{
    public partial class Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
