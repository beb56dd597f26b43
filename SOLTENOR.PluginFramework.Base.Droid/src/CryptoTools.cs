/*
 * Hashes strings with SHA-512 and encrypts or decrypts them with AES-GCM under one 256-bit key.
 * The key comes lazily from the resolved IKeyStore. If the store has no key, random bytes are
 * created and stored there in Base64. The key is then cached in the instance field. Decrypt
 * expects exactly the layout Encrypt writes (nonce, cipher text, tag) and the same stored key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CryptoTools : ICryptoToolsService
    {
        private const string LocalStorageKeyAlias = "LocalStorageKey";
        /// <summary>
        /// A fresh random nonce of this size is written at the front of every encrypted value.
        /// </summary>
        private const int NonceSize = 12;
        private const int TagSize = 16;

        private byte[] _localStorageKey;

        /// <summary>
        /// Returns the SHA-512 of the UTF-8 bytes as 128 lowercase hex characters.
        /// </summary>
        public string SHA512StringHash(string input)
        {
            var Hash = System.Security.Cryptography.SHA512Managed.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < Hash.Length; i++)
                builder.Append(Hash[i].ToString("x2"));
            input = builder.ToString();

            return input;
        }

        /// <summary>
        /// AES-256-GCM; the result is the Base64 of nonce, cipher text and tag.
        /// </summary>
        public string Encrypt(string plainText)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            // For "hi", 2 plain bytes give a 12 + 2 + 16 = 30 byte buffer.
            byte[] stored = new byte[NonceSize + plain.Length + TagSize];
            Span<byte> nonce = stored.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (var aes = new AesGcm(LocalStorageKey, TagSize))
                aes.Encrypt(nonce, plain, stored.AsSpan(NonceSize, plain.Length), stored.AsSpan(NonceSize + plain.Length));
            return Convert.ToBase64String(stored);
        }

        public string Decrypt(string cipherText)
        {
            byte[] stored = Convert.FromBase64String(cipherText);
            // Decoded input shorter than 28 bytes makes this length negative, so the array
            // creation throws.
            byte[] plain = new byte[stored.Length - NonceSize - TagSize];
            using (var aes = new AesGcm(LocalStorageKey, TagSize))
                aes.Decrypt(stored.AsSpan(0, NonceSize), stored.AsSpan(NonceSize, plain.Length), stored.AsSpan(NonceSize + plain.Length), plain);
            return Encoding.UTF8.GetString(plain);
        }

        /// <summary>
        /// Made at random on first use and kept in the device's key store.
        /// </summary>
        private byte[] LocalStorageKey
        {
            get
            {
                if (_localStorageKey != null) return _localStorageKey;
                var keyStore = Soltenor.ResolveFirst<IKeyStore>();
                if (!keyStore.HasKey(LocalStorageKeyAlias))
                    keyStore.SetKey(LocalStorageKeyAlias, Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));
                // Reading back from the store keeps the cached key identical to what later
                // instances will load.
                return _localStorageKey = Convert.FromBase64String(keyStore.GetKey(LocalStorageKeyAlias));
            }
        }
    }
}
