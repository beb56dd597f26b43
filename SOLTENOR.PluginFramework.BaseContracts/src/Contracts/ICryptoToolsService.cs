namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ICryptoToolsService
    {
        string SHA512StringHash(string input);

        /// <summary>
        /// Encrypts a stored value with the app's local storage key; Decrypt gives it back.
        /// </summary>
        string Encrypt(string plainText);

        string Decrypt(string cipherText);
    }
}
