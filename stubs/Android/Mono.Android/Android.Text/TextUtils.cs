// Stand-in of Mono.Android: Android.Text.TextUtils (string helpers and the TruncateAt ellipsize modes).
using System.Collections.Generic;

namespace Android.Text
{
    public partial class TextUtils : Java.Lang.Object
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);

        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);

        /// <summary>Where a too long text gets its ellipsis (a Java enum, bound as a class with static values).</summary>
        public sealed partial class TruncateAt : Java.Lang.Object
        {
            TruncateAt(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static TruncateAt Start { get; } = new TruncateAt("START");
            public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");
            public static TruncateAt End { get; } = new TruncateAt("END");
            public static TruncateAt Marquee { get; } = new TruncateAt("MARQUEE");

            public override string ToString() => Name;
        }
    }
}
