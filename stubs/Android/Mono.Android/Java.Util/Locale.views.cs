// Stand-in of Mono.Android: shell of Java.Util.Locale for the views helper's worktree; its owner writes the type.
namespace Java.Util
{
    public partial class Locale
    {
        public static Locale Default { get; } = new Locale();
    }
}
