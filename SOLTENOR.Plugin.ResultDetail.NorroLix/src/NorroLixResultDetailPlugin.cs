/*
 * The plugin entry type, which declares through its attribute that it provides
 * IResultDetailPageStart. Load does nothing, and registration happens in PluginLoader.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;


namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    [SOLTENORCodeContractProvider(typeof(IResultDetailPageStart))]
    public class NorroLixResultDetailPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
