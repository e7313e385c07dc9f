// Stand-in of Mono.Android: the part of Android.Content.Context that reads styled attributes of a layout element
// (written by helper "views"; the rest of Context belongs to its owner).
using Android.Content.Res;
using Android.Util;

namespace Android.Content
{
    public abstract partial class Context
    {
        /// <summary>The values of the styleable's attributes on the element that <paramref name="set"/> came from.</summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
        {
            var names = Android.Stub.ResourceTable.AttributesOf(attrs) ?? new string[attrs?.Length ?? 0];
            var element = set as XmlAttributeSet;
            return new TypedArray(Resources.System, names, name => element?.GetValue(name));
        }
    }
}
