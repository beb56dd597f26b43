using System.Text;

using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CryptoTools : ICryptoToolsService
    {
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
    }
}
