namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ICryptoToolsService
    {
        string SHA512StringHash(string input);
    }
}
