/*
 * Encrypts and decrypts strings with AES. The key is derived from a passphrase, plaintext is
 * written as UTF-8 through a CryptoStream and returned as Base64, and DecryptString reverses these
 * steps. Both directions build their cipher through CreateAes, so the same passphrase yields the
 * same key and IV. Text from EncryptString therefore decrypts only with the passphrase that
 * produced it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public static class Encryption
    {
        // Initialization vector of the AES cipher; its 16 characters give the 16 bytes of one AES block.
        private const string initVector = "prmsktof9fldl191";

        // This constant is used to determine the keysize of the encryption algorithm.
        private const int keysize = 256;

        /// <summary>
        /// Returns Base64 text whose length is a multiple of the 16-byte AES block, because the
        /// default padding always adds at least one byte.
        /// </summary>
        public static string EncryptString(string plainText, string passPhrase)
        {
            using (Aes symmetricKey = CreateAes(passPhrase))
            { 
                ICryptoTransform encryptor = symmetricKey.CreateEncryptor(symmetricKey.Key, symmetricKey.IV);
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // The writer must be disposed before memoryStream is read. Disposing it
                        // flushes the writer and closes the crypto stream, which writes the final
                        // padded block, so reading earlier would lose the last block.
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            //Write all data to the stream.
                            streamWriter.Write(plainText);
                        }

                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Every failure returns an empty string, including malformed Base64, a wrong passphrase
        /// that breaks the padding check and null input. Callers cannot tell a failure apart from
        /// an encrypted empty string.
        /// </summary>
        public static string DecryptString(string cipherText, string passPhrase)
        {
            try
            {
                using (Aes symmetricKey = CreateAes(passPhrase))
                {
                    ICryptoTransform decryptor = symmetricKey.CreateDecryptor(symmetricKey.Key, symmetricKey.IV);
                    using (var memoryStream = new MemoryStream(Convert.FromBase64String(cipherText)))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (var streamReader = new StreamReader(cryptoStream))
                            {
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Used by both directions so that encryption and decryption always get identical key and
        /// IV bytes for a given passphrase.
        /// </summary>
        private static Aes CreateAes(string passPhrase)
        {
            Aes symmetricKey = Aes.Create();
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
            // keysize / 8 = 256 / 8 = 32 bytes, which selects AES-256.
            symmetricKey.Key = password.GetBytes(keysize / 8);
            symmetricKey.IV = Encoding.UTF8.GetBytes(initVector);
            return symmetricKey;
        }
    }
}
