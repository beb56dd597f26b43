/*
 * Registers the interpreter agent factory as a singleton and this plugin with Soltenor, through
 * one shared instance that serves as the MvvmCross plugin loader.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowInterpreter
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            // The flag makes later calls return at once, so the registrations happen only once for
            // this instance.
            if (_loaded)
                return;

            Soltenor.ConstructAndRegisterSingleton<IPluginFactory<ILateralFlowInterpreterAgent>, LateralFlowInterpreterAgentFactory>();
            Soltenor.RegisterSOLTENORPlugin<LateralFlowInterpreterPlugin>();

            _loaded = true;
        }
    }
}
