/*
 * Registers the lateral flow DTO plugin with the framework no more than once, through a single
 * static Instance.
 */
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // The flag is set before registering, so if the registration throws, a later call
            // returns early and does not try again.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<LateralFlowResultDTOPlugin>();
        }
    }
}
