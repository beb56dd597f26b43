/*
 * Registers the remote storage plugin with the framework: the attribute lists the contracts it
 * provides, and Load, the MvvmCross plugin entry point, has an empty body.
 */
namespace SOLTENOR.Plugin.RemoteStorage
{
    using MvvmCross.Platform.Plugins;
    using SOLTENOR.PluginFramework;
    using SOLTENOR.PluginFramework.BaseContracts;
    using SOLTENOR.PluginFramework.LateralFlowContracts;

    [SOLTENORCodeContractProvider(
        typeof(IRemoteStorage),
        typeof(INetworkTask),
        typeof(IRefreshResultTask),
        typeof(ISingleUploadTask))]
    public class RemoteStoragePlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
         
        }
    }
}
