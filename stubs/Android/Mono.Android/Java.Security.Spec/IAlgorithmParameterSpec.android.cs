// Stand-in of Mono.Android: Java.Security.Spec.IAlgorithmParameterSpec (owned by the "core" helper). This empty
// part only lets Android.Security.Keystore.KeyGenParameterSpec implement it (KeyGenerator.Init takes one).
namespace Java.Security.Spec
{
    public partial interface IAlgorithmParameterSpec
    {
    }
}
