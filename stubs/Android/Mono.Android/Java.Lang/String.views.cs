// Stand-in of Mono.Android: shells of Java.Lang.String, Integer and ICharSequence for the views helper's worktree; the
// owner writes the types, and these go when theirs are there.
namespace Java.Lang
{
    public partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public int Length() => value.Length;

        public override string ToString() => value;
    }

    public partial class Integer : Object
    {
        readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public int IntValue() => value;
    }

    public partial interface ICharSequence
    {
        int Length();
    }
}
