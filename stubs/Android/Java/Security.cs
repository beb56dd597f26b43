// Stand-in for Mono.Android's Java.Security, Javax.Crypto and Android.Security.Keystore as SOLTENOR.Plugin.KeyStore.Droid's key store uses
// them: AES keys generated into the "AndroidKeyStore" (kept in the stand-in device's data folder) and AES-GCM
// done with .NET's AesGcm, the tag appended to the cipher text as Java does.
using System;
using System.Security.Cryptography;
using Android.Content;
using Android.Security.Keystore;
using Java.Security.Spec;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace Java.Security
{
    public interface IKey
    {
    }

    public class KeyStore : Java.Lang.Object
    {
        internal const string AndroidKeyStore = "AndroidKeyStore";
        private bool _loaded;

        private KeyStore()
        {
        }

        public interface ILoadStoreParameter
        {
        }

        public interface IProtectionParameter
        {
        }

        public interface IEntry
        {
        }

        /// <summary>The device's stored keys: one preferences file of base64 keys by alias.</summary>
        internal static SharedPreferences Keys => SharedPreferences.Open("android_keystore");

        public static KeyStore GetInstance(string type)
        {
            if (type != AndroidKeyStore)
            {
                throw new NotSupportedException($"{type} not found");
            }

            return new KeyStore();
        }

        public void Load(ILoadStoreParameter param)
        {
            _loaded = true;
        }

        /// <summary>The entry stored under the alias, or null when there is none.</summary>
        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            if (!_loaded)
            {
                throw new InvalidOperationException("Uninitialized keystore");
            }

            string key = Keys.GetString(alias, null);
            return key == null ? null : new SecretKeyEntry(new SecretKey(Convert.FromBase64String(key)));
        }

        public sealed class SecretKeyEntry : Java.Lang.Object, IEntry
        {
            internal SecretKeyEntry(ISecretKey secretKey)
            {
                SecretKey = secretKey;
            }

            public ISecretKey SecretKey { get; }
        }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec
    {
    }
}

namespace Java.Text
{
    /// <summary>Placeholder: SOLTENOR.Plugin.KeyStore.Droid KeyStore.cs imports this namespace and uses nothing from it.</summary>
    internal static class Placeholder
    {
    }
}

namespace Java.Util
{
    /// <summary>Placeholder: SOLTENOR.Plugin.KeyStore.Droid KeyStore.cs imports this namespace and uses nothing from it.</summary>
    internal static class Placeholder
    {
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey : Java.Security.IKey
    {
    }

    internal sealed class SecretKey : Java.Lang.Object, ISecretKey
    {
        internal SecretKey(byte[] encoded)
        {
            Encoded = encoded;
        }

        internal byte[] Encoded { get; }
    }

    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2
    }

    public sealed class KeyGenerator : Java.Lang.Object
    {
        private KeyGenParameterSpec _spec;

        private KeyGenerator()
        {
        }

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            if (algorithm != KeyProperties.KeyAlgorithmAes || provider != Java.Security.KeyStore.AndroidKeyStore)
            {
                throw new NotSupportedException($"{algorithm} from {provider} not found");
            }

            return new KeyGenerator();
        }

        public void Init(IAlgorithmParameterSpec @params)
        {
            _spec = (KeyGenParameterSpec)@params;
        }

        /// <summary>A new 128-bit AES key (Android's default size), stored under the spec's alias, replacing any.</summary>
        public ISecretKey GenerateKey()
        {
            byte[] key = RandomNumberGenerator.GetBytes(16);
            Java.Security.KeyStore.Keys.Edit().PutString(_spec.KeystoreAlias, Convert.ToBase64String(key)).Apply();
            return new SecretKey(key);
        }
    }

    public sealed class Cipher : Java.Lang.Object
    {
        private const int IvLength = 12;
        private CipherMode _mode;
        private byte[] _key;
        private byte[] _iv;
        private int _tagLength;

        private Cipher()
        {
        }

        public static Cipher GetInstance(string transformation)
        {
            if (transformation != "AES/GCM/NoPadding")
            {
                throw new NotSupportedException($"Cannot find any provider supporting {transformation}");
            }

            return new Cipher();
        }

        /// <summary>Encryption with a fresh random IV, as the Android key store requires.</summary>
        public void Init(CipherMode opmode, Java.Security.IKey key)
        {
            if (opmode == CipherMode.DecryptMode)
            {
                throw new InvalidOperationException("IV required when decrypting. Use IvParameterSpec or AlgorithmParameters to provide it.");
            }

            Init(opmode, key, new GCMParameterSpec(128, RandomNumberGenerator.GetBytes(IvLength)));
        }

        public void Init(CipherMode opmode, Java.Security.IKey key, IAlgorithmParameterSpec @params)
        {
            var gcm = (GCMParameterSpec)@params;
            _mode = opmode;
            _key = ((SecretKey)key).Encoded;
            _iv = gcm.IV;
            _tagLength = gcm.TLen / 8;
        }

        public byte[] GetIV()
        {
            return (byte[])_iv.Clone();
        }

        public byte[] DoFinal(byte[] input)
        {
            using (var aes = new AesGcm(_key, _tagLength))
            {
                if (_mode == CipherMode.EncryptMode)
                {
                    var output = new byte[input.Length + _tagLength];
                    aes.Encrypt(_iv, input, output.AsSpan(0, input.Length), output.AsSpan(input.Length));
                    return output;
                }

                int length = input.Length - _tagLength;
                var plain = new byte[length];
                aes.Decrypt(_iv, input.AsSpan(0, length), input.AsSpan(length), plain);
                return plain;
            }
        }
    }
}

namespace Javax.Crypto.Spec
{
    public class GCMParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        public GCMParameterSpec(int tLen, byte[] src)
        {
            TLen = tLen;
            IV = (byte[])src.Clone();
        }

        internal int TLen { get; }

        internal byte[] IV { get; }
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2
    }

    public static class KeyProperties
    {
        public const string BlockModeGcm = "GCM";
        public const string EncryptionPaddingNone = "NoPadding";
        public const string KeyAlgorithmAes = "AES";
    }

    public sealed class KeyGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        private KeyGenParameterSpec(Builder builder)
        {
            KeystoreAlias = builder.Alias;
            Purposes = builder.Purposes;
            BlockModes = builder.BlockModes;
            EncryptionPaddings = builder.EncryptionPaddings;
        }

        internal string KeystoreAlias { get; }

        internal KeyStorePurpose Purposes { get; }

        internal string[] BlockModes { get; }

        internal string[] EncryptionPaddings { get; }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                Alias = keystoreAlias;
                Purposes = purposes;
            }

            internal string Alias { get; }

            internal KeyStorePurpose Purposes { get; }

            internal string[] BlockModes { get; private set; }

            internal string[] EncryptionPaddings { get; private set; }

            public Builder SetBlockModes(params string[] blockModes)
            {
                BlockModes = blockModes;
                return this;
            }

            public Builder SetEncryptionPaddings(params string[] paddings)
            {
                EncryptionPaddings = paddings;
                return this;
            }

            public KeyGenParameterSpec Build()
            {
                return new KeyGenParameterSpec(this);
            }
        }
    }
}
