// Stand-in of Mono.Android: Java.IO.ISerializable.
namespace Java.IO
{
    public partial interface ISerializable : Android.Runtime.IJavaObject
    {
    }
}
