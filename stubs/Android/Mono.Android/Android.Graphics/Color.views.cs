// Stand-in of Mono.Android: shell of Android.Graphics.Color for the views helper's worktree (what Resources and the
// widgets need of it); its owner writes the type, and these members go when the owner's are there.
namespace Android.Graphics
{
    public partial struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public int ToArgb() => argb;
    }
}
