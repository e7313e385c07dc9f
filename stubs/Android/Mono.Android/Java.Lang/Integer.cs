// Stand-in of Mono.Android: Java.Lang.Integer.
namespace Java.Lang
{
    public sealed partial class Integer : JavaValue
    {
        public Integer(int value) : base(value)
        {
        }

        public int IntValue() => (int)Value;

        public static Integer ValueOf(int value) => new Integer(value);
    }
}
