/*
 * Plugin class that the attribute marks as the provider of the lateral flow DTO package contract.
 */
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    [SOLTENORCodeContractProvider(typeof(ILateralFlowTestDTOPackage))]
    public class LateralFlowResultDTOPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        /// <summary>
        /// Left empty; framework registration is done by PluginLoader.EnsureLoaded.
        /// </summary>
        public void Load()
        {
        }
    }
}
