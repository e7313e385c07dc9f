// Stand-in of Mono.Android: Java.Security.Spec.IAlgorithmParameterSpec, what a key generator is set up with.
namespace Java.Security.Spec
{
    public partial interface IAlgorithmParameterSpec : Android.Runtime.IJavaObject
    {
    }
}
