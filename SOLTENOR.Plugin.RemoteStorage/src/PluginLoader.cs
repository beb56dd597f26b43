/*
 * Registers RemoteStoragePlugin with Soltenor on the first EnsureLoaded call. The _loaded flag on
 * the object, normally the shared static Instance, makes later calls return at once.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.RemoteStorage
{
    public class PluginLoader: IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (_loaded)
                return;
            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<RemoteStoragePlugin>();
        }

        private bool _loaded;
    }
}
