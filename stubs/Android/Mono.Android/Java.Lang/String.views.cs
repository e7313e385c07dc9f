// Stand-in of Mono.Android: shell of Java.Lang.String and ICharSequence for the views helper's worktree; the owner
// writes the types.
namespace Java.Lang
{
    public partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public partial interface ICharSequence
    {
    }
}
