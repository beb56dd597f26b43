/*
 * Registers ResultModelManagerPlugin with the framework once. The shared Instance and the _loaded
 * flag make later EnsureLoaded calls return without registering again.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.ResultModelManager
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<ResultModelManagerPlugin>();
        }
    }
}
