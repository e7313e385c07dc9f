// Stand-in of Mono.Android: Android.Text.TextUtils (its TruncateAt ellipsize modes).

namespace Android.Text
{
    public partial class TextUtils : Java.Lang.Object
    {
        /// <summary>Where a too long text gets its ellipsis (a Java enum, bound as a class with static values).</summary>
        public sealed partial class TruncateAt : Java.Lang.Object
        {
            TruncateAt(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static TruncateAt End { get; } = new TruncateAt("END");

            public override string ToString() => Name;
        }
    }
}
