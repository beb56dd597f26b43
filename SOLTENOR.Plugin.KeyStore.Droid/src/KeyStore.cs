/*
 * Encrypts string values with AES-GCM keys held in the Android keystore, and keeps the ciphertext
 * and its IV as Base64 strings in the app's default shared preferences. SetKey creates a key under
 * the alias, encrypts the value and writes both entries. GetKey first calls HasKey, which needs
 * both preference entries and a readable keystore entry, then decrypts with the stored IV. The
 * alternative-behaviour methods read and write plain strings in the same preferences without
 * encryption.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Security.Keystore;

using Java.Security;
using Java.Security.Spec;
using Java.Text;
using Java.Util;

using Javax.Crypto;
using Javax.Crypto.Spec;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.KeyStore.Droid
{
    public class KeyStore : IKeyStore
    {
        /// <summary>
        /// GCM with no padding matches the block mode and padding that GetEncryptionSecretKey
        /// restricts its keys to.
        /// </summary>
        private static string transformation = "AES/GCM/NoPadding";
        private static string keyStoreName = "AndroidKeyStore";
        private Java.Security.KeyStore keyStore;

        public KeyStore()
        {
            keyStore = Java.Security.KeyStore.GetInstance(keyStoreName);
            // The Android keystore must be loaded before its entries can be read, and it takes no
            // input stream, hence null.
            keyStore.Load(null);
        }

        public string GetKey(string alias)
        {
            if (HasKey(alias))
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                byte[] iv = Convert.FromBase64String(prefs.GetString(alias + "IV", null));
                byte[] encryptedText = Convert.FromBase64String(prefs.GetString(alias, null));
                Cipher cipher = Cipher.GetInstance(transformation);
                // 128 is the authentication tag length in bits; DoFinal throws if the stored
                // ciphertext or IV does not authenticate against the key.
                GCMParameterSpec spec = new GCMParameterSpec(128, iv);
                cipher.Init(CipherMode.DecryptMode, GetDecryptionSecretKey(alias), spec);
                byte[] bytes = cipher.DoFinal(encryptedText);
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }

            return null;
        }

        public void SetKey(string alias, string value)
        {
            Cipher cipher = Cipher.GetInstance(transformation);
            // No IV is passed, so the cipher creates one, and it is read back after encryption.
            cipher.Init(CipherMode.EncryptMode, GetEncryptionSecretKey(alias));
            ISharedPreferencesEditor prefsEdit = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
            byte[] result = cipher.DoFinal(Encoding.UTF8.GetBytes(value));
            byte[] iv = cipher.GetIV();
            string encoded = Convert.ToBase64String(result);
            string encodedIV = Convert.ToBase64String(iv);
            // For alias "pin" the IV goes under "pinIV" and the ciphertext under "pin"; Apply
            // writes them asynchronously.
            prefsEdit.PutString(alias + "IV", encodedIV);
            prefsEdit.PutString(alias, encoded);
            prefsEdit.Apply();
        }

        public bool HasKey(string id)
        {
            ISharedPreferences pref = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            // If any of the three is missing the result is false, so GetKey returns null rather
            // than throwing.
            if (pref.GetString(id, null) == null || pref.GetString(id + "IV", null) == null || GetDecryptionSecretKey(id) == null)
            {
                return false;
            }

            return true;
        }

        ISecretKey GetDecryptionSecretKey(string alias)
        {
            try
            {
                // For a missing alias GetEntry yields null and reading SecretKey throws; the catch
                // turns that into a logged error and a null result.
                return ((Java.Security.KeyStore.SecretKeyEntry)keyStore.GetEntry(alias, null)).SecretKey;
            }
            catch (Exception)
            {
                Soltenor.Resolve<ILoggerService>().Log(LogLevel.Error, $"ERROR: The Android Encryption storage failed to retreive the secret key for \"{alias}\"");
                return null;
            }
        }

        ISecretKey GetEncryptionSecretKey(string alias)
        {
            // Each call generates a new key under the alias, so SetKey never reuses an earlier
            // key.
            KeyGenerator keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, keyStoreName);
            KeyGenParameterSpec keyGenSpec = new KeyGenParameterSpec.Builder(alias, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                .SetBlockModes(KeyProperties.BlockModeGcm)
                .SetEncryptionPaddings(KeyProperties.EncryptionPaddingNone)
                .Build();
            keyGenerator.Init(keyGenSpec);
            return keyGenerator.GenerateKey();
        }

        /// <summary>
        /// An id equal to an encrypted alias writes over that alias's ciphertext.
        /// </summary>
        public void SetAlternativeBehaviour(string id, string value)
        {
            ISharedPreferencesEditor prefsEdit = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
            prefsEdit.PutString(id, value);
            prefsEdit.Apply();
        }

        public string GetAlternativeBehaviour(string id)
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            return prefs.GetString(id, null);
        }
    }
}
