/*
 * Plugin registered by PluginLoader and attributed as the provider of the IBaseUI contract; its
 * Load does nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
    [SOLTENORCodeContractProvider(typeof(IBaseUI))]
    public class BaseUIPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public BaseUIPlugin()
        {
        }

        public void Load()
        {
        }
    }
}
