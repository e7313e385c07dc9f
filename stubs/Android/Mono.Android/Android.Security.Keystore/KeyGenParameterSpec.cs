// Stand-in of Mono.Android: Android.Security.Keystore.KeyGenParameterSpec (its Builder, and the KeyStorePurpose
// enum). The spec keeps what the key must satisfy (alias, purposes, modes, paddings, user authentication) for
// the KeyGenerator/Cipher stand-ins to read.
using System;

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8,
    }

    public sealed partial class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        KeyGenParameterSpec()
        {
        }

        public string KeystoreAlias { get; private set; }

        public KeyStorePurpose Purposes { get; private set; }

        public string[] GetBlockModes() => (string[])blockModes.Clone();

        public string[] GetEncryptionPaddings() => (string[])encryptionPaddings.Clone();

        string[] blockModes = Array.Empty<string>();
        string[] encryptionPaddings = Array.Empty<string>();

        public bool IsUserAuthenticationRequired { get; private set; }

        /// <summary>Seconds a user authentication stays valid for the key; -1 means every use needs one.</summary>
        public int UserAuthenticationValidityDurationSeconds { get; private set; } = -1;

        /// <summary>The allowed authenticators (KeyProperties.AuthDeviceCredential | AuthBiometricStrong).</summary>
        public int UserAuthenticationType { get; private set; } = KeyProperties.AuthBiometricStrong;

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly KeyGenParameterSpec spec = new KeyGenParameterSpec();

            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                // Android throws NullPointerException for a null alias and
                // IllegalArgumentException only for an empty one; this stub throws
                // ArgumentException for both.
                if (string.IsNullOrEmpty(keystoreAlias))
                    throw new ArgumentException("keystoreAlias must not be empty");
                spec.KeystoreAlias = keystoreAlias;
                spec.Purposes = purposes;
            }

            public Builder SetBlockModes(params string[] blockModes)
            {
                spec.blockModes = blockModes ?? Array.Empty<string>();
                return this;
            }

            public Builder SetEncryptionPaddings(params string[] paddings)
            {
                spec.encryptionPaddings = paddings ?? Array.Empty<string>();
                return this;
            }

            public Builder SetUserAuthenticationRequired(bool required)
            {
                spec.IsUserAuthenticationRequired = required;
                return this;
            }

            public Builder SetUserAuthenticationValidityDurationSeconds(int seconds)
            {
                // This stub stores the seconds as given, -1 included, and leaves
                // UserAuthenticationType unchanged. Android maps -1 to a timeout of 0 with strong
                // biometrics only, and any other value to that timeout with device credential or
                // strong biometrics.
                if (seconds < -1)
                    throw new ArgumentException("seconds must be -1 or larger");
                spec.UserAuthenticationValidityDurationSeconds = seconds;
                return this;
            }

            public Builder SetUserAuthenticationParameters(int timeout, int type)
            {
                if (timeout < 0)
                    throw new ArgumentException("timeout must be 0 or larger");
                spec.UserAuthenticationValidityDurationSeconds = timeout;
                spec.UserAuthenticationType = type;
                return this;
            }

            public KeyGenParameterSpec Build()
            {
                var copy = (KeyGenParameterSpec)spec.MemberwiseClone();
                return copy;
            }
        }
    }
}
