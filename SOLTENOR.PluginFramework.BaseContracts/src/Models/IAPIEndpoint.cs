/*
 * Contract for one settable endpoint string; BaseAPIEndpoint implements it.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IAPIEndpoint
    {
        string Endpoint { get; set; }
    }
}
