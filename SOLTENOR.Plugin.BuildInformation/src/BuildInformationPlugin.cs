/*
 * Marks the plugin with IBuildInformation as its contract through an attribute, and the empty Load
 * means loading runs no extra setup.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.BuildInformation
{
    [SOLTENORCodeContractProvider(typeof(IBuildInformation))]
    public class BuildInformationPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
