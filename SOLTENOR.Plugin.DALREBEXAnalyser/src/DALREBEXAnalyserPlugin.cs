/*
 * Marks this plugin as the provider of the ILateralFlowAnalyser contract; its MvvmCross Load step
 * does nothing.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
    [SOLTENORCodeContractProvider(typeof(ILateralFlowAnalyser))]
    public class DALREBEXAnalyserPlugin : SOLTENORPluginBase, MvvmCross.Platform.Plugins.IMvxPlugin
    {
        public void Load()
        {
            
        }
    }
}
