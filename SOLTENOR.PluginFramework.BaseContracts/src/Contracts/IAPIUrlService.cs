namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Only the type of a RemoteStorage field that is never used, so it declares no members.
    /// </summary>
    public interface IAPIUrlService
    {
    }
}
