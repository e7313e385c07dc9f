// Stand-in of Mono.Android: Android.Security.Keystore.KeyProperties, the algorithm, mode and padding names of the key store.
namespace Android.Security.Keystore
{
    public abstract partial class KeyProperties : Java.Lang.Object
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeCbc = "CBC";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
        public const int AuthDeviceCredential = 1;
        public const int AuthBiometricStrong = 2;
    }
}
