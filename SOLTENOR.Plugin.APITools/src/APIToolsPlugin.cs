/*
 * Declares through SOLTENORCodeContractProvider that this plugin supplies IAPITools, and Load does
 * nothing.
 */
using SOLTENOR.PluginFramework;
using MvxPlugin = MvvmCross.Platform.Plugins.IMvxPlugin;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.APITools
{
    [SOLTENORCodeContractProvider(
        typeof(IAPITools)
    )]
    public class APIToolsPlugin : SOLTENORPluginBase, MvxPlugin
    {
        public void Load()
        {                        
        }
    }
}
