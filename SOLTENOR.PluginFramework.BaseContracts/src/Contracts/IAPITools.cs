/*
 * Network reachability: a connected flag and a more detailed access status.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IAPITools
    {
        bool IsConnected { get; }
        SOLTENORNetworkAccess NetworkStatus { get; }
    }
}
