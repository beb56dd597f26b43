/*
 * Plain settable implementation of IAPIEndpoint that holds one endpoint string.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseAPIEndpoint : IAPIEndpoint
    {
        public string Endpoint { get; set; }
    }
}
