// Stand-in of Mono.Android: Java.Security.KeyStore and IKey. The "AndroidKeyStore" keeps the keys that
// Javax.Crypto.KeyGenerator made, in memory, by alias.
using System.Collections.Generic;

namespace Java.Security
{
    public partial interface IKey : Java.IO.ISerializable
    {
        string Algorithm { get; }

        byte[] GetEncoded();

        string Format { get; }
    }

    public partial class KeyStore : Java.Lang.Object
    {
        static readonly Dictionary<string, Dictionary<string, IKey>> stores = new Dictionary<string, Dictionary<string, IKey>>();
        readonly Dictionary<string, IKey> keys;

        KeyStore(string type)
        {
            Type = type;
            lock (stores)
            {
                if (!stores.TryGetValue(type, out keys))
                    stores[type] = keys = new Dictionary<string, IKey>();
            }
        }

        public string Type { get; }

        public static KeyStore GetInstance(string type) => new KeyStore(type);

        /// <summary>
        /// Does nothing in this stub; on Android a KeyStore must be loaded before use, else GetKey
        /// throws KeyStoreException.
        /// </summary>
        public void Load(IKeyStoreLoadStoreParameter param)
        {
        }

        /// <summary>
        /// The password is ignored in this stub.
        /// </summary>
        public IKey GetKey(string alias, char[] password)
        {
            lock (keys)
                return alias != null && keys.TryGetValue(alias, out var key) ? key : null;
        }

        /// <summary>Stand-in: stores a generated key under its alias.</summary>
        internal static void Store(string type, string alias, IKey key)
        {
            var store = new KeyStore(type);
            lock (store.keys)
                store.keys[alias] = key;
        }

        public partial interface IKeyStoreLoadStoreParameter
        {
        }
    }

    public partial class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message) : base(message)
        {
        }
    }

    public partial class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException(string message) : base(message)
        {
        }
    }
}
