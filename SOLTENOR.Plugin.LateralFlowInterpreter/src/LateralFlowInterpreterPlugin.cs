/*
 * Plugin entry type that marks this assembly as providing ILateralFlowInterpreter; its MvvmCross
 * Load step does nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowInterpreter
{
    [SOLTENORCodeContractProvider(typeof(ILateralFlowInterpreter))]
    public class LateralFlowInterpreterPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load() { }
    }
}
