// Stand-in of Mono.Android: Android.Util.IAttributeSet, the attributes of one element of a layout file.
namespace Android.Util
{
    public partial interface IAttributeSet
    {
    }
}
