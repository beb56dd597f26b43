/*
 * Registers LateralFlowResultHandlerPlugin with Soltenor on the first EnsureLoaded call through
 * the shared Instance; _loaded is set before registering, so later calls return at once.
 */
using SOLTENOR.PluginFramework;
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded = false;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<LateralFlowResultHandlerPlugin>();
        }
    }
}
