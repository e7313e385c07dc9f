// Stand-in of Mono.Android: Javax.Crypto.KeyGenerator, ISecretKey, Cipher and CipherMode, over .NET AES.
// A key made with a spec that asks for user authentication can only be used for the validity window after
// the user confirmed the device credential (the host answers the credential screen with OK); else Cipher.Init
// throws Android.Security.Keystore.UserNotAuthenticatedException, as on a device.
using System;
using System.Security.Cryptography;

namespace Javax.Crypto
{
    public partial interface ISecretKey : Java.Security.IKey
    {
    }

    sealed class DeviceSecretKey : Java.Lang.Object, ISecretKey
    {
        readonly byte[] material;

        public DeviceSecretKey(string algorithm, byte[] material, bool authRequired, int validitySeconds)
        {
            Algorithm = algorithm;
            this.material = material;
            AuthRequired = authRequired;
            ValiditySeconds = validitySeconds;
        }

        public string Algorithm { get; }

        public string Format => null;

        public byte[] GetEncoded() => null;

        internal byte[] Material => material;

        internal bool AuthRequired { get; }

        internal int ValiditySeconds { get; }
    }

    public partial class KeyGenerator : Java.Lang.Object
    {
        readonly string algorithm;
        readonly string provider;
        Java.Security.Spec.IAlgorithmParameterSpec spec;

        KeyGenerator(string algorithm, string provider)
        {
            this.algorithm = algorithm;
            this.provider = provider;
        }

        public static KeyGenerator GetInstance(string algorithm, string provider) => new KeyGenerator(algorithm, provider);

        public static KeyGenerator GetInstance(string algorithm) => new KeyGenerator(algorithm, null);

        public void Init(Java.Security.Spec.IAlgorithmParameterSpec @params) => spec = @params;

        static T Read<T>(object source, string name, T fallback)
        {
            var property = source?.GetType().GetProperty(name);
            return property != null && property.GetValue(source) is T value ? value : fallback;
        }

        public ISecretKey GenerateKey()
        {
            bool authRequired = Read(spec, "IsUserAuthenticationRequired", Read(spec, "UserAuthenticationRequired", false));
            int validity = Read(spec, "UserAuthenticationValidityDurationSeconds", -1);
            string alias = Read<string>(spec, "KeystoreAlias", null);
            // The key material is always 32 random bytes here, whatever key size the spec asks
            // for, unlike Android, which honours it.
            var key = new DeviceSecretKey(algorithm, RandomNumberGenerator.GetBytes(32), authRequired, validity);
            if (alias != null && provider != null)
                Java.Security.KeyStore.Store(provider, alias, key);
            return key;
        }
    }

    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
    }

    public partial class Cipher : Java.Lang.Object
    {
        readonly string transformation;
        CipherMode mode;
        DeviceSecretKey key;

        Cipher(string transformation)
        {
            this.transformation = transformation;
        }

        public static Cipher GetInstance(string transformation) => new Cipher(transformation);

        /// <summary>When the device credential was last confirmed (stand-in; set when the credential screen answers OK).</summary>
        public static DateTime? LastAuthenticated { get; set; }

        public void Init(CipherMode opmode, Java.Security.IKey key)
        {
            var deviceKey = key as DeviceSecretKey ?? throw new Java.Security.InvalidKeyException("Not a key of this device.");
            if (deviceKey.AuthRequired)
            {
                // A negative validity accepts any earlier confirmation here, unlike Android, where
                // -1 means every use of the key needs its own authentication.
                bool fresh = LastAuthenticated.HasValue
                    && (deviceKey.ValiditySeconds < 0 || (DateTime.UtcNow - LastAuthenticated.Value).TotalSeconds <= deviceKey.ValiditySeconds);
                if (!fresh)
                {
                    throw new Android.Security.Keystore.UserNotAuthenticatedException("User not authenticated");
                }
            }
            mode = opmode;
            this.key = deviceKey;
        }

        public byte[] DoFinal(byte[] input)
        {
            if (key == null)
                throw new Java.Lang.IllegalStateException("Cipher not initialized");
            using var aes = Aes.Create();
            aes.Key = key.Material;
            // The transformation is ignored here: every cipher is AES in CBC mode with a fixed IV,
            // unlike Android, where the transformation picks algorithm, mode and padding.
            return mode == CipherMode.EncryptMode ? aes.EncryptCbc(input, new byte[16]) : aes.DecryptCbc(input, new byte[16]);
        }
    }
}
